/*
 * Renames dbo.EFReading to dbo.EFReceiving and adds a required integer column to it.
 */
namespace Bravinex.Communicator.DAL.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class ReadingRenameMigration : DbMigration
    {
        public override void Up()
        {
            RenameTable("dbo.EFReading", "EFReceiving");
            AddColumn("dbo.EFReceiving", "ReceivedMessages", c => c.Int(nullable: false));
        }
        
        public override void Down()
        {
            // The column is dropped before the rename back, because it is addressed by the new
            // table name.
            DropColumn("dbo.EFReceiving", "ReceivedMessages");
            RenameTable("dbo.EFReceiving", "EFReading");
        }
    }
}
