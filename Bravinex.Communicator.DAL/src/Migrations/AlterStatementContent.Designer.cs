namespace Bravinex.Communicator.DAL.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.4.0")]
    public sealed partial class AlterStatementContent : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(AlterStatementContent));
        
        string IMigrationMetadata.Id
        {
            get { return "202302081058089_26"; }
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
