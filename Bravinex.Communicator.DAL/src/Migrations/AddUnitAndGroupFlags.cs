/*
 * Adds non-nullable IsEnabled and IsCustom flags to both units and user groups, and Down drops
 * them in reverse order.
 */
namespace Bravinex.Communicator.DAL.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AddUnitAndGroupFlags : DbMigration
    {
        public override void Up()
        {
            // These columns are non-nullable and no default value is passed here, so existing rows
            // get whatever value the migration SQL generator supplies.
            AddColumn("dbo.EFOrganizationalUnit", "IsEnabled", c => c.Boolean(nullable: false));
            AddColumn("dbo.EFOrganizationalUnit", "IsCustom", c => c.Boolean(nullable: false));
            AddColumn("dbo.EFUserGroup", "IsEnabled", c => c.Boolean(nullable: false));
            AddColumn("dbo.EFUserGroup", "IsCustom", c => c.Boolean(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("dbo.EFUserGroup", "IsCustom");
            DropColumn("dbo.EFUserGroup", "IsEnabled");
            DropColumn("dbo.EFOrganizationalUnit", "IsCustom");
            DropColumn("dbo.EFOrganizationalUnit", "IsEnabled");
        }
    }
}
