/*
 * Creates dbo.EFConfig, a key/value table with an identity primary key, and Down drops the table
 * with all of its rows.
 */
namespace Bravinex.Communicator.DAL.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class ConfigTableMigration : DbMigration
    {
        public override void Up()
        {
            CreateTable(
                "dbo.EFConfig",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Key = c.String(nullable: false, maxLength: 4000),
                        Value = c.String(maxLength: 4000),
                    })
                .PrimaryKey(t => t.Id);
            
        }
        
        public override void Down()
        {
            DropTable("dbo.EFConfig");
        }
    }
}
