/*
 * Replaces the binary image column on dbo.EFUser with a nullable, indexed foreign key to
 * dbo.EFImage, and Down reverses the change.
 */
namespace Bravinex.Communicator.DAL.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class AccountImageMigration : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.EFUser", "AccountImage_ImageId", c => c.Int());
            CreateIndex("dbo.EFUser", "AccountImage_ImageId");
            AddForeignKey("dbo.EFUser", "AccountImage_ImageId", "dbo.EFImage", "ImageId");
            // No bytes are copied into dbo.EFImage first, so any image data held in this column is
            // dropped here.
            DropColumn("dbo.EFUser", "AccountImage");
        }
        
        public override void Down()
        {
            AddColumn("dbo.EFUser", "AccountImage", c => c.Binary());
            // The constraint and the index go before the column they depend on.
            DropForeignKey("dbo.EFUser", "AccountImage_ImageId", "dbo.EFImage");
            DropIndex("dbo.EFUser", new[] { "AccountImage_ImageId" });
            DropColumn("dbo.EFUser", "AccountImage_ImageId");
        }
    }
}
