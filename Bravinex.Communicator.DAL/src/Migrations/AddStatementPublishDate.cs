/*
 * Adds a nullable PublishDate column to EFStatement; Down drops it, discarding any stored dates.
 */
namespace Bravinex.Communicator.DAL.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AddStatementPublishDate : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.EFStatement", "PublishDate", c => c.DateTime());
        }
        
        public override void Down()
        {
            DropColumn("dbo.EFStatement", "PublishDate");
        }
    }
}
