/*
 * A ListBox that scrolls to its last item whenever its items source changes.
 */
using Bravinex.Communicator.Infrastructure.Service.Tools;
using System.Collections;
using System.Windows.Controls;

namespace Bravinex.Communicator.Client2.Tools
{
    public class ScrollingListBox : ListBox
    {
        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            // Queued through ThreadContext at Background priority; the scroll uses the Items
            // present when the callback runs, and the base handling follows it in the same
            // callback.
            ThreadContext.RunOnUIThread(() =>
            {
                int count = this.Items?.Count ?? 0;
                if (count > 0)
                {
                    ScrollIntoView(this.Items[count - 1]);
                }

                base.OnItemsSourceChanged(oldValue, newValue);
            }
            , System.Windows.Threading.DispatcherPriority.Background);
        }
    }
}
