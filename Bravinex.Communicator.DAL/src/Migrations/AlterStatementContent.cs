/*
 * Removes the 4000-character limit on EFStatement.Content while keeping it non-null; Down restores
 * that limit, which longer stored content may not fit.
 */
namespace Bravinex.Communicator.DAL.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AlterStatementContent : DbMigration
    {
        public override void Up()
        {
            AlterColumn("dbo.EFStatement", "Content", c => c.String(nullable: false));
        }
        
        public override void Down()
        {
            AlterColumn("dbo.EFStatement", "Content", c => c.String(nullable: false, maxLength: 4000));
        }
    }
}
