/*
 * Minimal logging contract with separate channels for information and errors.
 */
namespace Bravinex.Conferencing.Common.Abstract
{
    public interface ILogger
    {
        void LogInfo(string message);
        void LogError(string message);
    }
}
