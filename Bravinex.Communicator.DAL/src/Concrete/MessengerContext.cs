using System;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.Shared.Abstract;

namespace Bravinex.Communicator.DAL.Concrete
{
    /// <summary>
    /// The messenger's database: every entity set, mapped to the dbo tables the migrations create
    /// (singular table names, the foreign key columns named as the migrations name them). Saving
    /// stamps the creation and modification dates of the entities that keep them.
    /// </summary>
    public class MessengerContext : DbContext
    {
        public MessengerContext(string nameOrConnectionString) : base(nameOrConnectionString)
        {
        }

        public DbSet<EFUser> Users { get; set; }
        public DbSet<EFImage> Images { get; set; }
        public DbSet<EFOrganizationalUnit> OrganizationalUnits { get; set; }
        public DbSet<EFUserGroup> UserGroups { get; set; }
        public DbSet<EFConversation> Conversations { get; set; }
        public DbSet<EFMessage> Messages { get; set; }
        public DbSet<EFReceiving> Receivings { get; set; }
        public DbSet<EFUserConversation> EFUserConversation { get; set; }
        public DbSet<EFCalendar> Calendars { get; set; }
        public DbSet<EFCalendarPermission> CalendarsPermissions { get; set; }
        public DbSet<EFAppointment> Appointments { get; set; }
        public DbSet<EFAppointmentCycle> AppointmentCycles { get; set; }
        public DbSet<EFAppointmentParticipant> AppointmentParticipants { get; set; }
        public DbSet<EFConfig> Config { get; set; }
        public DbSet<EFFavoriteContacts> UsersContacts { get; set; }
        public DbSet<EFContact> Contacts { get; set; }
        public DbSet<EFStatement> Statements { get; set; }
        public DbSet<EFStatementSignature> StatementSignatures { get; set; }
        public DbSet<EFWelcomeMessage> WelcomeMessages { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.HasDefaultSchema("dbo");
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();

            // The kinds of users and messages share their base table, told apart by Discriminator.
            modelBuilder.Entity<EFLocalUser>();
            modelBuilder.Entity<EFDomainUser>();
            modelBuilder.Entity<EFITMUser>();
            modelBuilder.Entity<EFLotusUser>();
            modelBuilder.Entity<EFDownloadTicket>();
            modelBuilder.Entity<EFInvitationMessage>();

            modelBuilder.Entity<EFUser>()
                .HasMany(u => u.UserGroups)
                .WithMany()
                .Map(m => m.ToTable("EFUserGroupUser").MapLeftKey("UserId").MapRightKey("UserGroupId"));

            modelBuilder.Entity<EFConversation>()
                .HasMany(c => c.Participants)
                .WithRequired()
                .HasForeignKey(p => p.ConversationRefId);
            modelBuilder.Entity<EFUserConversation>()
                .HasRequired(p => p.User)
                .WithMany()
                .HasForeignKey(p => p.UserRefId);
            modelBuilder.Entity<EFConversation>()
                .HasMany(c => c.Messages)
                .WithOptional()
                .HasForeignKey(m => m.EFConversation_ConversationId);
            modelBuilder.Entity<EFConversation>()
                .HasMany(c => c.Readings)
                .WithOptional()
                .HasForeignKey(r => r.EFConversation_ConversationId);

            modelBuilder.Entity<EFStatement>()
                .HasMany(s => s.Signatures)
                .WithOptional(s => s.Parent)
                .Map(m => m.MapKey("StatementId"));

            modelBuilder.Entity<EFConfig>().Property(c => c.Name).HasColumnName("Key");
        }

        public override int SaveChanges()
        {
            UpdateTimestamps();
            return base.SaveChanges();
        }

        public override Task<int> SaveChangesAsync(CancellationToken cancellationToken)
        {
            UpdateTimestamps();
            return base.SaveChangesAsync(cancellationToken);
        }

        /// <summary>
        /// New entities get their creation date and changed ones their modification date, both in
        /// UTC.
        /// </summary>
        private void UpdateTimestamps()
        {
            var now = DateTime.UtcNow;
            foreach (var entry in ChangeTracker.Entries().Where(e => e.State == EntityState.Added || e.State == EntityState.Modified))
            {
                if (entry.State == EntityState.Added && entry.Entity is ICreationTimestamp created)
                {
                    created.CreatedOnDate = now;
                }
                if (entry.State == EntityState.Modified && entry.Entity is IModificationTimestamp modified)
                {
                    modified.UpdatedOnDate = now;
                }
            }
        }
    }
}
