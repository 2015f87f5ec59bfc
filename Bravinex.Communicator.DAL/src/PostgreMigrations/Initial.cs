using System;
using System.CodeDom.Compiler;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;
 
namespace Bravinex.Communicator.DAL.PostgreMigrations
{
    public sealed partial class Initial : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            CreateTable(
                "dbo.EFAppointmentCycle",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        CreatedDate = c.DateTime(nullable: false),
                        ModifiedDate = c.DateTime(),
                        Description = c.String(maxLength: 4000),
                        FirstAppointmentDate = c.DateTime(nullable: false),
                        LastAppointmentDate = c.DateTime(nullable: false),
                        EventStartDate = c.DateTime(nullable: false),
                        EventEndDate = c.DateTime(nullable: false),
                        CalendarId = c.Int(nullable: false),
                        AuthorId = c.String(maxLength: 128),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.EFCalendar", t => t.CalendarId, cascadeDelete: true)
                .ForeignKey("dbo.EFUser", t => t.AuthorId)
                .Index(t => t.CalendarId)
                .Index(t => t.AuthorId);
            
            CreateTable(
                "dbo.EFUser",
                c => new
                    {
                        UserId = c.String(nullable: false, maxLength: 128),
                        Name = c.String(nullable: false),
                        Title = c.String(),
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
                        OrganizationalUnitId = c.Guid(),
                        ManagerId = c.String(),
                        SourceId = c.String(),
                        Group = c.Int(nullable: false),
                        IsActive = c.Boolean(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        CurrentClientVersion = c.String(),
                        Password = c.String(),
                        HasHelpeskRights = c.Boolean(),
                        Discriminator = c.String(nullable: false, maxLength: 128),
                        AccountImage_ImageId = c.Int(),
                    })
                .PrimaryKey(t => t.UserId)
                .ForeignKey("dbo.EFImage", t => t.AccountImage_ImageId)
                .ForeignKey("dbo.EFOrganizationalUnit", t => t.OrganizationalUnitId)
                .Index(t => t.AccountImage_ImageId)
                .Index(t => t.OrganizationalUnitId);
            
            CreateTable(
                "dbo.EFImage",
                c => new
                    {
                        ImageId = c.Int(nullable: false, identity: true),
                        FileName = c.String(),
                        Data = c.Binary(),
                        EFStatement_StatementId = c.Int(),
                        EFWelcomeMessage_MessageId = c.Int(),
                    })
                .PrimaryKey(t => t.ImageId)
                .ForeignKey("dbo.EFStatement", t => t.EFStatement_StatementId)
                .ForeignKey("dbo.EFWelcomeMessage", t => t.EFWelcomeMessage_MessageId)
                .Index(t => t.EFStatement_StatementId)
                .Index(t => t.EFWelcomeMessage_MessageId);
            
            CreateTable(
                "dbo.EFOrganizationalUnit",
                c => new
                    {
                        Id = c.Guid(nullable: false),
                        Name = c.String(nullable: false),
                        IsEnabled = c.Boolean(nullable: false),
                        IsCustom = c.Boolean(nullable: false),
                        ParentId = c.Guid(),
                        Source = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.EFOrganizationalUnit", t => t.ParentId)
                .Index(t => t.ParentId);
            
            CreateTable(
                "dbo.EFUserGroup",
                c => new
                    {
                        Id = c.Guid(nullable: false),
                        Name = c.String(nullable: false),
                        IsEnabled = c.Boolean(nullable: false),
                        IsCustom = c.Boolean(nullable: false),
                        Source = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
            CreateTable(
                "dbo.EFCalendar",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        CreatedOnDate = c.DateTime(nullable: false),
                        UpdatedOnDate = c.DateTime(),
                        Name = c.String(nullable: false),
                        OwnerId = c.String(maxLength: 128),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.EFUser", t => t.OwnerId)
                .Index(t => t.OwnerId);
            
            CreateTable(
                "dbo.EFAppointment",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        CreatedOnDate = c.DateTime(nullable: false),
                        UpdatedOnDate = c.DateTime(),
                        Subject = c.String(),
                        Description = c.String(),
                        Location = c.String(),
                        StartDate = c.DateTime(nullable: false),
                        EndDate = c.DateTime(nullable: false),
                        Status = c.Int(nullable: false),
                        IndexInCycle = c.Int(nullable: false),
                        IsRemovedFromCycle = c.Boolean(nullable: false),
                        AuthorId = c.String(maxLength: 128),
                        CalendarId = c.Int(nullable: false),
                        CycleId = c.Int(),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.EFUser", t => t.AuthorId)
                .ForeignKey("dbo.EFCalendar", t => t.CalendarId, cascadeDelete: true)
                .ForeignKey("dbo.EFAppointmentCycle", t => t.CycleId)
                .Index(t => t.AuthorId)
                .Index(t => t.CalendarId)
                .Index(t => t.CycleId);
            
            CreateTable(
                "dbo.EFAppointmentParticipant",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        CreatedOnDate = c.DateTime(nullable: false),
                        UpdatedOnDate = c.DateTime(),
                        InvitationStatus = c.Int(nullable: false),
                        DiscardStatus = c.Int(nullable: false),
                        InvitedUserId = c.String(maxLength: 128),
                        AppointmentId = c.Int(nullable: false),
                        EFAppointmentCycle_Id = c.Int(),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.EFAppointment", t => t.AppointmentId, cascadeDelete: true)
                .ForeignKey("dbo.EFUser", t => t.InvitedUserId)
                .ForeignKey("dbo.EFAppointmentCycle", t => t.EFAppointmentCycle_Id)
                .Index(t => t.AppointmentId)
                .Index(t => t.InvitedUserId)
                .Index(t => t.EFAppointmentCycle_Id);
            
            CreateTable(
                "dbo.EFCalendarPermission",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        CalendarId = c.Int(nullable: false),
                        CreatedOnDate = c.DateTime(nullable: false),
                        UpdatedOnDate = c.DateTime(),
                        UserId = c.String(maxLength: 128),
                        Permission = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.EFCalendar", t => t.CalendarId, cascadeDelete: true)
                .ForeignKey("dbo.EFUser", t => t.UserId)
                .Index(t => t.CalendarId)
                .Index(t => t.UserId);
            
            CreateTable(
                "dbo.EFConfig",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Key = c.String(nullable: false),
                        Value = c.String(),
                    })
                .PrimaryKey(t => t.Id);
            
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
                "dbo.EFConversation",
                c => new
                    {
                        ConversationId = c.Int(nullable: false, identity: true),
                        Author_UserId = c.String(maxLength: 128),
                        TimeStarted = c.DateTime(nullable: false),
                        Status = c.Int(nullable: false),
                        HasUnreadedMessages = c.Boolean(nullable: false),
                        MessagesCount = c.Int(nullable: false),
                        LastInteractionTime = c.DateTime(),
                    })
                .PrimaryKey(t => t.ConversationId)
                .ForeignKey("dbo.EFUser", t => t.Author_UserId)
                .Index(t => t.Author_UserId);
            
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
                "dbo.EFUserConversation",
                c => new
                    {
                        ConversationRefId = c.Int(nullable: false),
                        UserRefId = c.String(nullable: false, maxLength: 128),
                        IsActive = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => new { t.ConversationRefId, t.UserRefId })
                .ForeignKey("dbo.EFUser", t => t.UserRefId, cascadeDelete: true)
                .ForeignKey("dbo.EFConversation", t => t.ConversationRefId, cascadeDelete: true)
                .Index(t => t.UserRefId)
                .Index(t => t.ConversationRefId);
            
            CreateTable(
                "dbo.EFReceiving",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        EFConversation_ConversationId = c.Int(),
                        Reader_UserId = c.String(nullable: false, maxLength: 128),
                        ReadedMessages = c.Int(nullable: false),
                        ReceivedMessages = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.EFUser", t => t.Reader_UserId, cascadeDelete: true)
                .ForeignKey("dbo.EFConversation", t => t.EFConversation_ConversationId)
                .Index(t => t.Reader_UserId)
                .Index(t => t.EFConversation_ConversationId);
            
            CreateTable(
                "dbo.EFStatement",
                c => new
                    {
                        StatementId = c.Int(nullable: false, identity: true),
                        Content = c.String(nullable: false),
                        Title = c.String(),
                        IsImportant = c.Boolean(nullable: false),
                        Created = c.DateTime(nullable: false),
                        Expiration = c.DateTime(),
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
                "dbo.EFWelcomeMessage",
                c => new
                    {
                        MessageId = c.Int(nullable: false, identity: true),
                        IsActive = c.Boolean(nullable: false),
                        Date = c.DateTime(nullable: false),
                        Title = c.String(),
                        Text = c.String(),
                        Author_UserId = c.String(maxLength: 128),
                        Test1 = c.String(),
                    })
                .PrimaryKey(t => t.MessageId)
                .ForeignKey("dbo.EFUser", t => t.Author_UserId)
                .Index(t => t.Author_UserId);
            
            CreateTable(
                "dbo.EFUserGroupUser",
                c => new
                    {
                        UserId = c.String(nullable: false, maxLength: 128),
                        UserGroupId = c.Guid(nullable: false),
                    })
                .PrimaryKey(t => new { t.UserId, t.UserGroupId })
                .ForeignKey("dbo.EFUser", t => t.UserId, cascadeDelete: true)
                .ForeignKey("dbo.EFUserGroup", t => t.UserGroupId, cascadeDelete: true)
                .Index(t => t.UserId)
                .Index(t => t.UserGroupId);
            
        }
    }
}
