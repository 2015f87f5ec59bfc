/*
 * Introduces recurring appointment cycles. Up creates EFAppointmentCycle, linked to a calendar and
 * to a template appointment, then gives each EFAppointment an optional cycle reference, a position
 * and a removal flag. Down drops the foreign keys, then the indexes, then the columns, then the
 * table.
 */
namespace Bravinex.Communicator.DAL.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class CreateEFAppointmentCycle : DbMigration
    {
        public override void Up()
        {
            // Deleting a calendar cascades to its cycles. The template key has no cascade, so an
            // appointment still used as a cycle's template cannot be deleted.
            CreateTable(
                "dbo.EFAppointmentCycle",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        AppointmentTemplateId = c.Int(nullable: false),
						CalendarId = c.Int(nullable: false),
                        Description = c.String(maxLength: 4000),
						FirstAppointmentDate = c.DateTime(nullable: false),
						LastAppointmentDate = c.DateTime(nullable: false),
						CreatedDate = c.DateTime(nullable: false),
						ModifiedDate = c.DateTime(),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.EFAppointment", t => t.AppointmentTemplateId)
				.ForeignKey("dbo.EFCalendar", t => t.CalendarId, cascadeDelete: true)
                .Index(t => t.AppointmentTemplateId)
				.Index(t => t.CalendarId);
            
			// The appointment-to-cycle key is added only after the cycle table exists. CycleId is
			// nullable so that appointments outside any cycle stay valid.
			AddColumn("dbo.EFAppointment", "CycleId", c => c.Int());
			AddColumn("dbo.EFAppointment", "IndexInCycle", c => c.Int(nullable: false));
			AddColumn("dbo.EFAppointment", "IsRemovedFromCycle", c => c.Boolean(nullable: false));
			CreateIndex("dbo.EFAppointment", "CycleId");
            AddForeignKey("dbo.EFAppointment", "CycleId", "dbo.EFAppointmentCycle", "Id");
        }
        
        public override void Down()
        {            
			// Foreign keys are dropped first, because the columns and the table they reference
			// cannot be dropped while the keys remain.
			DropForeignKey("dbo.EFAppointmentCycle", "CalendarId", "dbo.EFCalendar");
			DropForeignKey("dbo.EFAppointmentCycle", "AppointmentTemplateId", "dbo.EFAppointment");
			DropForeignKey("dbo.EFAppointment", "CycleId", "dbo.EFAppointmentCycle");

			DropIndex("dbo.EFAppointment", new[] { "CycleId" });
			DropIndex("dbo.EFAppointmentCycle", new[] { "CalendarId" });
			DropIndex("dbo.EFAppointmentCycle", new[] { "AppointmentTemplateId" });

			DropColumn("dbo.EFAppointment", "IsRemovedFromCycle");
			DropColumn("dbo.EFAppointment", "IndexInCycle");
			DropColumn("dbo.EFAppointment", "CycleId");

			DropTable("dbo.EFAppointmentCycle");			
        }
    }
}
