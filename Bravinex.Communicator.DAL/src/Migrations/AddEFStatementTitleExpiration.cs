/*
 * Adds an optional title of up to 4000 characters and an optional expiration date to EFStatement,
 * and Down drops both columns in the reverse of Up's order.
 */
namespace Bravinex.Communicator.DAL.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AddEFStatementTitleExpiration : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.EFStatement", "Title", c => c.String(maxLength: 4000));
            AddColumn("dbo.EFStatement", "Expiration", c => c.DateTime());
        }
        
        public override void Down()
        {
            DropColumn("dbo.EFStatement", "Expiration");
            DropColumn("dbo.EFStatement", "Title");
        }
    }
}
