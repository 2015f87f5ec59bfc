/*
 * Adds an indexed ParticipantCache text column to conversations and fills it for existing rows;
 * Down removes the index before the column it covers.
 */
namespace Bravinex.Communicator.DAL.PostgreMigrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AddedParticipantCacheToConversationTable : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.EFConversation", "ParticipantCache", c => c.String());
            CreateIndex("dbo.EFConversation", "ParticipantCache");
            using (var ctx = new SqlCeMessengerContext()) {
                // Sets each conversation to the MD5 of its participant ids, sorted and joined by
                // '|' (ids 7 and 3 give the MD5 of "3|7"), so equal participant sets get equal
                // hashes whatever order they were added in; a conversation with no participants
                // gets NULL.
                Sql(@"UPDATE dbo.""EFConversation""
                        SET ""ParticipantCache"" = (
                            SELECT MD5(STRING_AGG(""EFUserConversation"".""UserRefId"", '|'  ORDER BY ""EFUserConversation"".""UserRefId""))
                            FROM dbo.""EFUserConversation"" WHERE ""ConversationId"" = ""EFUserConversation"".""ConversationRefId""
                            GROUP BY ""EFConversation"".""ConversationId""
                         )");
            }
        }
        
        public override void Down()
        {
            DropIndex("dbo.EFConversation", new[] { "ParticipantCache" });
            DropColumn("dbo.EFConversation", "ParticipantCache");
        }
    }
}
