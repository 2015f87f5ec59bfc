/*
 * Adds EventStartDate and EventEndDate to the appointment cycle table as required date-time
 * columns. Down removes them in reverse order, discarding any values stored in them.
 */
namespace Bravinex.Communicator.DAL.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AddAppointmentCycleEventDates : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.EFAppointmentCycle", "EventStartDate", c => c.DateTime(nullable: false));
            AddColumn("dbo.EFAppointmentCycle", "EventEndDate", c => c.DateTime(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("dbo.EFAppointmentCycle", "EventEndDate");
            DropColumn("dbo.EFAppointmentCycle", "EventStartDate");
        }
    }
}
