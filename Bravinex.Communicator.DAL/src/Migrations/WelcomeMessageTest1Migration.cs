/*
 * Adds an optional text column Test1 of up to 4000 characters to dbo.EFWelcomeMessage, and Down
 * drops it along with any stored values.
 */
namespace Bravinex.Communicator.DAL.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class WelcomeMessageTest1Migration : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.EFWelcomeMessage", "Test1", c => c.String(maxLength: 4000));
        }
        
        public override void Down()
        {
            DropColumn("dbo.EFWelcomeMessage", "Test1");
        }
    }
}
