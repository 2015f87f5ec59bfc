/*
 * Rebuilds the composite primary key of dbo.EFUserConversation with ConversationRefId as the
 * leading column, and Down restores UserRefId to the front.
 */
namespace Bravinex.Communicator.DAL.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class UserConversationKeyMigration : DbMigration
    {
        public override void Up()
        {
            // The old key has to be dropped first, because a table can hold only one primary key.
            DropPrimaryKey("dbo.EFUserConversation");
            AddPrimaryKey("dbo.EFUserConversation", new[] { "ConversationRefId", "UserRefId" });
        }
        
        public override void Down()
        {
            DropPrimaryKey("dbo.EFUserConversation");
            AddPrimaryKey("dbo.EFUserConversation", new[] { "UserRefId", "ConversationRefId" });
        }
    }
}
