/*
 * Shows the running assembly's version, shortened to major.minor, on the program info page.
 */
using System;
using System.Reflection;
using System.Windows;
using Bravinex.Communicator.Common;
using Bravinex.Communicator.Infrastructure.Service;
using Prism.Regions;

namespace Bravinex.Communicator.Client2.ViewModel.Settings
{
    public class ProgramInfoSettingsVM : SettingsVM
    {

        private string programVersion;
        public string ProgramVersion
        {
            get { return programVersion; }
            set
            {
                SetProperty(ref programVersion, value);
            }
        }
        public string GetProgramVersion()
        {
            var x= Assembly.GetExecutingAssembly().GetName().Version;
            return string.Format("{0}.{1}", x.Major, x.Minor);
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
        }

        public ProgramInfoSettingsVM( )
        {
            // The version is read once, when the page is constructed.
            ProgramVersion = GetProgramVersion();
        }
    }
}
