/*
 * Adds an indexed ParticipantCache column of up to 4000 characters to EFConversation and fills it
 * for existing conversations. Each conversation's participant user ids are sorted, joined with "|"
 * and stored as the lowercase hex MD5 of that string. Down removes the index, then the column.
 */
using System;
using System.Data.Entity.Migrations;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Bravinex.Communicator.Common;

namespace Bravinex.Communicator.DAL.Migrations
{
    using System.Data.Entity.Migrations;
    
    public sealed partial class AddConversationParticipantCache : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.EFConversation", "ParticipantCache", c => c.String(maxLength: 4000));
            CreateIndex("dbo.EFConversation", "ParticipantCache");

            using (var context = new SqlCeMessengerContext())
            {
                // The query yields one entry per conversation id, holding the user ids linked to
                // it.
                var convs = context.EFUserConversation
                    .GroupBy(x => x.ConversationRefId)
                    .ToList()
                    .ToDictionary(x => x.Key, x => x.Select(z => z.UserRefId).ToList());

                foreach (var item in convs)
                {
                    // Sorting makes the value depend only on the set of participants, so ids 7 and
                    // 3 both yield "3|7".
                    var cache = MD5Hash(string.Join("|", item.Value.OrderBy(x => x).ToList()));
                    Sql(string.Format(@"UPDATE [EFConversation] 
                            SET [ParticipantCache] = '{0}'
                        WHERE [ConversationId] = {1}", cache, item.Key));
                }
            }
        }
        
        public override void Down()
        {
            // The index goes first, since an indexed column cannot be dropped.
            DropIndex("dbo.EFConversation", new[] { "ParticipantCache" });
            DropColumn("dbo.EFConversation", "ParticipantCache");
        }

        public static string MD5Hash(string text)
        {
            MD5CryptoServiceProvider x = new MD5CryptoServiceProvider();
            x.ComputeHash(Encoding.ASCII.GetBytes(text));
            byte[] bytes = x.Hash;
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < bytes.Length; i++)
            {
                // Each of the 16 hash bytes becomes two lowercase hex digits, giving 32
                // characters.
                builder.Append(bytes[i].ToString("x2"));
            }
            return builder.ToString();
        }
    }
}
