/*
 * Hands out a save command for the settings view; each SaveSettingsComand call wraps SaveSettings
 * in a new RelayCommand, so callers get a fresh command object every time.
 */
using System.Windows;
using System.Windows.Input;
using Bravinex.Communicator.Client2.Views.Settings;
using Bravinex.Communicator.Common;
using Bravinex.Communicator.Infrastructure.MVVM;
using Prism.Events;

namespace Bravinex.Communicator.Client2.ViewModel.Settings
{
    public class SettingsActionVM
    {
        public SettingsActionVM(IEventAggregator agregator)
        {

           
        }

        public ICommand SaveSettingsComand()
        {
            return new RelayCommand(SaveSettings);
        }

        private void SaveSettings()
        {
        }

    }
}
