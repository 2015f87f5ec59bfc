namespace Bravinex.Communicator.DAL.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class WelcomeMessageTest1Migration : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(WelcomeMessageTest1Migration));
        
        string IMigrationMetadata.Id
        {
            get { return "201603070937557_4"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return Resources.GetString("Source"); }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
    }
}
