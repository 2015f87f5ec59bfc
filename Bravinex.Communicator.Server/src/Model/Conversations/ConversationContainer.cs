using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Common.SharedModel;
using Bravinex.Communicator.DAL.Concrete;
using Bravinex.Communicator.Server.Model.Setting;
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading;

namespace Bravinex.Communicator.Server.Model.Conversations
{
    /// <summary>
    /// Reads conversations and ends them: every minute the active conversations nobody wrote in
    /// for longer than the settings allow are ended, and each ending is announced through
    /// OnConversationEnding with the conversation's author.
    /// </summary>
    public class ConversationContainer
    {
        private readonly SettingsManager settingsManager;
        private readonly Timer inactivityTimer;

        public ConversationContainer(SettingsManager settingsManager)
        {
            this.settingsManager = settingsManager;
            inactivityTimer = new Timer(_ => EndInactive(), null, TimeSpan.FromMinutes(1), TimeSpan.FromMinutes(1));
        }

        public event Action<EFConversation, string> OnConversationEnding;

        public Conversation GetById(int id)
        {
            using (var repo = new EFConversationRepository())
            {
                var conversation = repo.Items.AsNoTracking().WithParticipants().WithReadings().GetById(id);
                return conversation == null ? null : new Conversation(conversation, null);
            }
        }

        public void ArchivizeAll()
        {
            End(c => true, ConversationStatus.Archivized);
        }

        private void EndInactive()
        {
            var limit = DateTime.UtcNow.AddMinutes(-settingsManager.Settings.GeneralSettings.InactivityTimeBeforeClosingConversation);
            End(c => (c.LastInteractionTime ?? c.TimeStarted) < limit, ConversationStatus.Ended);
        }

        private void End(Func<EFConversation, bool> which, ConversationStatus status)
        {
            try
            {
                using (var repo = new EFConversationRepository())
                {
                    var ending = repo.Items.Where(c => c.Status == ConversationStatus.Active).ToList().Where(which).ToList();
                    foreach (var conversation in ending)
                    {
                        conversation.Status = status;
                    }
                    repo.SaveChanges();
                    foreach (var conversation in ending)
                    {
                        OnConversationEnding?.Invoke(conversation, conversation.Author_UserId);
                    }
                }
            }
            catch (Exception e)
            {
                Tools.Logger.LogMessage("Ending conversations failed: " + e);
            }
        }
    }
}
