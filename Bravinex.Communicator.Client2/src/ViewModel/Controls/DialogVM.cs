/*
 * Carries a title and a content text for a dialog; both are set once in the constructor and cannot
 * be changed from outside.
 */
using Prism.Mvvm;

namespace Bravinex.Communicator.Client2.ViewModel.Controls
{
    public class DialogVM : BindableBase
    {
        public string Content { get; private set; }
        public string Title { get; private set; }

        public DialogVM(string title, string content)
        {
            Title = title;
            Content = content;
        }
    }
}
