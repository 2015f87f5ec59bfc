/*
 * Adds a nullable CurrentClientVersion text column of up to 4000 characters to EFUser, and Down
 * drops it again.
 */
namespace Bravinex.Communicator.DAL.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AddEFUserCurrentClientVersion : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.EFUser", "CurrentClientVersion", c => c.String(maxLength: 4000));
        }
        
        public override void Down()
        {
            DropColumn("dbo.EFUser", "CurrentClientVersion");
        }
    }
}
