namespace Bravinex.Communicator.DAL.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class Initial : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Initial));
        
        string IMigrationMetadata.Id
        {
            get { return "201601080954515_Initial"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
        
        public override void Up()
        {
            CreateTable(
                "dbo.EFConversation",
                c => new
                    {
                        ConversationId = c.Int(nullable: false, identity: true),
                        Author_UserId = c.String(maxLength: 128),
                        TimeStarted = c.DateTime(nullable: false),
                        Status = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.ConversationId)
                .ForeignKey("dbo.EFUser", t => t.Author_UserId)
                .Index(t => t.Author_UserId);
            
            CreateTable(
                "dbo.EFUser",
                c => new
                    {
                        UserId = c.String(nullable: false, maxLength: 128),
                        Name = c.String(nullable: false),
                        Initials = c.String(),
                        DisplayName = c.String(),
                        Description = c.String(),
                        Office = c.String(),
                        Phone = c.String(),
                        Phone2 = c.String(),
                        Email = c.String(),
                        WebPage = c.String(),
                        GroupName = c.String(),
                        StatusText = c.String(),
                        Group = c.Int(nullable: false),
                        IsActive = c.Boolean(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Password = c.String(),
                        Discriminator = c.String(nullable: false, maxLength: 128),
                        AccountImage = c.Binary(),
                    })
                .PrimaryKey(t => t.UserId);
            
            CreateTable(
                "dbo.EFMessage",
                c => new
                    {
                        MessageId = c.Int(nullable: false, identity: true),
                        EFConversation_ConversationId = c.Int(),
                        Author_UserId = c.String(maxLength: 128),
                        Date = c.DateTime(nullable: false),
                        Status = c.Int(nullable: false),
                        Text = c.String(),
                        Discriminator = c.String(nullable: false, maxLength: 128),
                    })
                .PrimaryKey(t => t.MessageId)
                .ForeignKey("dbo.EFUser", t => t.Author_UserId)
                .ForeignKey("dbo.EFConversation", t => t.EFConversation_ConversationId)
                .Index(t => t.Author_UserId)
                .Index(t => t.EFConversation_ConversationId);
            
            CreateTable(
                "dbo.EFImage",
                c => new
                    {
                        ImageId = c.Int(nullable: false, identity: true),
                        FileName = c.String(),
                        Data = c.Binary(),
                        EFWelcomeMessage_MessageId = c.Int(),
                    })
                .PrimaryKey(t => t.ImageId)
                .ForeignKey("dbo.EFWelcomeMessage", t => t.EFWelcomeMessage_MessageId)
                .Index(t => t.EFWelcomeMessage_MessageId);
            
            CreateTable(
                "dbo.EFStatement",
                c => new
                    {
                        StatementId = c.Int(nullable: false, identity: true),
                        Content = c.String(nullable: false, maxLength: 4000),
                        IsImportant = c.Boolean(nullable: false),
                        Created = c.DateTime(nullable: false),
                        Author_UserId = c.String(maxLength: 128),
                    })
                .PrimaryKey(t => t.StatementId)
                .ForeignKey("dbo.EFUser", t => t.Author_UserId)
                .Index(t => t.Author_UserId);
            
            CreateTable(
                "dbo.EFStatementSignature",
                c => new
                    {
                        StatementSignatureId = c.Int(nullable: false, identity: true),
                        Status = c.Int(nullable: false),
                        Recieved = c.DateTime(),
                        Signer_UserId = c.String(nullable: false, maxLength: 128),
                        StatementId = c.Int(),
                    })
                .PrimaryKey(t => t.StatementSignatureId)
                .ForeignKey("dbo.EFUser", t => t.Signer_UserId, cascadeDelete: true)
                .ForeignKey("dbo.EFStatement", t => t.StatementId)
                .Index(t => t.Signer_UserId)
                .Index(t => t.StatementId);
            
            CreateTable(
                "dbo.EFFavoriteContacts",
                c => new
                    {
                        FavoriteContactsId = c.Int(nullable: false, identity: true),
                        Owner_UserId = c.String(nullable: false, maxLength: 128),
                    })
                .PrimaryKey(t => t.FavoriteContactsId)
                .ForeignKey("dbo.EFUser", t => t.Owner_UserId, cascadeDelete: true)
                .Index(t => t.Owner_UserId);
            
            CreateTable(
                "dbo.EFContact",
                c => new
                    {
                        ContactId = c.Int(nullable: false, identity: true),
                        MyContact_UserId = c.String(nullable: false, maxLength: 128),
                        CustomGroup = c.String(),
                        EFFavoriteContacts_FavoriteContactsId = c.Int(),
                    })
                .PrimaryKey(t => t.ContactId)
                .ForeignKey("dbo.EFUser", t => t.MyContact_UserId, cascadeDelete: true)
                .ForeignKey("dbo.EFFavoriteContacts", t => t.EFFavoriteContacts_FavoriteContactsId)
                .Index(t => t.MyContact_UserId)
                .Index(t => t.EFFavoriteContacts_FavoriteContactsId);
            
            CreateTable(
                "dbo.EFWelcomeMessage",
                c => new
                    {
                        MessageId = c.Int(nullable: false, identity: true),
                        IsActive = c.Boolean(nullable: false),
                        Date = c.DateTime(nullable: false),
                        Title = c.String(),
                        Text = c.String(),
                        Author_UserId = c.String(maxLength: 128),
                    })
                .PrimaryKey(t => t.MessageId)
                .ForeignKey("dbo.EFUser", t => t.Author_UserId)
                .Index(t => t.Author_UserId);
            
            CreateTable(
                "dbo.EFUserConversation",
                c => new
                    {
                        ConversationRefId = c.Int(nullable: false),
                        UserRefId = c.String(nullable: false, maxLength: 128),
                        IsActive = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => new { t.UserRefId, t.ConversationRefId })
                .ForeignKey("dbo.EFUser", t => t.UserRefId, cascadeDelete: true)
                .ForeignKey("dbo.EFConversation", t => t.ConversationRefId, cascadeDelete: true)
                .Index(t => t.UserRefId)
                .Index(t => t.ConversationRefId);
            
        }
        
        public override void Down()
        {
            DropForeignKey("dbo.EFImage", "EFWelcomeMessage_MessageId", "dbo.EFWelcomeMessage");
            DropForeignKey("dbo.EFWelcomeMessage", "Author_UserId", "dbo.EFUser");
            DropForeignKey("dbo.EFFavoriteContacts", "Owner_UserId", "dbo.EFUser");
            DropForeignKey("dbo.EFContact", "EFFavoriteContacts_FavoriteContactsId", "dbo.EFFavoriteContacts");
            DropForeignKey("dbo.EFContact", "MyContact_UserId", "dbo.EFUser");
            DropForeignKey("dbo.EFStatementSignature", "StatementId", "dbo.EFStatement");
            DropForeignKey("dbo.EFStatementSignature", "Signer_UserId", "dbo.EFUser");
            DropForeignKey("dbo.EFStatement", "Author_UserId", "dbo.EFUser");
            DropForeignKey("dbo.EFMessage", "EFConversation_ConversationId", "dbo.EFConversation");
            DropForeignKey("dbo.EFMessage", "Author_UserId", "dbo.EFUser");
            DropForeignKey("dbo.EFConversation", "Author_UserId", "dbo.EFUser");
            DropForeignKey("dbo.EFUserConversation", "ConversationRefId", "dbo.EFConversation");
            DropForeignKey("dbo.EFUserConversation", "UserRefId", "dbo.EFUser");
            DropIndex("dbo.EFUserConversation", new[] { "ConversationRefId" });
            DropIndex("dbo.EFUserConversation", new[] { "UserRefId" });
            DropIndex("dbo.EFWelcomeMessage", new[] { "Author_UserId" });
            DropIndex("dbo.EFContact", new[] { "EFFavoriteContacts_FavoriteContactsId" });
            DropIndex("dbo.EFContact", new[] { "MyContact_UserId" });
            DropIndex("dbo.EFFavoriteContacts", new[] { "Owner_UserId" });
            DropIndex("dbo.EFStatementSignature", new[] { "StatementId" });
            DropIndex("dbo.EFStatementSignature", new[] { "Signer_UserId" });
            DropIndex("dbo.EFStatement", new[] { "Author_UserId" });
            DropIndex("dbo.EFImage", new[] { "EFWelcomeMessage_MessageId" });
            DropIndex("dbo.EFMessage", new[] { "EFConversation_ConversationId" });
            DropIndex("dbo.EFMessage", new[] { "Author_UserId" });
            DropIndex("dbo.EFConversation", new[] { "Author_UserId" });
            DropTable("dbo.EFUserConversation");
            DropTable("dbo.EFWelcomeMessage");
            DropTable("dbo.EFContact");
            DropTable("dbo.EFFavoriteContacts");
            DropTable("dbo.EFStatementSignature");
            DropTable("dbo.EFStatement");
            DropTable("dbo.EFImage");
            DropTable("dbo.EFMessage");
            DropTable("dbo.EFUser");
            DropTable("dbo.EFConversation");
        }
    }
}
