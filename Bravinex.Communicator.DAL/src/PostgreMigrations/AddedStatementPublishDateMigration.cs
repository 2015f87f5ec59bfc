/*
 * Adds a PublishDate date-time column to statements; Down drops it again, discarding any dates
 * stored there.
 */
namespace Bravinex.Communicator.DAL.PostgreMigrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AddedStatementPublishDateMigration : DbMigration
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
