using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.DAL.Concrete;
using System;
using System.Collections.Generic;

namespace Bravinex.Communicator.Server.Model.WelcomeMessages
{
    /// <summary>
    /// The messages users see when they log in; only active ones are shown.
    /// </summary>
    public class WelcomeMessageManager
    {
        public void Create(EFUser author, string title, string text, List<DBImage> images, bool isActive)
        {
            var message = new EFWelcomeMessage
            {
                Title = title,
                Text = text,
                IsActive = isActive,
                Date = DateTime.UtcNow,
                Author = new EFUser { UserId = author.UserId, Name = author.Name },
                Author_UserId = author.UserId,
                Images = images?.ConvertAll(i => new EFImage(i.Data) { FileName = i.FileName }) ?? new List<EFImage>(),
            };
            using (var repo = new EFWelcomeMessageRepository())
            {
                repo.Add(message);
            }
        }

        public EFWelcomeMessage GetWelcomeMessage(int messageId)
        {
            using (var repo = new EFWelcomeMessageRepository())
            {
                return repo.GetById(messageId);
            }
        }

        public List<EFWelcomeMessage> GetWelcomeMessages(bool onlyActive)
        {
            using (var repo = new EFWelcomeMessageRepository())
            {
                return repo.GetAll(onlyActive);
            }
        }

        /// <summary>
        /// Changes the title, text and whether it is shown; the images stay.
        /// </summary>
        public void Update(WelcomeMessage message)
        {
            using (var repo = new EFWelcomeMessageRepository())
            {
                var stored = repo.GetById(message.MessageId);
                stored.Title = message.Title;
                stored.Text = message.Text;
                stored.IsActive = message.IsActive;
                repo.context.SaveChanges();
            }
        }

        public void Remove(int messageId)
        {
            using (var repo = new EFWelcomeMessageRepository())
            {
                repo.Remove(repo.GetById(messageId));
            }
        }
    }
}
