/*
 * Adds an optional Title string to EFUser, and Down removes it again.
 */
namespace Bravinex.Communicator.DAL.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AddUserTitle : DbMigration
    {
        public override void Up()
        {
            // Nullable with a 4000-character limit, so existing rows get null.
            AddColumn("dbo.EFUser", "Title", c => c.String(maxLength: 4000));
        }
        
        public override void Down()
        {
            DropColumn("dbo.EFUser", "Title");
        }
    }
}
