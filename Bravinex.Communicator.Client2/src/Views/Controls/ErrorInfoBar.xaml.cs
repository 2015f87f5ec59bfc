using System.Windows;
using System.Windows.Controls;

namespace Bravinex.Communicator.Client2.Views.Controls
{
    public enum InfoType
    {
        Error,
        Info,
        Warning,
        Success
    }

    /// <summary>
    /// Implemented by view models that show an error or info bar.
    /// </summary>
    public interface IErrorInfo
    {
        ErrorInfo Error { get; set; }
    }

    /// <summary>
    /// Bar with an error or info message: the views bind Error to a view model's Error, e.g.
    /// &lt;controls:ErrorInfoBar Error="{Binding Error}" /&gt;. Nothing is shown while Error is null.
    /// </summary>
    public partial class ErrorInfoBar : UserControl
    {
        public static readonly DependencyProperty ErrorProperty = DependencyProperty.Register(
            "Error", typeof(ErrorInfo), typeof(ErrorInfoBar), new PropertyMetadata(null));

        public ErrorInfoBar()
        {
            this.InitializeComponent();
        }

        public ErrorInfo Error
        {
            get { return (ErrorInfo)this.GetValue(ErrorProperty); }
            set { this.SetValue(ErrorProperty, value); }
        }
    }
}
