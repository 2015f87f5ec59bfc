/*
 * Adds a nullable boolean rights column to EFUser, and Down drops it.
 */
namespace Bravinex.Communicator.DAL.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AddUserHelpdeskRights : DbMigration
    {
        public override void Up()
        {
            // Nullable, so existing users get null rather than false.
            AddColumn("dbo.EFUser", "HasHelpeskRights", c => c.Boolean());
        }
        
        public override void Down()
        {
            DropColumn("dbo.EFUser", "HasHelpeskRights");
        }
    }
}
