/*
 * Links each EFImage row to at most one EFStatement. Up adds a nullable column, indexes it and
 * then adds the foreign key, and Down undoes these steps in reverse order.
 */
namespace Bravinex.Communicator.DAL.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class AddEFImageStatementForeignKey : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.EFImage", "EFStatement_StatementId", c => c.Int());
            CreateIndex("dbo.EFImage", "EFStatement_StatementId");
            AddForeignKey("dbo.EFImage", "EFStatement_StatementId", "dbo.EFStatement", "StatementId");
        }
        
        public override void Down()
        {
            // The constraint goes first because the column cannot be dropped while a key still
            // references it.
            DropForeignKey("dbo.EFImage", "EFStatement_StatementId", "dbo.EFStatement");
            DropIndex("dbo.EFImage", new[] { "EFStatement_StatementId" });
            DropColumn("dbo.EFImage", "EFStatement_StatementId");
        }
    }
}
