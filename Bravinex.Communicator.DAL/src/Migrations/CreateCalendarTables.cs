namespace Bravinex.Communicator.DAL.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class CreateCalendarTables : DbMigration
    {
        public override void Up()
        {
            // The calendars, their permissions, appointments and invitations. Deleting a calendar
            // cascades to its appointments and permissions, and deleting an appointment to its
            // invitations; the cycle columns come with the cycle table later.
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
                        AuthorId = c.String(maxLength: 128),
                        CalendarId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.EFUser", t => t.AuthorId)
                .ForeignKey("dbo.EFCalendar", t => t.CalendarId, cascadeDelete: true)
                .Index(t => t.AuthorId)
                .Index(t => t.CalendarId);
            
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
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.EFAppointment", t => t.AppointmentId, cascadeDelete: true)
                .ForeignKey("dbo.EFUser", t => t.InvitedUserId)
                .Index(t => t.AppointmentId)
                .Index(t => t.InvitedUserId);
            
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
        }
        
        public override void Down()
        {
            DropForeignKey("dbo.EFCalendarPermission", "UserId", "dbo.EFUser");
            DropForeignKey("dbo.EFCalendarPermission", "CalendarId", "dbo.EFCalendar");
            DropForeignKey("dbo.EFAppointmentParticipant", "InvitedUserId", "dbo.EFUser");
            DropForeignKey("dbo.EFAppointmentParticipant", "AppointmentId", "dbo.EFAppointment");
            DropForeignKey("dbo.EFAppointment", "CalendarId", "dbo.EFCalendar");
            DropForeignKey("dbo.EFAppointment", "AuthorId", "dbo.EFUser");
            DropForeignKey("dbo.EFCalendar", "OwnerId", "dbo.EFUser");
            DropIndex("dbo.EFCalendarPermission", new[] { "UserId" });
            DropIndex("dbo.EFCalendarPermission", new[] { "CalendarId" });
            DropIndex("dbo.EFAppointmentParticipant", new[] { "InvitedUserId" });
            DropIndex("dbo.EFAppointmentParticipant", new[] { "AppointmentId" });
            DropIndex("dbo.EFAppointment", new[] { "CalendarId" });
            DropIndex("dbo.EFAppointment", new[] { "AuthorId" });
            DropIndex("dbo.EFCalendar", new[] { "OwnerId" });
            DropTable("dbo.EFCalendarPermission");
            DropTable("dbo.EFAppointmentParticipant");
            DropTable("dbo.EFAppointment");
            DropTable("dbo.EFCalendar");
        }
    }
}
