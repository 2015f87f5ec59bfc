/*
 * A TaskFactory whose tasks get the LongRunning hint, the default scheduler and one shared
 * cancellation token.
 */
using System.Threading.Tasks;
using System.Threading;

namespace Bravinex.Conferencing.Server.Tools
{
    public class LongRunningTaskFactory : TaskFactory
    {
        public LongRunningTaskFactory(CancellationToken cancellationToken)
            : base(cancellationToken, TaskCreationOptions.LongRunning, TaskContinuationOptions.None, TaskScheduler.Default)
       {}
    }
}
