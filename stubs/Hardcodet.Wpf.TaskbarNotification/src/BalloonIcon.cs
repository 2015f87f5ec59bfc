// Stand-in for Hardcodet.Wpf.TaskbarNotification's BalloonIcon: the symbol of a balloon tip.
namespace Hardcodet.Wpf.TaskbarNotification
{
    public enum BalloonIcon
    {
        None,
        Info,
        Warning,
        Error
    }
}
