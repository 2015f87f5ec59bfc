/*
 * Changes no schema in either direction, so applying it only records an entry in the migration
 * history.
 */
namespace Bravinex.Communicator.DAL.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class EmptySchemaMigration : DbMigration
    {
        public override void Up()
        {
        }
        
        public override void Down()
        {
        }
    }
}
