using System.CodeDom.Compiler;
using System.Data.Entity.Infrastructure.Annotations;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Builders;
using System.Data.Entity.Migrations.Infrastructure;
using System.Data.Entity.Migrations.Model;
using System.Resources;

namespace Bravinex.Communicator.DAL.PostgreMigrations {

    [GeneratedCode("EntityFramework.Migrations", "6.4.0")]
    public sealed partial class Initial : DbMigration, IMigrationMetadata {

        public override void Down() {
            DropForeignKey("dbo.EFImage", "EFWelcomeMessage_MessageId", "dbo.EFWelcomeMessage");
            DropForeignKey("dbo.EFWelcomeMessage", "Author_UserId", "dbo.EFUser");
            DropForeignKey("dbo.EFFavoriteContacts", "Owner_UserId", "dbo.EFUser");
            DropForeignKey("dbo.EFContact", "EFFavoriteContacts_FavoriteContactsId", "dbo.EFFavoriteContacts");
            DropForeignKey("dbo.EFStatementSignature", "StatementId", "dbo.EFStatement");
            DropForeignKey("dbo.EFStatementSignature", "Signer_UserId", "dbo.EFUser");
            DropForeignKey("dbo.EFImage", "EFStatement_StatementId", "dbo.EFStatement");
            DropForeignKey("dbo.EFStatement", "Author_UserId", "dbo.EFUser");
            DropForeignKey("dbo.EFReceiving", "EFConversation_ConversationId", "dbo.EFConversation");
            DropForeignKey("dbo.EFReceiving", "Reader_UserId", "dbo.EFUser");
            DropForeignKey("dbo.EFUserConversation", "ConversationRefId", "dbo.EFConversation");
            DropForeignKey("dbo.EFUserConversation", "UserRefId", "dbo.EFUser");
            DropForeignKey("dbo.EFMessage", "EFConversation_ConversationId", "dbo.EFConversation");
            DropForeignKey("dbo.EFMessage", "Author_UserId", "dbo.EFUser");
            DropForeignKey("dbo.EFConversation", "Author_UserId", "dbo.EFUser");
            DropForeignKey("dbo.EFContact", "MyContact_UserId", "dbo.EFUser");
            DropForeignKey("dbo.EFAppointmentParticipant", "EFAppointmentCycle_Id", "dbo.EFAppointmentCycle");
            DropForeignKey("dbo.EFAppointmentCycle", "CalendarId", "dbo.EFCalendar");
            DropForeignKey("dbo.EFCalendarPermission", "UserId", "dbo.EFUser");
            DropForeignKey("dbo.EFCalendarPermission", "CalendarId", "dbo.EFCalendar");
            DropForeignKey("dbo.EFCalendar", "OwnerId", "dbo.EFUser");
            DropForeignKey("dbo.EFAppointmentParticipant", "InvitedUserId", "dbo.EFUser");
            DropForeignKey("dbo.EFAppointmentParticipant", "AppointmentId", "dbo.EFAppointment");
            DropForeignKey("dbo.EFAppointment", "CycleId", "dbo.EFAppointmentCycle");
            DropForeignKey("dbo.EFAppointment", "CalendarId", "dbo.EFCalendar");
            DropForeignKey("dbo.EFAppointment", "AuthorId", "dbo.EFUser");
            DropForeignKey("dbo.EFAppointmentCycle", "AuthorId", "dbo.EFUser");
            DropForeignKey("dbo.EFUserGroupUser", "UserGroupId", "dbo.EFUserGroup");
            DropForeignKey("dbo.EFUserGroupUser", "UserId", "dbo.EFUser");
            DropForeignKey("dbo.EFUser", "OrganizationalUnitId", "dbo.EFOrganizationalUnit");
            DropForeignKey("dbo.EFOrganizationalUnit", "ParentId", "dbo.EFOrganizationalUnit");
            DropForeignKey("dbo.EFUser", "AccountImage_ImageId", "dbo.EFImage");
            DropIndex("dbo.EFUserGroupUser", new[] { "UserGroupId" });
            DropIndex("dbo.EFUserGroupUser", new[] { "UserId" });
            DropIndex("dbo.EFWelcomeMessage", new[] { "Author_UserId" });
            DropIndex("dbo.EFFavoriteContacts", new[] { "Owner_UserId" });
            DropIndex("dbo.EFStatementSignature", new[] { "StatementId" });
            DropIndex("dbo.EFStatementSignature", new[] { "Signer_UserId" });
            DropIndex("dbo.EFStatement", new[] { "Author_UserId" });
            DropIndex("dbo.EFReceiving", new[] { "Reader_UserId" });
            DropIndex("dbo.EFReceiving", new[] { "EFConversation_ConversationId" });
            DropIndex("dbo.EFUserConversation", new[] { "UserRefId" });
            DropIndex("dbo.EFUserConversation", new[] { "ConversationRefId" });
            DropIndex("dbo.EFMessage", new[] { "Author_UserId" });
            DropIndex("dbo.EFMessage", new[] { "EFConversation_ConversationId" });
            DropIndex("dbo.EFConversation", new[] { "Author_UserId" });
            DropIndex("dbo.EFContact", new[] { "EFFavoriteContacts_FavoriteContactsId" });
            DropIndex("dbo.EFContact", new[] { "MyContact_UserId" });
            DropIndex("dbo.EFCalendarPermission", new[] { "UserId" });
            DropIndex("dbo.EFCalendarPermission", new[] { "CalendarId" });
            DropIndex("dbo.EFAppointmentParticipant", new[] { "EFAppointmentCycle_Id" });
            DropIndex("dbo.EFAppointmentParticipant", new[] { "AppointmentId" });
            DropIndex("dbo.EFAppointmentParticipant", new[] { "InvitedUserId" });
            DropIndex("dbo.EFAppointment", new[] { "CycleId" });
            DropIndex("dbo.EFAppointment", new[] { "AuthorId" });
            DropIndex("dbo.EFAppointment", new[] { "CalendarId" });
            DropIndex("dbo.EFCalendar", new[] { "OwnerId" });
            DropIndex("dbo.EFOrganizationalUnit", new[] { "ParentId" });
            DropIndex("dbo.EFImage", new[] { "EFWelcomeMessage_MessageId" });
            DropIndex("dbo.EFImage", new[] { "EFStatement_StatementId" });
            DropIndex("dbo.EFUser", new[] { "AccountImage_ImageId" });
            DropIndex("dbo.EFUser", new[] { "OrganizationalUnitId" });
            DropIndex("dbo.EFAppointmentCycle", new[] { "AuthorId" });
            DropIndex("dbo.EFAppointmentCycle", new[] { "CalendarId" });
            DropTable("dbo.EFUserGroupUser");
            DropTable("dbo.EFWelcomeMessage");
            DropTable("dbo.EFFavoriteContacts");
            DropTable("dbo.EFStatementSignature");
            DropTable("dbo.EFStatement");
            DropTable("dbo.EFReceiving");
            DropTable("dbo.EFUserConversation");
            DropTable("dbo.EFMessage");
            DropTable("dbo.EFConversation");
            DropTable("dbo.EFContact");
            DropTable("dbo.EFConfig");
            DropTable("dbo.EFCalendarPermission");
            DropTable("dbo.EFAppointmentParticipant");
            DropTable("dbo.EFAppointment");
            DropTable("dbo.EFCalendar");
            DropTable("dbo.EFUserGroup");
            DropTable("dbo.EFOrganizationalUnit");
            DropTable("dbo.EFImage");
            DropTable("dbo.EFUser");
            DropTable("dbo.EFAppointmentCycle");
        }

        string IMigrationMetadata.Id {
            get { return "201912200952590_Initial"; }
        }

        string IMigrationMetadata.Source {
            get { return null; }
        }
        string IMigrationMetadata.Target {
            get { return Resources.GetString("Target"); }
        }

        readonly ResourceManager Resources = new ResourceManager(typeof(Initial));

    }

}
