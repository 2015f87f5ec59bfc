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
}
