namespace Bravinex.Communicator.DAL.PostgreMigrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.4.0")]
    public sealed partial class Initial : DbMigration, System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata
    {
        public override void Up()
        {
            CreateTable(
                "public.AttachmentConfiguration",
                c => new
                    {
                        AttachmentConfigurationId = c.Int(nullable: false, identity: true),
                        MaxVoiceMail = c.Int(nullable: false),
                        MaxImage = c.Int(nullable: false),
                        MaxFile = c.Int(nullable: false),
                        Timestamp = c.DateTime(nullable: false),
                        Enabled = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => t.AttachmentConfigurationId);
            
            CreateTable(
                "public.AttributeMappingDefinition",
                c => new
                    {
                        AttributeMappingDefinitionId = c.Int(nullable: false, identity: true),
                        DirectoryServerConnectionId = c.Int(nullable: false),
                        SourceAttribute = c.String(nullable: false, maxLength: 128),
                        DestinationAttribute = c.String(nullable: false, maxLength: 128),
                    })
                .PrimaryKey(t => t.AttributeMappingDefinitionId)
                .ForeignKey("public.DirectoryServerConnection", t => t.DirectoryServerConnectionId)
                .Index(t => t.DirectoryServerConnectionId);
            
            CreateTable(
                "public.DirectoryServerConnection",
                c => new
                    {
                        DirectoryServerConnectionId = c.Int(nullable: false, identity: true),
                        Name = c.String(nullable: false, maxLength: 128),
                        ServerAddress = c.String(nullable: false, maxLength: 128),
                        Port = c.Int(nullable: false),
                        BaseDirectoryPath = c.String(nullable: false, maxLength: 128),
                        Username = c.String(nullable: false, maxLength: 128),
                        Password = c.String(nullable: false, maxLength: 128),
                        RequiresSercureConnection = c.Boolean(nullable: false),
                        UserObjectClass = c.String(nullable: false, maxLength: 128),
                        UserMappingIdentifierAttribute = c.String(nullable: false, maxLength: 128),
                        GroupObjectClass = c.String(maxLength: 128),
                        MemberOfGroupMappingAttribute = c.String(maxLength: 128),
                        GroupIdentifierAttribute = c.String(maxLength: 128),
                        GroupMappingIdentifierAttribute = c.String(maxLength: 128),
                        LastRefreshed = c.DateTime(),
                    })
                .PrimaryKey(t => t.DirectoryServerConnectionId);
            
            CreateTable(
                "public.GroupConfiguration",
                c => new
                    {
                        GroupConfigurationId = c.Int(nullable: false, identity: true),
                        MaxGroupSize = c.Int(nullable: false),
                        MaxOwnedGroups = c.Int(nullable: false),
                        MaxMemberOf = c.Int(nullable: false),
                        Timestamp = c.DateTime(nullable: false),
                        Enabled = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => t.GroupConfigurationId);
            
            CreateTable(
                "public.TextConfiguration",
                c => new
                    {
                        TextConfigurationId = c.Int(nullable: false, identity: true),
                        MaxMessageSize = c.Int(nullable: false),
                        MaxReceiptsPerToForNonSubscribers = c.Int(nullable: false),
                        Timestamp = c.DateTime(nullable: false),
                        Enabled = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => t.TextConfigurationId);
            
            CreateTable(
                "public.User",
                c => new
                    {
                        UserId = c.Int(nullable: false, identity: true),
                        UserGuid = c.String(nullable: false, maxLength: 128),
                        MappingIdentifier = c.String(nullable: false, maxLength: 128),
                        CreatedBy = c.String(),
                        CreatedDate = c.DateTime(),
                        LastUpdatedBy = c.String(),
                        LastUpdatedDate = c.DateTime(),
                        LastLogin = c.DateTime(),
                        IsActive = c.Boolean(nullable: false),
                        EncryptedFlag = c.Boolean(),
                    })
                .PrimaryKey(t => t.UserId);
            
            CreateTable(
                "public.UserClient",
                c => new
                    {
                        UserClientId = c.Int(nullable: false, identity: true),
                        ClientId = c.Int(nullable: false),
                        UserId = c.Int(nullable: false),
                        CreatedBy = c.String(),
                        CreatedDate = c.DateTime(),
                        LastUpdatedBy = c.String(),
                        LastUpdatedDate = c.DateTime(),
                        LastLogin = c.DateTime(),
                    })
                .PrimaryKey(t => t.UserClientId)
                .ForeignKey("public.Client", t => t.ClientId)
                .ForeignKey("public.User", t => t.UserId)
                .Index(t => t.ClientId)
                .Index(t => t.UserId);
            
            CreateTable(
                "public.ConfigurationValues",
                c => new
                    {
                        ConfigurationValueId = c.Int(nullable: false, identity: true),
                        ConfigurationTypeId = c.Int(nullable: false),
                        DisplayName = c.String(nullable: false, maxLength: 128),
                        DataType = c.String(nullable: false, maxLength: 128),
                        Value = c.String(nullable: false, maxLength: 128),
                        ProtectedSetting = c.Boolean(nullable: false),
                        SortingOrder = c.Int(nullable: false),
                        Description = c.String(nullable: false, maxLength: 128),
                    })
                .PrimaryKey(t => t.ConfigurationValueId)
                .ForeignKey("public.ConfigurationType", t => t.ConfigurationTypeId)
                .Index(t => t.ConfigurationTypeId);
            
            CreateTable(
                "public.ConfigurationType",
                c => new
                    {
                        ConfigurationTypeId = c.Int(nullable: false, identity: true),
                        Name = c.String(nullable: false, maxLength: 128),
                        SortingOrder = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.ConfigurationTypeId);
            
            CreateTable(
                "public.EnterpriseServer",
                c => new
                    {
                        EnterpriseServerId = c.Int(nullable: false, identity: true),
                        EnterpriseServerGuid = c.String(nullable: false, maxLength: 128),
                        EnterpriseServerHostname = c.String(nullable: false, maxLength: 128),
                        FriendlyName = c.String(nullable: false, maxLength: 128),
                        LastLoginIP = c.String(nullable: false, maxLength: 128),
                        LastCheckIn = c.DateTime(),
                        LastLogin = c.DateTime(),
                        Disabled = c.Boolean(nullable: false),
                        PlatformVersion = c.String(nullable: false, maxLength: 128),
                        LastMessageLogTime = c.DateTime(),
                        OrganizationId = c.Int(nullable: false),
                        OldestSyncableClient = c.DateTime(),
                    })
                .PrimaryKey(t => t.EnterpriseServerId)
                .ForeignKey("public.Organization", t => t.OrganizationId)
                .Index(t => t.OrganizationId);
            
            CreateTable(
                "public.EnterpriseServerAssociationRequest",
                c => new
                    {
                        EnterpriseServerAssociationRequestId = c.Int(nullable: false, identity: true),
                        OrganizationId = c.Int(nullable: false),
                        EnterpriseServerId = c.Int(nullable: false),
                        ReasonText = c.String(nullable: false),
                        RequestApproved = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => t.EnterpriseServerAssociationRequestId)
                .ForeignKey("public.EnterpriseServer", t => t.EnterpriseServerId)
                .ForeignKey("public.Organization", t => t.OrganizationId)
                .Index(t => t.OrganizationId)
                .Index(t => t.EnterpriseServerId);
            
            CreateTable(
                "public.AssociationStatus",
                c => new
                    {
                        AssociationStatusId = c.Int(nullable: false, identity: true),
                        EnterpriseServerAssociationRequestId = c.Int(nullable: false),
                        AssociationStatusCode = c.Int(nullable: false),
                        UserGuid = c.String(nullable: false, maxLength: 128),
                        UserName = c.String(nullable: false, maxLength: 128),
                        Reason = c.String(nullable: false),
                        Timestamp = c.DateTime(nullable: false),
                    })
                .PrimaryKey(t => t.AssociationStatusId)
                .ForeignKey("public.EnterpriseServerAssociationRequest", t => t.EnterpriseServerAssociationRequestId)
                .Index(t => t.EnterpriseServerAssociationRequestId);
            
            CreateTable(
                "public.Organization",
                c => new
                    {
                        OrganizationId = c.Int(nullable: false, identity: true),
                        OrganizationGuid = c.String(nullable: false, maxLength: 128),
                        MessageAddress = c.String(nullable: false, maxLength: 128),
                        Name = c.String(nullable: false, maxLength: 128),
                        Description = c.String(nullable: false, maxLength: 128),
                        Address1 = c.String(nullable: false, maxLength: 128),
                        Address2 = c.String(nullable: false, maxLength: 128),
                        City = c.String(nullable: false, maxLength: 128),
                        Subdivision = c.String(nullable: false, maxLength: 128),
                        Country = c.String(nullable: false, maxLength: 128),
                        PostalCode = c.String(nullable: false, maxLength: 128),
                        CreatedBy = c.String(),
                        CreatedDate = c.DateTime(),
                        LastUpdatedBy = c.String(),
                        LastUpdatedDate = c.DateTime(),
                    })
                .PrimaryKey(t => t.OrganizationId);
            
            CreateTable(
                "public.Client",
                c => new
                    {
                        ClientId = c.Int(nullable: false, identity: true),
                        ClientGuid = c.String(nullable: false, maxLength: 128),
                        DisplayName = c.String(nullable: false, maxLength: 128),
                        PhoneNumber = c.String(nullable: false, maxLength: 128),
                        EmailAddress = c.String(nullable: false, maxLength: 128),
                        SipUri = c.String(nullable: false, maxLength: 128),
                        LastIpAddress = c.String(nullable: false, maxLength: 128),
                        LastMacAddress = c.String(nullable: false, maxLength: 128),
                        LastVersion = c.String(nullable: false, maxLength: 128),
                        LastDeviceType = c.String(nullable: false, maxLength: 128),
                        LastPingTime = c.DateTime(),
                        LastLogin = c.DateTime(),
                        Timestamp = c.DateTime(nullable: false),
                        OrganizationId = c.Int(nullable: false),
                        EnterpriseServerId = c.Int(nullable: false),
                        FailedLoginAttempts = c.Int(nullable: false),
                        LockedOut = c.Boolean(nullable: false),
                        LastPasswordHash = c.String(),
                    })
                .PrimaryKey(t => t.ClientId)
                .ForeignKey("public.EnterpriseServer", t => t.EnterpriseServerId)
                .ForeignKey("public.Organization", t => t.OrganizationId)
                .Index(t => t.OrganizationId)
                .Index(t => t.EnterpriseServerId);
            
            CreateTable(
                "public.LogLevel",
                c => new
                    {
                        LogLevelId = c.Int(nullable: false, identity: true),
                        LogLevelGuid = c.String(nullable: false, maxLength: 128),
                        Name = c.String(nullable: false, maxLength: 128),
                        Severity = c.Int(nullable: false),
                        LoggingEnabled = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => t.LogLevelId);
            
            CreateTable(
                "public.SystemAlert",
                c => new
                    {
                        SystemAlertId = c.Int(nullable: false, identity: true),
                        SubsystemType = c.String(nullable: false, maxLength: 128),
                        SubsystemSubType = c.String(nullable: false, maxLength: 128),
                        Level = c.String(nullable: false, maxLength: 128),
                        Summary = c.String(nullable: false, maxLength: 128),
                        Message = c.String(nullable: false, maxLength: 128),
                        Timestamp = c.DateTime(nullable: false),
                        SourceLogId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.SystemAlertId);
            
            CreateTable(
                "public.SystemLog",
                c => new
                    {
                        LogId = c.Int(nullable: false, identity: true),
                        EventId = c.Int(nullable: false),
                        EventGuid = c.String(nullable: false, maxLength: 128),
                        OriginatingComponentName = c.String(nullable: false, maxLength: 128),
                        OriginatingUserName = c.String(nullable: false, maxLength: 128),
                        Message = c.String(nullable: false, maxLength: 128),
                        Timestamp = c.DateTime(nullable: false),
                    })
                .PrimaryKey(t => t.LogId);
            
            CreateTable(
                "public.ConversationToClient",
                c => new
                    {
                        ConversationToClientId = c.Int(nullable: false, identity: true),
                        ClientId = c.Int(nullable: false),
                        ConversationId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.ConversationToClientId)
                .ForeignKey("public.Client", t => t.ClientId)
                .ForeignKey("public.ConversationHistory", t => t.ConversationId)
                .Index(t => t.ClientId)
                .Index(t => t.ConversationId);
            
            CreateTable(
                "public.ConversationHistory",
                c => new
                    {
                        ConversationId = c.Int(nullable: false, identity: true),
                        IsGroup = c.Boolean(nullable: false),
                        ConversationGuid = c.String(nullable: false, maxLength: 256),
                        CreatedBy = c.String(nullable: false, maxLength: 256),
                        CreatedDate = c.DateTime(),
                        ConversationParticipants = c.String(nullable: false, maxLength: 256),
                        ConversationTitle = c.String(nullable: false, maxLength: 256),
                        ModifiedBy = c.String(nullable: false, maxLength: 256),
                        ModifiedDate = c.DateTime(),
                        Active = c.Boolean(nullable: false),
                        Muted = c.Boolean(nullable: false),
                        OrganizationId = c.Int(nullable: false),
                        Notes = c.String(nullable: false, maxLength: 256),
                        UnreadItems = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.ConversationId);
            
            CreateTable(
                "public.GroupConversationParticipants",
                c => new
                    {
                        GroupConversationParticipantsId = c.Int(nullable: false, identity: true),
                        GroupConversationId = c.Int(nullable: false),
                        UserGuid = c.String(nullable: false, maxLength: 128),
                        UserDisplayName = c.String(),
                    })
                .PrimaryKey(t => t.GroupConversationParticipantsId);
            
            CreateTable(
                "public.SharedFile",
                c => new
                    {
                        SharedFileId = c.Int(nullable: false, identity: true),
                        SharedFileGuid = c.String(nullable: false, maxLength: 128),
                        FileLocation = c.String(nullable: false, maxLength: 128),
                        FileLength = c.Int(nullable: false),
                        ImageHeight = c.Int(),
                        ImageWidth = c.Int(),
                        OriginalFilename = c.String(nullable: false, maxLength: 256),
                        Type = c.String(nullable: false, maxLength: 128),
                        CreatedDate = c.DateTime(),
                        CreatedBy = c.String(),
                        ModifiedDate = c.DateTime(),
                        ModifiedBy = c.String(),
                        Timestamp = c.DateTime(),
                        EnterpriseServerId = c.Int(),
                        ClientId = c.Int(nullable: false),
                        OrganizationId = c.Int(),
                    })
                .PrimaryKey(t => t.SharedFileId)
                .ForeignKey("public.Client", t => t.ClientId)
                .ForeignKey("public.EnterpriseServer", t => t.EnterpriseServerId)
                .ForeignKey("public.Organization", t => t.OrganizationId)
                .Index(t => t.EnterpriseServerId)
                .Index(t => t.ClientId)
                .Index(t => t.OrganizationId);
            
            CreateTable(
                "public.Invitation",
                c => new
                    {
                        InvitationId = c.Int(nullable: false, identity: true),
                        InvitationGuid = c.String(nullable: false, maxLength: 128),
                        InvitationSubject = c.String(nullable: false, maxLength: 128),
                        OrganizationId = c.Int(nullable: false),
                        Status = c.String(),
                        LastUpdateDate = c.DateTime(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 256),
                        CreatedDate = c.DateTime(),
                        ModifiedBy = c.String(nullable: false, maxLength: 256),
                        ModifiedDate = c.DateTime(),
                        Timestamp = c.DateTime(),
                    })
                .PrimaryKey(t => t.InvitationId)
                .ForeignKey("public.Organization", t => t.OrganizationId)
                .Index(t => t.OrganizationId);
            
            CreateTable(
                "public.InvitationRecipient",
                c => new
                    {
                        InvitationRecipientId = c.Int(nullable: false, identity: true),
                        InvitationGuid = c.String(nullable: false, maxLength: 128),
                        InvitationId = c.Int(nullable: false),
                        PhoneNumber = c.String(nullable: false, maxLength: 128),
                        OrganizationMemberId = c.Int(nullable: false),
                        Status = c.String(),
                        LastUpdateDate = c.DateTime(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 256),
                        CreatedDate = c.DateTime(),
                        ModifiedBy = c.String(nullable: false, maxLength: 256),
                        ModifiedDate = c.DateTime(),
                        Timestamp = c.DateTime(),
                    })
                .PrimaryKey(t => t.InvitationRecipientId)
                .ForeignKey("public.Invitation", t => t.InvitationId)
                .ForeignKey("public.OrganizationMember", t => t.OrganizationMemberId)
                .Index(t => t.InvitationId)
                .Index(t => t.OrganizationMemberId);
            
            CreateTable(
                "public.OrganizationMember",
                c => new
                    {
                        OrganizationMemberId = c.Int(nullable: false, identity: true),
                        OrganizationId = c.Int(nullable: false),
                        ClientId = c.Int(nullable: false),
                        ClientDisplayName = c.String(nullable: false, maxLength: 128),
                        ClientPhoneNumber = c.String(nullable: false, maxLength: 128),
                        IsActive = c.Boolean(nullable: false),
                        IsHidden = c.Boolean(nullable: false),
                        LastMessageDate = c.DateTime(),
                        LastMessageBody = c.String(nullable: false, maxLength: 128),
                        MailboxNumber = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.OrganizationMemberId)
                .ForeignKey("public.Client", t => t.ClientId)
                .ForeignKey("public.Organization", t => t.OrganizationId)
                .Index(t => t.OrganizationId)
                .Index(t => t.ClientId);
            
            CreateTable(
                "public.GroupConversation",
                c => new
                    {
                        GroupConversationId = c.Int(nullable: false, identity: true),
                        GroupConversationGuid = c.String(nullable: false, maxLength: 128),
                        GroupName = c.String(nullable: false, maxLength: 128),
                        OwnerUserGuid = c.String(nullable: false, maxLength: 128),
                        CreatedBy = c.String(),
                        CreatedDate = c.DateTime(),
                        ModifiedBy = c.String(),
                        ModifiedDate = c.DateTime(),
                        Timestamp = c.DateTime(),
                        ClientId = c.Int(nullable: false),
                        OrganizationId = c.Int(nullable: false),
                        GroupSettingBroadcast = c.Boolean(nullable: false),
                        GroupSettingMemberView = c.Boolean(nullable: false),
                        GroupSettingMemberReply = c.Boolean(nullable: false),
                        NumOfUsers = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.GroupConversationId)
                .ForeignKey("public.Client", t => t.ClientId)
                .ForeignKey("public.Organization", t => t.OrganizationId)
                .Index(t => t.ClientId)
                .Index(t => t.OrganizationId);
        }
        
        public override void Down()
        {
            DropForeignKey("public.OrganizationMember", "OrganizationId", "public.Organization");
            DropForeignKey("public.GroupConversation", "OrganizationId", "public.Organization");
            DropForeignKey("public.GroupConversation", "ClientId", "public.Client");
            DropForeignKey("public.InvitationRecipient", "OrganizationMemberId", "public.OrganizationMember");
            DropForeignKey("public.OrganizationMember", "ClientId", "public.Client");
            DropForeignKey("public.InvitationRecipient", "InvitationId", "public.Invitation");
            DropForeignKey("public.Invitation", "OrganizationId", "public.Organization");
            DropForeignKey("public.SharedFile", "OrganizationId", "public.Organization");
            DropForeignKey("public.SharedFile", "EnterpriseServerId", "public.EnterpriseServer");
            DropForeignKey("public.SharedFile", "ClientId", "public.Client");
            DropForeignKey("public.ConversationToClient", "ConversationId", "public.ConversationHistory");
            DropForeignKey("public.ConversationToClient", "ClientId", "public.Client");
            DropForeignKey("public.Client", "OrganizationId", "public.Organization");
            DropForeignKey("public.Client", "EnterpriseServerId", "public.EnterpriseServer");
            DropForeignKey("public.EnterpriseServer", "OrganizationId", "public.Organization");
            DropForeignKey("public.EnterpriseServerAssociationRequest", "OrganizationId", "public.Organization");
            DropForeignKey("public.AssociationStatus", "EnterpriseServerAssociationRequestId", "public.EnterpriseServerAssociationRequest");
            DropForeignKey("public.EnterpriseServerAssociationRequest", "EnterpriseServerId", "public.EnterpriseServer");
            DropForeignKey("public.ConfigurationValues", "ConfigurationTypeId", "public.ConfigurationType");
            DropForeignKey("public.UserClient", "UserId", "public.User");
            DropForeignKey("public.UserClient", "ClientId", "public.Client");
            DropForeignKey("public.AttributeMappingDefinition", "DirectoryServerConnectionId", "public.DirectoryServerConnection");
            DropIndex("public.OrganizationMember", new[] { "ClientId" });
            DropIndex("public.OrganizationMember", new[] { "OrganizationId" });
            DropIndex("public.InvitationRecipient", new[] { "OrganizationMemberId" });
            DropIndex("public.InvitationRecipient", new[] { "InvitationId" });
            DropIndex("public.Invitation", new[] { "OrganizationId" });
            DropIndex("public.SharedFile", new[] { "OrganizationId" });
            DropIndex("public.SharedFile", new[] { "ClientId" });
            DropIndex("public.SharedFile", new[] { "EnterpriseServerId" });
            DropIndex("public.ConversationToClient", new[] { "ConversationId" });
            DropIndex("public.ConversationToClient", new[] { "ClientId" });
            DropIndex("public.Client", new[] { "EnterpriseServerId" });
            DropIndex("public.Client", new[] { "OrganizationId" });
            DropIndex("public.AssociationStatus", new[] { "EnterpriseServerAssociationRequestId" });
            DropIndex("public.EnterpriseServerAssociationRequest", new[] { "EnterpriseServerId" });
            DropIndex("public.EnterpriseServerAssociationRequest", new[] { "OrganizationId" });
            DropIndex("public.EnterpriseServer", new[] { "OrganizationId" });
            DropIndex("public.ConfigurationValues", new[] { "ConfigurationTypeId" });
            DropIndex("public.UserClient", new[] { "UserId" });
            DropIndex("public.UserClient", new[] { "ClientId" });
            DropIndex("public.AttributeMappingDefinition", new[] { "DirectoryServerConnectionId" });
            DropTable("public.GroupConversation");
            DropTable("public.OrganizationMember");
            DropTable("public.InvitationRecipient");
            DropTable("public.Invitation");
            DropTable("public.SharedFile");
            DropTable("public.GroupConversationParticipants");
            DropTable("public.ConversationHistory");
            DropTable("public.ConversationToClient");
            DropTable("public.SystemLog");
            DropTable("public.SystemAlert");
            DropTable("public.LogLevel");
            DropTable("public.Client");
            DropTable("public.Organization");
            DropTable("public.AssociationStatus");
            DropTable("public.EnterpriseServerAssociationRequest");
            DropTable("public.EnterpriseServer");
            DropTable("public.ConfigurationType");
            DropTable("public.ConfigurationValues");
            DropTable("public.UserClient");
            DropTable("public.User");
            DropTable("public.TextConfiguration");
            DropTable("public.GroupConfiguration");
            DropTable("public.DirectoryServerConnection");
            DropTable("public.AttributeMappingDefinition");
            DropTable("public.AttachmentConfiguration");
        }
    }
}
