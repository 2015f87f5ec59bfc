/*
 * Statement copy paired with its author. The constructor copies the statement's id, content,
 * importance flag, dates, title and author id. Author is get-only, so it is fixed at construction.
 */
using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.Common.DTO;

namespace Bravinex.Communicator.Management.Models
{
    public class StatementExtended : Statement
    {
        public User Author { get; }

        public StatementExtended(Statement statement, User author)
        {

            this.StatementId = statement.StatementId;
            this.Content = statement.Content;
            this.IsImportant = statement.IsImportant;
            this.Created = statement.Created;
            this.Title = statement.Title;
            this.Expiration = statement.Expiration;
            this.AuthorId = statement.AuthorId;
            this.PublishDate = statement.PublishDate;
            this.Author = author;
        }


    }
}
