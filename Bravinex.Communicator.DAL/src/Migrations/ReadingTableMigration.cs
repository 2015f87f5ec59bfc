/*
 * Creates dbo.EFReading, which links each row to one user and optionally to one conversation and
 * holds an integer count, and adds a required boolean flag to dbo.EFConversation.
 */
namespace Bravinex.Communicator.DAL.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class ReadingTableMigration : DbMigration
    {
        public override void Up()
        {
            // Deleting a user cascades to that user's rows here, while the conversation key is
            // nullable and has no cascade; each foreign key column also gets its own index.
            CreateTable(
                "dbo.EFReading",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Reader_UserId = c.String(nullable: false, maxLength: 128),
                        ReadedMessages = c.Int(nullable: false),
                        EFConversation_ConversationId = c.Int(),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.EFUser", t => t.Reader_UserId, cascadeDelete: true)
                .ForeignKey("dbo.EFConversation", t => t.EFConversation_ConversationId)
                .Index(t => t.Reader_UserId)
                .Index(t => t.EFConversation_ConversationId);
            
            AddColumn("dbo.EFConversation", "HasUnreadedMessages", c => c.Boolean(nullable: false));
        }
        
        public override void Down()
        {
            // Down undoes Up in reverse order: constraints and indexes go first, then the added
            // conversation column, then the table.
            DropForeignKey("dbo.EFReading", "EFConversation_ConversationId", "dbo.EFConversation");
            DropForeignKey("dbo.EFReading", "Reader_UserId", "dbo.EFUser");
            DropIndex("dbo.EFReading", new[] { "EFConversation_ConversationId" });
            DropIndex("dbo.EFReading", new[] { "Reader_UserId" });
            DropColumn("dbo.EFConversation", "HasUnreadedMessages");
            DropTable("dbo.EFReading");
        }
    }
}
