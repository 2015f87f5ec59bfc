/*
 * Empty in both directions: applying or reverting it changes no schema and only updates the
 * migration history.
 */
namespace Bravinex.Communicator.DAL.PostgreMigrations
{
    using System.Data.Entity.Migrations;
    
    public partial class NoOpMigration : DbMigration
    {
        public override void Up()
        {
        }
        
        public override void Down()
        {
        }
    }
}
