/*
 * Adds a nullable LastInteractionTime column to conversations, so existing rows keep null until
 * something fills it. Down drops the column and its values.
 */
namespace Bravinex.Communicator.DAL.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AddConversationLastInteractionTime : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.EFConversation", "LastInteractionTime", c => c.DateTime());
        }
        
        public override void Down()
        {
            DropColumn("dbo.EFConversation", "LastInteractionTime");
        }
    }
}
