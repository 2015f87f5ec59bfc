/*
 * Adds a required MessagesCount column to conversations and fills it, along with
 * LastInteractionTime, from the messages table. The statistics query runs immediately through a
 * separate context, while the UPDATE statements are only queued and run with the migration's other
 * operations after Up returns.
 */
namespace Bravinex.Communicator.DAL.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Linq;

    public partial class AddConversationMessagesCount : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.EFConversation", "MessagesCount", c => c.Int(nullable: false));

            using (var db = new SqlCeMessengerContext())
            {
                // let's implement migration manually because of an issue with different time zones
                var stats = db.Database.SqlQuery<IdCount>(@"SELECT [EFConversation_ConversationId] as ConversationId, Count([MessageId]) as Count, MAX([Date]) as LastInteraction                                                 
                                                            FROM[EFMessage] GROUP BY [EFConversation_ConversationId]").ToArray();

                // Conversations without any message produce no row, so they keep the default count
                // and a null time.
                foreach (var stat in stats)
                {
                    // For example, five messages in conversation 12 give SET [MessagesCount] = 5
                    // ... WHERE [ConversationId] = 12. The time is written to whole seconds.
                    Sql(string.Format(@"UPDATE [EFConversation] 
                            SET [MessagesCount] = {0}, [LastInteractionTime] = '{1}'
                        WHERE [ConversationId] = {2}",
                                                stat.Count,
                                                stat.LastInteraction.ToString("yyyy-MM-dd HH:mm:ss"),
                                                stat.ConversationId));
                }
            }
        }
        
        public override void Down()
        {
            DropColumn("dbo.EFConversation", "MessagesCount");
        }
    }
}
