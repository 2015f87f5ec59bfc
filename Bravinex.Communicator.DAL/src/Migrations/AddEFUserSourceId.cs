/*
 * Adds a nullable SourceId text column of at most 4000 characters to EFUser, and Down drops that
 * same column.
 */
namespace Bravinex.Communicator.DAL.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AddEFUserSourceId : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.EFUser", "SourceId", c => c.String(maxLength: 4000));
        }
        
        public override void Down()
        {
            DropColumn("dbo.EFUser", "SourceId");
        }
    }
}
