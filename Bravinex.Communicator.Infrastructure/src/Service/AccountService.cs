/*
 * Tracks the local user's presence status and sends changes to the server through ServiceClient
 * without awaiting them. Windows session events and an IdleReporter switch the status to Away or
 * Offline on their own, while neutralStatus holds the status the user last chose so it can be
 * restored afterwards. The status field mirrors what StatusChangedEvent reported for this user,
 * and ChangeStatus only sends a request when the wanted value differs from it. Initialize must run
 * before Dispose, because Dispose uses the idle reporter that Initialize creates.
 */
using Bravinex.Communicator.Common.Abstract;
using Bravinex.Communicator.Common.SharedModel;
using Bravinex.Communicator.Infrastructure.Events;
using Bravinex.Communicator.Infrastructure.Model.Abstract;
using Bravinex.Communicator.Infrastructure.Service.Tools;
using Microsoft.Win32;
using Prism.Events;
using System;
using System.Threading.Tasks;

namespace Bravinex.Communicator.Infrastructure.Service {
    public class AccountService : IService, IInitializable, IDisposable {
        public AccountService(ServiceClient client, IEventAggregator aggregator, UserService service, SettingsService settings) {
            this.client = client;
            this.service = service;
            this.settings = settings;
            this.aggregator = aggregator;
            // After a successful reconnection the user's chosen status is sent again. On
            // connection loss the cached status becomes Offline, so any later ChangeStatus to a
            // different value is sent.
            client.OnConnectionRestoreEnded += result => {
                if (result == ServiceClient.ConnectionRestoreResult.Success) {
                    ChangeStatus(neutralStatus);
                }
            };
            client.OnConnectionLost += () => {
                status = Status.Offline;
            };
        }

        public void Initialize() {
            // This compares against the field's initial default value, because status is only set
            // to Online further below.
            ChangeStatus(Status.Online);
            // The setting is multiplied by 60 before it is passed on, so a setting of 5 becomes
            // 300.
            idleReporter = new IdleReporter(OnSystemIdleStatusChanged, settings.Others.IdleTimeStatusChanging * 60);
            neutralStatus = Status.Online;
            aggregator.GetEvent<StatusChangedEvent>().Subscribe(OnStatusChanged);
            status = Status.Online;
            Microsoft.Win32.SystemEvents.SessionEnded += OnSessionEnded;
            Microsoft.Win32.SystemEvents.SessionSwitch += OnSessionSwitch;
        }

        /// <summary>
        /// Setting IsWindowsLocked also stops idle changes from overriding Away or Offline while
        /// the session is locked or logged off. Other switch reasons are ignored.
        /// </summary>
        private void OnSessionSwitch(object sender, SessionSwitchEventArgs e) {
            switch (e.Reason) {
                case SessionSwitchReason.SessionUnlock:
                case SessionSwitchReason.SessionLogon:
                    IsWindowsLocked = false;
                    ChangeStatus(neutralStatus); break;
                case SessionSwitchReason.SessionLogoff:
                    IsWindowsLocked = true;
                    ChangeStatus(Status.Offline); break;
                case SessionSwitchReason.SessionLock:
                    IsWindowsLocked = true;
                    ChangeStatus(Status.Away); break;
            }
        }
        /// <summary>
        /// Polls the flag every 5 seconds and completes only once it clears; the result is true
        /// whenever the task completes.
        /// </summary>
        public async Task<bool> WaitWindowsUnlocked() {
            while (IsWindowsLocked) {
                await Task.Delay(5000);
            }
            return true;
        }
        /// <summary>
        /// Only a system shutdown is handled; the flag keeps idle changes from replacing Offline.
        /// </summary>
        private void OnSessionEnded(object sender, SessionEndedEventArgs e) {
            if (e.Reason == SessionEndReasons.SystemShutdown) {
                IsWindowsLocked = true;
                ChangeStatus(Status.Offline);
            }
        }

        public void Dispose() {
            idleReporter.Dispose();
            aggregator.GetEvent<StatusChangedEvent>().Unsubscribe(OnStatusChanged);
            Microsoft.Win32.SystemEvents.SessionEnded -= OnSessionEnded;
            Microsoft.Win32.SystemEvents.SessionSwitch -= OnSessionSwitch;
        }

        /// <summary>
        /// Events for other users are ignored.
        /// </summary>
        private void OnStatusChanged(UserStatus userStatus) {
            if (userStatus.UserId == service.MyId) {
                status = userStatus.Status;
            }
        }

        /// <summary>
        /// Idle only moves Online to Away, and leaving idle only restores neutralStatus from Away,
        /// so any other status the user picked is left alone.
        /// </summary>
        private void OnSystemIdleStatusChanged(bool isIdle) {
            if (IsWindowsLocked == false) {
                if (isIdle == true) {
                    if (status == Status.Online) {
                        ChangeStatus(Status.Away);
                    }
                } else if (status == Status.Away) {
                    ChangeStatus(neutralStatus);
                }
            }
        }

        /// <summary>
        /// The parameter hides the field, hence this.status. The field itself is not updated here;
        /// it changes through StatusChangedEvent or SetMyStatus. Returns true when a request was
        /// sent.
        /// </summary>
        private bool ChangeStatus(Status status) {
            if (this.status != status) {
                client.CallAsync(s => s.SetStatus(status));
                return true;
            }
            return false;
        }

        /// <summary>
        /// An explicit choice becomes the status restored after lock, idle or reconnection, and the
        /// field is updated at once rather than waiting for the event. Choosing the current status
        /// changes nothing, neutralStatus included.
        /// </summary>
        public void SetMyStatus(Status status) {
            if (ChangeStatus(status)) {
                neutralStatus = status;
                this.status = status;
            }
        }

        public void SetMyTextStatus(string text) {
            client.CallAsync(s => s.SetStatusText(text));
        }

        ServiceClient client;
        UserService service;
        SettingsService settings;
        IdleReporter idleReporter;
        IEventAggregator aggregator;
        /// <summary>
        /// Last status known for this user.
        /// </summary>
        Status status;
        /// <summary>
        /// Status to return to after unlock, logon, reconnection or the end of idle.
        /// </summary>
        Status neutralStatus;
        bool IsWindowsLocked;
    }
}
