/*
 * Creates the schema for organizational units, user groups and group membership, and gives each
 * EFUser an optional link to one unit. Up builds the three tables first and then alters EFUser,
 * because the new foreign key needs EFOrganizationalUnit to exist. Down undoes the same steps in
 * reverse order.
 */
namespace Bravinex.Communicator.DAL.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AddOrganizationalUnitTables : DbMigration
    {
        public override void Up()
        {
            // Units form a tree through the self-referencing ParentId. It is nullable, so root
            // units have no parent. No cascade delete is set, so the database refuses to delete a
            // unit that still has child units.
            CreateTable(
                "dbo.EFOrganizationalUnit",
                c => new
                    {
                        Id = c.Guid(nullable: false),
                        Name = c.String(nullable: false, maxLength: 4000),
                        ParentId = c.Guid(),
                        Source = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.EFOrganizationalUnit", t => t.ParentId)
                .Index(t => t.ParentId);
            
            CreateTable(
                "dbo.EFUserGroup",
                c => new
                    {
                        Id = c.Guid(nullable: false),
                        Name = c.String(nullable: false, maxLength: 4000),
                        Source = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
            // This join table links users and groups many-to-many. The composite key allows each
            // user and group pair only once, and cascade delete removes memberships when either
            // the user or the group is deleted.
            CreateTable(
                "dbo.EFUserGroupUser",
                c => new
                    {
                        UserId = c.String(nullable: false, maxLength: 4000),
                        UserGroupId = c.Guid(nullable: false),
                    })
                .PrimaryKey(t => new { t.UserId, t.UserGroupId })
                .ForeignKey("dbo.EFUser", t => t.UserId, cascadeDelete: true)
                .ForeignKey("dbo.EFUserGroup", t => t.UserGroupId, cascadeDelete: true)
                .Index(t => t.UserId)
                .Index(t => t.UserGroupId);
            
            // The column is nullable, so existing user rows get null and need no unit. Its index
            // is created before the foreign key is added.
            AddColumn("dbo.EFUser", "OrganizationalUnitId", c => c.Guid());
            CreateIndex("dbo.EFUser", "OrganizationalUnitId");
            AddForeignKey("dbo.EFUser", "OrganizationalUnitId", "dbo.EFOrganizationalUnit", "Id");
        }
        
        public override void Down()
        {
            // Foreign keys are dropped before indexes, columns and tables, so no table is dropped
            // while a constraint still refers to it.
            DropForeignKey("dbo.EFUserGroupUser", "UserGroupId", "dbo.EFUserGroup");
            DropForeignKey("dbo.EFUserGroupUser", "UserId", "dbo.EFUser");
            DropForeignKey("dbo.EFUser", "OrganizationalUnitId", "dbo.EFOrganizationalUnit");
            DropForeignKey("dbo.EFOrganizationalUnit", "ParentId", "dbo.EFOrganizationalUnit");
            DropIndex("dbo.EFUserGroupUser", new[] { "UserGroupId" });
            DropIndex("dbo.EFUserGroupUser", new[] { "UserId" });
            DropIndex("dbo.EFOrganizationalUnit", new[] { "ParentId" });
            DropIndex("dbo.EFUser", new[] { "OrganizationalUnitId" });
            DropColumn("dbo.EFUser", "OrganizationalUnitId");
            // The join table is dropped before EFUserGroup, its principal table.
            DropTable("dbo.EFUserGroupUser");
            DropTable("dbo.EFUserGroup");
            DropTable("dbo.EFOrganizationalUnit");
        }
    }
}
