/*
 * A resource dictionary that loads its source only inside the XAML designer, so design-time
 * resources are not loaded at run time.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace Bravinex.Communicator.Client2.Tools
{
    public class DesignTimeResourceDictionary : ResourceDictionary
    {
        private string designTimeSource;

        public string DesignTimeSource
        {
            get { return designTimeSource; }
            set
            {
                designTimeSource = value;
                // The default value of the design-mode property is true only in the designer, so
                // at run time setting DesignTimeSource just stores the string.
                if ((bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue)
                    base.Source = new Uri(designTimeSource);
            }
        }

        /// <summary>
        /// Hides the base Source so any access through this type throws, forcing the use of
        /// DesignTimeSource.
        /// </summary>
        public new Uri Source
        {
            get { throw new Exception("Use DesignTimeSource instead Source!"); }
            set { throw new Exception("Use DesignTimeSource instead Source!"); }
        }
    }
}
