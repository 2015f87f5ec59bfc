using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Common.SharedModel;
using Bravinex.Communicator.DAL.Concrete;
using Bravinex.Communicator.Server.Model.Clients;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bravinex.Communicator.Server.Model.Statements
{
    /// <summary>
    /// Statements sent to users, who confirm them by signing. A statement reaches its recipients
    /// who are logged in at once, unless it is to be published later; the others get it with
    /// their statement list, which also marks it received.
    /// </summary>
    public class StatementManager
    {
        private readonly ClientManager clientManager;

        public StatementManager(ClientManager clientManager)
        {
            this.clientManager = clientManager;
        }

        public void CreateStatement(string content, bool isImportant, List<string> userIds, EFUser author, string title, DateTime? expiration, DateTime? publishDate, List<DBImage> images)
        {
            // One user object per id, for the repository attaches authors and signers as they are.
            var users = userIds.Concat(new[] { author.UserId }).Distinct().ToDictionary(id => id, id => new EFUser { UserId = id, Name = id });
            var statement = new EFStatement
            {
                Content = content,
                IsImportant = isImportant,
                Title = title,
                Expiration = expiration,
                PublishDate = publishDate,
                Author = users[author.UserId],
                Author_UserId = author.UserId,
                Images = images?.ConvertAll(i => new EFImage(i.Data) { FileName = i.FileName }) ?? new List<EFImage>(),
            };
            foreach (var userId in userIds.Distinct())
            {
                statement.Signatures.Add(new EFStatementSignature { Signer = users[userId], Signer_UserId = userId });
            }
            using (var repo = new EFStatementRepository())
            {
                repo.Add(statement);
            }

            if (publishDate == null || publishDate <= DateTime.Now)
            {
                var dto = new Statement(statement);
                foreach (var client in clientManager.GetClients(userIds))
                {
                    client.Notify(c => c.OnStatementRecieved(dto));
                }
            }
        }

        public EFStatement GetStatement(int statementId)
        {
            using (var repo = new EFStatementRepository())
            {
                return repo.GetById(statementId);
            }
        }

        /// <summary>
        /// The user's current statements; those not received before count as received now.
        /// </summary>
        public List<EFStatement> GetStatementsForUser(EFUser user)
        {
            using (var repo = new EFStatementRepository())
            {
                var statements = repo.ForUserNotExpired(user.UserId, out var signatures);
                foreach (var signature in signatures.Where(s => s.Status == SignatureStatus.Created))
                {
                    signature.Status = SignatureStatus.Recieved;
                    signature.Recieved = DateTime.UtcNow;
                }
                repo.SaveChanges();
                return statements;
            }
        }

        public List<EFStatement> GetLastMonthStatements(EFUser user)
        {
            using (var repo = new EFStatementRepository())
            {
                return repo.LastMonthStatementsForUser(user.UserId);
            }
        }

        public List<EFStatementSignature> GetStatementSignatures(int statementId)
        {
            using (var repo = new EFStatementRepository())
            {
                return repo.GetStatementSignatures(statementId);
            }
        }

        public void SignStatement(EFUser user, int statementId)
        {
            using (var repo = new EFStatementRepository())
            {
                var signature = repo.GetStatementSignatures(statementId).FirstOrDefault(s => s.Signer_UserId == user.UserId);
                if (signature != null)
                {
                    signature.Status = SignatureStatus.Signed;
                    signature.Recieved = signature.Recieved ?? DateTime.UtcNow;
                    repo.SaveChanges();
                }
            }
        }

        public void RemoveStatement(int statementId)
        {
            using (var repo = new EFStatementRepository())
            {
                repo.Remove(repo.GetById(statementId));
            }
        }
    }
}
