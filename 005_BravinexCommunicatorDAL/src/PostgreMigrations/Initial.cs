using System;
using System.CodeDom.Compiler;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;
 
namespace Bravinex.Communicator.DAL.PostgreMigrations
{
    [GeneratedCode("EntityFramework.Migrations", "6.4.0")]
    public sealed partial class Initial : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            CreateTable(
                "dbo.EFAppointmentCycle",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        CalendarId = c.Int(nullable: false),
                        Pattern = c.String(),
                        StartTime = c.DateTime(nullable: false),
                        EndTime = c.DateTime(nullable: false),
                        ValidFrom = c.DateTime(nullable: false),
                        CreationTime = c.DateTime(nullable: false),
                        UpdateTime = c.DateTime(nullable: false),
                        StopTime = c.DateTime(),
                        AuthorId = c.String(maxLength: 128),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.EFUser", t => t.AuthorId)
                .ForeignKey("dbo.EFCalendar", t => t.CalendarId, cascadeDelete: true)
                .Index(t => t.CalendarId)
                .Index(t => t.AuthorId);
            
            CreateTable(
                "dbo.EFUser",
                c => new
                    {
                        UserId = c.String(nullable: false, maxLength: 128),
                        Login = c.String(nullable: false),
                        Name = c.String(),
                        Position = c.String(),
                        PresenceDescription = c.String(),
                        Email = c.String(),
                        Phone = c.String(),
                        MobileAddress = c.String(),
                        Lat = c.String(),
                        Long = c.String(),
                        Radius = c.String(),
                        Description = c.String(),
                        Department = c.String(),
                        OrganizationalUnitId = c.Guid(),
                        Culture = c.String(),
                        TimeZone = c.String(),
                        VClass = c.Int(nullable: false),
                        Active = c.Boolean(nullable: false),
                        ReadOnly = c.Boolean(nullable: false),
                        ExternalId = c.String(),
                        AllowAppointments = c.Boolean(),
                        Domain = c.String(),
                        Discriminator = c.String(nullable: false, maxLength: 128),
                        AccountImage_ImageId = c.Int(),
                    })
                .PrimaryKey(t => t.UserId)
                .ForeignKey("dbo.EFImage", t => t.AccountImage_ImageId)
                .ForeignKey("dbo.EFOrganizationalUnit", t => t.OrganizationalUnitId)
                .Index(t => t.OrganizationalUnitId)
                .Index(t => t.AccountImage_ImageId);
            
            CreateTable(
                "dbo.EFImage",
                c => new
                    {
                        ImageId = c.Int(nullable: false, identity: true),
                        FileName = c.String(),
                        Content = c.Binary(),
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
                        IsBasic = c.Boolean(nullable: false),
                        IsEditable = c.Boolean(nullable: false),
                        ParentId = c.Guid(),
                        DocLimit = c.Int(nullable: false),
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
                        IsBasic = c.Boolean(nullable: false),
                        IsEditable = c.Boolean(nullable: false),
                        DocLimit = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
            CreateTable(
                "dbo.EFCalendar",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        CreationTime = c.DateTime(nullable: false),
                        UpdateTime = c.DateTime(),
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
                        Type = c.Int(nullable: false),
                        BeginDate = c.DateTime(nullable: false),
                        EndDate = c.DateTime(),
                        Title = c.String(nullable: false),
                        Description = c.String(),
                        Location = c.String(),
                        CreationTime = c.DateTime(nullable: false),
                        UpdateTime = c.DateTime(nullable: false),
                        Version = c.Int(nullable: false),
                        AuthorId = c.String(maxLength: 128),
                        CycleId = c.Int(),
                        CalendarId = c.Int(nullable: false),
                        Validated = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.EFUser", t => t.AuthorId)
                .ForeignKey("dbo.EFCalendar", t => t.CalendarId, cascadeDelete: true)
                .ForeignKey("dbo.EFAppointmentCycle", t => t.CycleId)
                .Index(t => t.CalendarId)
                .Index(t => t.AuthorId)
                .Index(t => t.CycleId);
            
            CreateTable(
                "dbo.EFAppointmentParticipant",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        InviteTime = c.DateTime(nullable: false),
                        AnswerTime = c.DateTime(),
                        AppointmentId = c.Int(nullable: false),
                        Type = c.Int(nullable: false),
                        InvitedUserId = c.String(maxLength: 128),
                        Answer = c.Int(nullable: false),
                        EFAppointmentCycle_Id = c.Int(),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.EFAppointment", t => t.AppointmentId, cascadeDelete: true)
                .ForeignKey("dbo.EFUser", t => t.InvitedUserId)
                .ForeignKey("dbo.EFAppointmentCycle", t => t.EFAppointmentCycle_Id)
                .Index(t => t.InvitedUserId)
                .Index(t => t.AppointmentId)
                .Index(t => t.EFAppointmentCycle_Id);
            
            CreateTable(
                "dbo.EFCalendarPermission",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        CalendarId = c.Int(nullable: false),
                        CreationTime = c.DateTime(nullable: false),
                        UpdateTime = c.DateTime(),
                        UserId = c.String(maxLength: 128),
                        Right = c.Int(nullable: false),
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
                        Name = c.String(),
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
                        Timestamp = c.DateTime(nullable: false),
                        Status = c.Int(nullable: false),
                        IsGroup = c.Boolean(nullable: false),
                        Type = c.Int(nullable: false),
                        LastMessageTime = c.DateTime(),
                    })
                .PrimaryKey(t => t.ConversationId)
                .ForeignKey("dbo.EFUser", t => t.Author_UserId)
                .Index(t => t.Author_UserId);
            
            CreateTable(
                "dbo.EFMessage",
                c => new
                    {
                        MessageId = c.Int(nullable: false, identity: true),
                        Status = c.Int(),
                        PostIdentity = c.String(maxLength: 128),
                        Time = c.DateTime(nullable: false),
                        EFConversation_ConversationId = c.Int(nullable: false),
                        Body = c.String(),
                        Author_UserId = c.String(nullable: false, maxLength: 128),
                    })
                .PrimaryKey(t => t.MessageId)
                .ForeignKey("dbo.EFUser", t => t.Author_UserId)
                .ForeignKey("dbo.EFConversation", t => t.EFConversation_ConversationId)
                .Index(t => t.EFConversation_ConversationId)
                .Index(t => t.Author_UserId);
            
            CreateTable(
                "dbo.EFUserConversation",
                c => new
                    {
                        ConversationRefId = c.Int(nullable: false),
                        UserRefId = c.String(nullable: false, maxLength: 128),
                        IsDisplayed = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => new { t.ConversationRefId, t.UserRefId })
                .ForeignKey("dbo.EFUser", t => t.UserRefId, cascadeDelete: true)
                .ForeignKey("dbo.EFConversation", t => t.ConversationRefId, cascadeDelete: true)
                .Index(t => t.ConversationRefId)
                .Index(t => t.UserRefId);
            
            CreateTable(
                "dbo.EFReceiving",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Status = c.Int(),
                        Reader_UserId = c.String(nullable: false, maxLength: 128),
                        ConversationId = c.Int(nullable: false),
                        EFConversation_ConversationId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.EFUser", t => t.Reader_UserId, cascadeDelete: true)
                .ForeignKey("dbo.EFConversation", t => t.EFConversation_ConversationId)
                .Index(t => t.EFConversation_ConversationId)
                .Index(t => t.Reader_UserId);
            
            CreateTable(
                "dbo.EFStatement",
                c => new
                    {
                        StatementId = c.Int(nullable: false, identity: true),
                        Body = c.String(nullable: false),
                        Title = c.String(),
                        IsEncrypted = c.Boolean(nullable: false),
                        CreationTime = c.DateTime(nullable: false),
                        UpdateTime = c.DateTime(),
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
                        Rank = c.Int(nullable: false),
                        Time = c.DateTime(),
                        Signer_UserId = c.String(nullable: false, maxLength: 128),
                        StatementId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.StatementSignatureId)
                .ForeignKey("dbo.EFUser", t => t.Signer_UserId, cascadeDelete: true)
                .ForeignKey("dbo.EFStatement", t => t.StatementId, cascadeDelete: true)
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
                        Recived = c.Boolean(nullable: false),
                        Time = c.DateTime(nullable: false),
                        Title = c.String(),
                        Body = c.String(),
                        Author_UserId = c.String(maxLength: 128),
                        PostIdentity = c.String(),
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
