namespace Bravinex.Communicator.DAL.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class AddEFStatementTitleExpiration : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddEFStatementTitleExpiration));
        
        string IMigrationMetadata.Id
        {
            get { return "201710230809032_14"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
    }
}
