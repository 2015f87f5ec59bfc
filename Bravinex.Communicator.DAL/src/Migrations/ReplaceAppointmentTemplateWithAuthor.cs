/*
 * Replaces the appointment cycle's integer link to an appointment template with a string AuthorId
 * referencing users, and links participants to cycles through a new nullable column. No data is
 * copied, so existing cycles have a null author after Up. Down re-creates AppointmentTemplateId
 * but does not recover the earlier template links.
 */
namespace Bravinex.Communicator.DAL.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class ReplaceAppointmentTemplateWithAuthor : DbMigration
    {
        public override void Up()
        {
            // The foreign key and index on AppointmentTemplateId are removed first because the
            // column cannot be dropped while they still reference it.
            DropForeignKey("dbo.EFAppointmentCycle", "AppointmentTemplateId", "dbo.EFAppointment");
            DropIndex("dbo.EFAppointmentCycle", new[] { "AppointmentTemplateId" });
            AddColumn("dbo.EFAppointmentCycle", "AuthorId", c => c.String(maxLength: 4000));
            // Nullable, so participants of appointments outside a cycle have none.
            AddColumn("dbo.EFAppointmentParticipant", "EFAppointmentCycle_Id", c => c.Int());
            CreateIndex("dbo.EFAppointmentCycle", "AuthorId");
            CreateIndex("dbo.EFAppointmentParticipant", "EFAppointmentCycle_Id");
            AddForeignKey("dbo.EFAppointmentCycle", "AuthorId", "dbo.EFUser", "UserId");
            AddForeignKey("dbo.EFAppointmentParticipant", "EFAppointmentCycle_Id", "dbo.EFAppointmentCycle", "Id");
            DropColumn("dbo.EFAppointmentCycle", "AppointmentTemplateId");
        }
        
        public override void Down()
        {
            // The column is re-added as non-nullable, and its old index and foreign key are
            // restored last. The new foreign keys are dropped before their indexes and columns.
            AddColumn("dbo.EFAppointmentCycle", "AppointmentTemplateId", c => c.Int(nullable: false));
            DropForeignKey("dbo.EFAppointmentParticipant", "EFAppointmentCycle_Id", "dbo.EFAppointmentCycle");
            DropForeignKey("dbo.EFAppointmentCycle", "AuthorId", "dbo.EFUser");
            DropIndex("dbo.EFAppointmentParticipant", new[] { "EFAppointmentCycle_Id" });
            DropIndex("dbo.EFAppointmentCycle", new[] { "AuthorId" });
            DropColumn("dbo.EFAppointmentParticipant", "EFAppointmentCycle_Id");
            DropColumn("dbo.EFAppointmentCycle", "AuthorId");
            CreateIndex("dbo.EFAppointmentCycle", "AppointmentTemplateId");
            AddForeignKey("dbo.EFAppointmentCycle", "AppointmentTemplateId", "dbo.EFAppointment", "Id");
        }
    }
}
