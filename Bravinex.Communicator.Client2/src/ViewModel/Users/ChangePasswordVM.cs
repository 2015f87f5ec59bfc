/*
 * Holds the three password fields of a change-password form as bindable strings; each setter
 * raises PropertyChanged through SetProperty only when the value changes, and no checks are made
 * here.
 */
using Prism.Mvvm;

namespace Bravinex.Communicator.Client2.ViewModel.Users
{
    public class ChangePasswordVM : BindableBase
    {
        string currentPassword;
        string newPassword;
        string newPasswordRepeat;

        public string CurrentPassword { get { return currentPassword; } set { SetProperty(ref currentPassword, value); } }
        public string NewPassword { get { return newPassword; } set { SetProperty(ref newPassword, value); } }
        public string NewPasswordRepeat { get { return newPasswordRepeat; } set { SetProperty(ref newPasswordRepeat, value); } }
    }
}
