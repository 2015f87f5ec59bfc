/*
 * Reads and writes statements and their signatures through the Entity Framework context inherited
 * from BaseRepository. The listing and paging methods all build on All, which loads each
 * statement's author and sorts newest first. The per-user queries either filter statements
 * directly or start from the signature set and collect each signature's parent statement,
 * filtering by creation, publish and expiration dates. Write methods attach the related users or
 * images before adding or removing, so that they are tracked as existing rows, and every write
 * calls SaveChanges at once.
 */
using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.Common.SharedModel;
using Bravinex.Communicator.DAL.Abstract;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using System.Linq;

namespace Bravinex.Communicator.DAL.Concrete
{
    public class EFStatementRepository : BaseRepository, IBaseRepository<EFStatement>
    {
        public IQueryable<EFStatement> Items
        {
            get
            {
                return this.context.Statements;
            }
        }

        /// <summary>
        /// ToList, ToListCount and ToListPaged all go through this query, so listing, counting and
        /// paging share one filter and one order.
        /// </summary>
        private IQueryable<EFStatement> All()
        {
            return this.context.Statements
                .Include(a => a.Author)
                .OrderByDescending(s => s.Created);
        }

        public List<EFStatement> ToList()
        {
            return this.All().ToList();
        }

        public int ToListCount()
        {
            return this.All().Count();
        }

        public List<EFStatement> ToListPaged(int pageSize, int pageNumber)
        {
            // pageNumber starts at 1: with pageSize 10 and pageNumber 3 it skips 20 rows and takes
            // rows 21 to 30. LINQ to Entities allows Skip only on sorted input, and All supplies
            // the sort.
            return this.All().Skip((pageNumber - 1) * pageSize).Take(pageSize).ToList();
        }

        public List<EFStatement> LastMonthStatementsForUser(string userId)
        {
            // The one-month cutoff compares to the full current UTC time, while expiration and
            // publish dates compare by the UTC date, so one published today counts.
            DateTime lastMonth = DateTime.UtcNow.AddMonths(-1);
            DateTime date = DateTime.UtcNow.Date;
            DateTime tomorrow = date.AddDays(1);
            // The user qualifies either as a signer or as the author. AsNoTracking means this
            // context does not save changes made to the returned statements. Images are loaded but
            // the author is not.
            return (from c in this.context.Statements.AsNoTracking().Include(c => c.Images)
                    where (c.Signatures.Any(sig => sig.Signer.UserId == userId) || c.Author_UserId == userId)
                          && c.Created > lastMonth
                          && (c.Expiration == null || c.Expiration >= date)
                          && (c.PublishDate == null || c.PublishDate < tomorrow)
                    select c).ToList();
        }

        public List<EFStatement> ForUser(string userId)
        {

            // Signatures whose status is Hide are left out. The list has one entry per matching
            // signature, so a statement appears as many times as the user has visible signatures
            // on it.
            IQueryable<EFStatementSignature> signature = this.context.StatementSignatures.AsNoTracking()
                 .Include(c => c.Parent)
                 .Include(c => c.Parent.Images)
                 .Where(s => s.Signer_UserId == userId && s.Status != SignatureStatus.Hide);

            List<EFStatement> statementsForUser = new List<EFStatement>();
            foreach (EFStatementSignature statementSignature in signature.ToList())
            {
                EFStatement parentStatement = statementSignature.Parent;
                parentStatement.Author = statementSignature.Parent.Author;
                statementsForUser.Add(parentStatement);
            }

            return statementsForUser;
        }

        public List<EFStatement> ForUserNotExpired(string userId,out List<EFStatementSignature> signatures)
        {
            DateTime lastMonth = DateTime.UtcNow.AddMonths(-1);
            // A statement passes if it was created within the last month or its publish date is
            // today or earlier, and it has not expired before today. So an older statement still
            // shows once it is published.
            DateTime expdate = DateTime.Now.Date;

            // This query is tracked, unlike the one in ForUser, so the context can save changes
            // the caller makes to the returned signatures.
            IQueryable<EFStatementSignature> signature = this.context.StatementSignatures
                .Include(c => c.Parent)
                .Include(c => c.Parent.Images)
                .Where(s => s.Signer_UserId == userId && s.Status != SignatureStatus.Hide &&
                            (s.Parent.Created > lastMonth || s.Parent.PublishDate <= expdate) &&
                            (s.Parent.Expiration == null || s.Parent.Expiration >= expdate));

            List<EFStatement> statementsForUser = new List<EFStatement>();

            List<EFStatementSignature> statementSignatures = signature.ToList();
            foreach (EFStatementSignature statementSignature in statementSignatures)
            {
                EFStatement parentStatement = statementSignature.Parent;
                parentStatement.Author = statementSignature.Parent.Author;
                statementsForUser.Add(parentStatement);
            }

            // The out list is the same list the loop walked, so signatures[i].Parent is
            // statementsForUser[i].
            signatures = statementSignatures;

            return statementsForUser;
        }

        public EFStatement GetById(int Id)
        {
            // First throws when no statement has the id. The author, the images and the signer of
            // each signature are loaded.
            return this.context.Statements
                .Include(s => s.Author)
                .Include(s => s.Images)
                .Include(s => s.Signatures.Select(x => x.Signer))
                .First(u => u.StatementId == Id);
        }

        public void Add(EFStatement item)
        {
            // Attaching marks the signers and the author as Unchanged, so Add links to the
            // existing user rows instead of inserting new users.
            foreach (EFStatementSignature signature in item.Signatures)
            {
                context.Users.Attach(signature.Signer);
            }
            context.Users.Attach(item.Author);
            this.context.Statements.Add(item);
            this.context.SaveChanges();
        }

        public void Remove(EFStatement item)
        {
            // The statement is reloaded only to find its images. Each image is removed and saved
            // one at a time, walking backward so the indexes stay valid if a removal drops the
            // image from the list.
            EFStatement statement = GetById(item.StatementId);

            if (statement.Images.Any())
            {
                for (int i = statement.Images.Count - 1; i >= 0; i--)
                {
                    this.context.Images.Attach(statement.Images[i]);
                    this.context.Images.Remove(statement.Images[i]);
                    this.context.SaveChanges();
                }
            }


            // The statement row is deleted only after its images are gone.
            this.context.Statements.Attach(item);
            this.context.Statements.Remove(item);
            this.context.SaveChanges();
        }

        public void Update(EFStatement item)
        {
            context.Statements.Attach(item);
            // Modified flags every scalar property, so the whole row is written, not only the
            // changed columns.
            context.Entry(item).State = EntityState.Modified;
            context.SaveChanges();
        }

        public void AddOrUpdate(List<EFStatement> items)
        {
            // AddOrUpdate matches rows by primary key, inserting new ones and overwriting existing
            // ones. A null list turns into an empty array.
            this.context.Statements.AddOrUpdate((items ?? new List<EFStatement>()).ToArray());
            this.context.SaveChanges();
        }


        public void UpdateSignature(EFStatementSignature stat)
        {
            context.StatementSignatures.Attach(stat);
            context.Entry(stat).State = EntityState.Modified;
            context.SaveChanges();
        }


        public List<EFStatementSignature> GetStatementSignatures(int statementId)
        {
            // Returns null when no statement has the id, and an empty list when the statement has
            // no signatures. The Any check keeps First from throwing.
            if (this.context.Statements.Any(conv => conv.StatementId == statementId))
            {
                ICollection<EFStatementSignature> receivers = this.context.Statements.Where(st => st.StatementId == statementId)
                    .Include(conv => conv.Signatures).Include(aaa => aaa.Signatures.Select(s => s.Signer)).First().Signatures;

                return receivers.ToList();
            }

            return null;
        }
    }
}
