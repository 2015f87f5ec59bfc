/*
 * Adds an optional ManagerId string to EFUser, and Down drops it.
 */
namespace Bravinex.Communicator.DAL.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AddUserManagerId : DbMigration
    {
        public override void Up()
        {
            // There is no foreign key or index, so the value is not checked against existing
            // users.
            AddColumn("dbo.EFUser", "ManagerId", c => c.String(maxLength: 4000));
        }
        
        public override void Down()
        {
            DropColumn("dbo.EFUser", "ManagerId");
        }
    }
}
