namespace Bravinex.Communicator.Client2.Views.Controls
{
    /// <summary>
    /// A message for the error (or info) bar: what kind it is, which sets how it looks, and the
    /// text.
    /// </summary>
    public abstract class ErrorInfo
    {
        protected ErrorInfo(InfoType type, string message)
        {
            Type = type;
            Message = message;
        }

        public InfoType Type { get; }

        public string Message { get; }
    }

    /// <summary>
    /// The message the view models show: a kind and a text.
    /// </summary>
    public class DefaulErrorInfo : ErrorInfo
    {
        public DefaulErrorInfo(InfoType type, string message) : base(type, message)
        {
        }
    }
}
