/*
 * Collects message view models and, as each one is appended, works out how it groups with its
 * neighbours. AddMessage first flags whether the new item continues the previous author's run,
 * then adds it. UpdateStackingParameters then walks back from the end over the same-author run,
 * giving each item a position in the group and a time label.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Bravinex.Communicator.Common;
using Bravinex.Communicator.Common.DTO;

namespace Bravinex.Communicator.Client2.ViewModel.Conversations
{
    public class ObservableMessages : ObservableCollection<MessageVM>
    {
        public ObservableMessages() : base()
        {
        }

        public ObservableMessages(List<MessageVM> msg) : base(msg)
        {
        }

        public void AddMessages(List<MessageVM> messages)
        {
            messages?.ForEach(AddMessage);
        }

        public void AddMessage(MessageVM message)
        {
            // The check is made against the last item before this one is added; a missing author
            // on either side counts as not stacked.
            message.NotStacked = !IsStacked(message);
            base.Add(message);
            UpdateStackingParameters();
        }

        /// <summary>
        /// Two messages group only when both exist, share an author id, are both visible and have
        /// the same DateShort.
        /// </summary>
        private bool HasSameAuthor(MessageVM m1, MessageVM m2)
        {
            if (m1 == null || m2 == null)
                return false;

            if (m1.Author?.Id == m2.Author?.Id && m1.IsVisible && m2.IsVisible &&
                m1.DateShort == m2?.DateShort)
                return true;

            return false;
        }

        private void UpdateStackingParameters()
        {
            int n = base.Items.Count;
            int i = n - 1;

            MessageVM msg, up, down;
            // Runs at least once and continues upward while the current item groups with the one
            // above. For items A, A, B plus a new B, the new B becomes BottomMessage and the older
            // B becomes TopMessage; B and A don't group, so the loop stops. The time label shows
            // the date and local time at a new calendar day, is blanked when the item has the same
            // HH:mm as the one above, and is otherwise left unchanged.
            do
            {
                msg = i >= 0 ? base.Items[i] : null;
                up = i - 1 >= 0 ? base.Items[i - 1] : null;
                down = i + 1 < n && i + 1 >= 0 ? base.Items[i + 1] : null;

                //Przypisanie wyglądu
                if (HasSameAuthor(msg, down) && HasSameAuthor(msg, up))
                    msg.StackType = MessageStackType.CenterMessage;
                else if (!HasSameAuthor(msg, down) && HasSameAuthor(msg, up))
                    msg.StackType = MessageStackType.BottomMessage;
                else if (!HasSameAuthor(msg, up) && HasSameAuthor(msg, down))
                    msg.StackType = MessageStackType.TopMessage;
                else
                    msg.StackType = MessageStackType.OnlyMessage;

                //Przypisanie daty
                if(up == null || up.Date.Date != msg.Date.Date)
                    msg.TimeShort = msg.Date.ToShortDateString() + " " + TimeZone.CurrentTimeZone.ToLocalTime(msg.Date).ToString("HH:mm");
                else if (up.Date.ToString("HH:mm") == msg.Date.ToString("HH:mm"))
                    msg.TimeShort = "";

                i--;
            } while (HasSameAuthor(msg, up));
        }

        private bool IsStacked(MessageVM msg)
        {
            MessageVM last = this.Items.LastOrDefault();
            if (last != null)
            {
                if (last.Author == null ||
                    msg.Author == null ||
                    msg.Author.Id != last.Author.Id ||
                    msg.DateShort != last?.DateShort)
                    return false;
                else
                    return true;
            }
            else
                return false;
        }
    }
}
