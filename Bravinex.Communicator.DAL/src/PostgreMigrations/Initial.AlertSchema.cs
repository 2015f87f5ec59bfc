/*
 * Creates and removes the first version of the database schema in the PostgreSQL "public" schema,
 * using Entity Framework 6 code-based migrations. The schema covers alerts, their categories and
 * attributes, meeting locations and contacts. Up creates thirteen tables, and each table's primary
 * key, foreign keys and indexes are chained onto its CreateTable call. Down takes the schema apart
 * in layers: first every foreign key, then every index, then every table. Alert has a two-column
 * key (AlertId, AlertDetailId), and each child table that points at Alert repeats both columns in
 * its own key and in its foreign key. The migration's Id and its target model come from the
 * metadata half of this partial class, which reads the target from a resource named "Target".
 */
namespace Bravinex.Communicator.DAL.PostgreMigrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class Initial : DbMigration
    {
        /// <summary>
        /// Applies the schema by running the table definitions in the order written. Most key and
        /// foreign-key string columns are capped at 128 characters. AlertDetailId on Alert and on
        /// AlertAttachment has no length set. Foreign keys declared without cascadeDelete use the
        /// Entity Framework default of no cascade, so a referenced row cannot be deleted while rows
        /// still point at it.
        /// </summary>
        public override void Up()
        {
            // Alert is identified by the pair (AlertId, AlertDetailId), so the same AlertId can
            // appear more than once. For example, ("A1","D1") and ("A1","D2") are two valid rows.
            // CategoryId is nullable and does not cascade, so an alert may have no category, and a
            // category cannot be deleted while alerts still reference it. AlertGroupId, UserId,
            // SourceId and AlertStatusId have no constraint here, so the database does not check
            // their values.
            CreateTable(
                "public.Alert",
                c => new
                    {
                        AlertId = c.String(nullable: false, maxLength: 128),
                        AlertDetailId = c.String(nullable: false),
                        AlertGroupId = c.String(),
                        UserId = c.String(),
                        Name = c.String(),
                        Description = c.String(),
                        AlertLocationJSON = c.String(),
                        AlertPriorityId = c.Int(nullable: false),
                        IsAlarm = c.Boolean(nullable: false),
                        IsPrivate = c.Boolean(nullable: false),
                        CreatedOn = c.DateTime(nullable: false),
                        UpdatedOn = c.DateTime(),
                        Deleted = c.Boolean(),
                        Archived = c.Boolean(),
                        LastSynch = c.DateTime(nullable: false),
                        SourceId = c.String(),
                        DownloadWeather = c.Boolean(),
                        AlertStatusId = c.String(maxLength: 128),
                        Latitude = c.Decimal(storeType: "numeric"),
                        Longitude = c.Decimal(storeType: "numeric"),
                        SynchFlag = c.Int(nullable: false),
                        ExpireOn = c.DateTime(),
                        IsAlarmReceipt = c.Boolean(),
                        StartTimeUtc = c.DateTime(),
                        IsAutoExpire = c.Boolean(nullable: false),
                        IsAttachments = c.Boolean(),
                        IsEditable = c.Boolean(),
                        CategoryId = c.String(maxLength: 128),
                        SimSwitchCount = c.Int(),
                        AlertRestrictiveTags = c.String(),
                    })
                .PrimaryKey(t => new { t.AlertId, t.AlertDetailId })
                .ForeignKey("public.Category", t => t.CategoryId)
                .Index(t => t.CategoryId);
            
            // ParentCategoryId is a plain string with no foreign key, so the category hierarchy is
            // not enforced by the database. Name and IconPath are required. Deleting a category
            // cascades to its Attribute rows, and from each of those to its AttributeAllowedValue
            // and AlertAttributeValue rows. A category referenced by any Alert still blocks the
            // delete.
            CreateTable(
                "public.Category",
                c => new
                    {
                        CategoryId = c.String(nullable: false, maxLength: 128),
                        ParentCategoryId = c.String(),
                        Name = c.String(nullable: false),
                        IconPath = c.String(nullable: false),
                        DisplayOrder = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.CategoryId);
            
            // Each attachment is keyed by its Guid together with the owning alert's key pair. Its
            // foreign key to Alert does not cascade, so an alert that still has attachments cannot
            // be deleted until they are removed. This differs from AlertAttributeValue and
            // AlertGreenSpace, whose rows are deleted along with the alert. The index on the key
            // pair supports finding all attachments of one alert.
            CreateTable(
                "public.AlertAttachment",
                c => new
                    {
                        AlertAttachmentId = c.Guid(nullable: false),
                        AlertId = c.String(nullable: false, maxLength: 128),
                        AlertDetailId = c.String(nullable: false),
                        AttachFileSize = c.Int(nullable: false),
                        AttachFileType = c.String(),
                        AttachFileName = c.String(),
                        AttachFilePath = c.String(),
                        AttachFileIconPath = c.String(),
                        ThumbnailPath = c.String(),
                        DisplayOrder = c.Int(nullable: false),
                        CreatedOn = c.DateTime(nullable: false),
                        UpdatedOn = c.DateTime(nullable: false),
                        SynchFlag = c.Int(nullable: false),
                        LoadFromUrl = c.Boolean(nullable: false),
                        DownloadInProgress = c.Boolean(),
                        ThumbnailDownloadInProgress = c.Boolean(),
                        UploadInProgress = c.Boolean(),
                    })
                .PrimaryKey(t => new { t.AlertAttachmentId, t.AlertId, t.AlertDetailId })
                .ForeignKey("public.Alert", t => new { t.AlertId, t.AlertDetailId })
                .Index(t => new { t.AlertId, t.AlertDetailId });
            
            // Stores one attribute value per row for an alert. The key spans the Guid, the alert
            // pair and AttributeId, so uniqueness is enforced only on all four columns together.
            // Both foreign keys cascade, so a value row disappears when either its alert or its
            // attribute is deleted. For example, deleting category C removes the attributes whose
            // CategoryId is C, and through them every value row that uses those attributes.
            CreateTable(
                "public.AlertAttributeValue",
                c => new
                    {
                        AlertAttributeValueId = c.Guid(nullable: false),
                        AlertId = c.String(nullable: false, maxLength: 128),
                        AlertDetailId = c.String(nullable: false, maxLength: 128),
                        AttributeId = c.String(nullable: false, maxLength: 128),
                        AttributeValue = c.String(),
                        CreatedOn = c.DateTime(nullable: false),
                        UpdatedOn = c.DateTime(nullable: false),
                        AlertSendType = c.Int(nullable: false),
                        LastSynch = c.DateTime(nullable: false),
                        SynchFlag = c.Int(),
                    })
                .PrimaryKey(t => new { t.AlertAttributeValueId, t.AlertId, t.AlertDetailId, t.AttributeId })
                .ForeignKey("public.Alert", t => new { t.AlertId, t.AlertDetailId }, cascadeDelete: true)
                .ForeignKey("public.Attribute", t => t.AttributeId, cascadeDelete: true)
                .Index(t => new { t.AlertId, t.AlertDetailId })
                .Index(t => t.AttributeId);
            
            // Every attribute belongs to exactly one category, because CategoryId is required, and
            // it is deleted when that category is deleted. IsDimension and IsDatePicker are
            // required flags. The dimension value and unit columns are nullable, so attributes
            // that are not dimensions can leave them empty. SourceId is length-capped but not
            // indexed.
            CreateTable(
                "public.Attribute",
                c => new
                    {
                        AttributeId = c.String(nullable: false, maxLength: 128),
                        CategoryId = c.String(nullable: false, maxLength: 128),
                        Name = c.String(nullable: false),
                        Description = c.String(nullable: false),
                        IsDimension = c.Boolean(nullable: false),
                        DimensionValue = c.Decimal(storeType: "numeric"),
                        DimensionLinearUnitId = c.Int(),
                        DimensionAngularUnitId = c.Int(),
                        IsDatePicker = c.Boolean(nullable: false),
                        DisplayOrder = c.Int(nullable: false),
                        CreatedOn = c.DateTime(nullable: false),
                        UpdatedOn = c.DateTime(),
                        SourceId = c.String(maxLength: 128),
                        SourceLastSynchOn = c.DateTime(),
                    })
                .PrimaryKey(t => t.AttributeId)
                .ForeignKey("public.Category", t => t.CategoryId, cascadeDelete: true)
                .Index(t => t.CategoryId);
            
            // The key pairs the value's own id with AttributeId, so the same
            // AttributeAllowedValueId may be reused under different attributes. Deleting an
            // attribute cascades to its allowed values, and that attribute is itself removed when
            // its category is deleted.
            CreateTable(
                "public.AttributeAllowedValue",
                c => new
                    {
                        AttributeAllowedValueId = c.String(nullable: false, maxLength: 128),
                        AttributeId = c.String(nullable: false, maxLength: 128),
                        Name = c.String(nullable: false),
                        DisplayOrder = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.AttributeAllowedValueId, t.AttributeId })
                .ForeignKey("public.Attribute", t => t.AttributeId, cascadeDelete: true)
                .Index(t => t.AttributeId);
            
            // Links alerts to meeting locations: GreenSpaceId references MeetingLocation's key.
            // Because the key is the triple of location and alert pair, one location can be linked
            // to many alerts and one alert to many locations, with at most one row for each
            // combination. Both foreign keys cascade, so deleting either the alert or the location
            // removes the link. The three integer columns are required.
            CreateTable(
                "public.AlertGreenSpace",
                c => new
                    {
                        GreenSpaceId = c.String(nullable: false, maxLength: 128),
                        AlertId = c.String(nullable: false, maxLength: 128),
                        AlertDetailId = c.String(nullable: false, maxLength: 128),
                        AvoidachievingTagetSRE = c.Int(nullable: false),
                        ReducetoUsefulRE = c.Int(nullable: false),
                        EliminatetoNonRE = c.Int(nullable: false),
                        CreatedOn = c.DateTime(nullable: false),
                        UpdatedOn = c.DateTime(nullable: false),
                    })
                .PrimaryKey(t => new { t.GreenSpaceId, t.AlertId, t.AlertDetailId })
                .ForeignKey("public.Alert", t => new { t.AlertId, t.AlertDetailId }, cascadeDelete: true)
                .ForeignKey("public.MeetingLocation", t => t.GreenSpaceId, cascadeDelete: true)
                .Index(t => new { t.AlertId, t.AlertDetailId })
                .Index(t => t.GreenSpaceId);
            
            // The key is GreenSpaceId alone. The separate single-column indexes serve
            // lookups by either column alone, such as the GreenSpaceId references from
            // AlertGreenSpace.
            CreateTable(
                "public.MeetingLocation",
                c => new
                    {
                        GreenSpaceId = c.String(nullable: false, maxLength: 128),
                        AlertId = c.String(maxLength: 128),
                        Name = c.String(),
                        Notes = c.String(),
                        AddressLine1 = c.String(),
                        AddressLine2 = c.String(),
                        PostalCode = c.String(),
                        CountryId = c.Int(),
                        OfficePhone = c.String(),
                        MobilePhone = c.String(),
                        HomePhone = c.String(),
                        Longitude = c.Double(),
                        Latitude = c.Double(),
                        Deleted = c.Boolean(nullable: false),
                        SynchFlag = c.Int(nullable: false),
                        CreatedOn = c.DateTime(nullable: false),
                        UpdatedOn = c.DateTime(),
                        LastSynch = c.DateTime(nullable: false),
                        CountryName = c.String(),
                        CountryCode = c.String(),
                        PlanId = c.String(maxLength: 128),
                        SessionUsername = c.String(),
                        SourceLastSynchOn = c.DateTime(),
                        State = c.String(),
                        City = c.String(),
                        Fax = c.String(),
                    })
                .PrimaryKey(t => t.GreenSpaceId)
                .Index(t => t.GreenSpaceId)
                .Index(t => t.AlertId);
            
            // AlertGroup has no foreign keys in either direction. Alert.AlertGroupId refers to it
            // only by value, so deleting a group leaves alerts holding its id.
            CreateTable(
                "public.AlertGroup",
                c => new
                    {
                        AlertGroupId = c.String(nullable: false, maxLength: 128),
                        UserId = c.String(),
                        Name = c.String(),
                        Description = c.String(),
                        CustomColor = c.String(),
                        Deleted = c.Boolean(nullable: false),
                        SynchFlag = c.Int(nullable: false),
                        CreatedOn = c.DateTime(nullable: false),
                        UpdatedOn = c.DateTime(nullable: false),
                        LastSynch = c.DateTime(nullable: false),
                        SourceId = c.String(),
                        SourceLastSynchOn = c.DateTime(),
                    })
                .PrimaryKey(t => t.AlertGroupId);
            
            // Associates contacts with meeting locations. The key is the row's own id, not the
            // (ContactId, LocationId) pair, so nothing in the key stops the same pair from
            // appearing in more than one row. Both foreign keys are nullable and do not cascade. A
            // contact or meeting location that still has association rows therefore cannot be
            // deleted until those rows are removed.
            CreateTable(
                "public.ContactLocationAssociation",
                c => new
                    {
                        ContactLocationId = c.String(nullable: false, maxLength: 128),
                        ContactId = c.String(maxLength: 128),
                        LocationId = c.String(maxLength: 128),
                        CreatedOn = c.DateTime(nullable: false),
                        UpdatedOn = c.DateTime(nullable: false),
                        LastSynch = c.DateTime(nullable: false),
                        SynchFlag = c.Int(),
                        SourceLastSynchOn = c.DateTime(),
                    })
                .PrimaryKey(t => t.ContactLocationId)
                .ForeignKey("public.Contact", t => t.ContactId)
                .ForeignKey("public.MeetingLocation", t => t.LocationId)
                .Index(t => t.ContactId)
                .Index(t => t.LocationId);
            
            // FavoriteMeetingLocationId is an optional reference to MeetingLocation without
            // cascade. Deleting a location that some contact has marked as its favorite is blocked
            // until that column is cleared. The push-notification flags are nullable booleans, so
            // null is a third state distinct from false. IsPrivate is required.
            CreateTable(
                "public.Contact",
                c => new
                    {
                        ContactId = c.String(nullable: false, maxLength: 128),
                        UserId = c.String(),
                        FirstName = c.String(),
                        LastName = c.String(),
                        HomeCountryId = c.Int(),
                        CountryId = c.Int(),
                        Email = c.String(),
                        Notes = c.String(),
                        OfficePhone = c.String(),
                        MobilePhone = c.String(),
                        HomePhone = c.String(),
                        FavoriteMeetingLocationId = c.String(maxLength: 128),
                        CustomColor = c.String(),
                        Deleted = c.Boolean(nullable: false),
                        SynchFlag = c.Int(nullable: false),
                        CreatedOn = c.DateTime(nullable: false),
                        UpdatedOn = c.DateTime(),
                        LastSynch = c.DateTime(nullable: false),
                        CountryName = c.String(),
                        CountryAbbreviation = c.String(),
                        UserName = c.String(),
                        SourceId = c.String(),
                        State = c.String(),
                        City = c.String(),
                        Fax = c.String(),
                        IsWeb = c.Boolean(),
                        SourceLastSynchOn = c.DateTime(),
                        PolicyValue = c.Int(),
                        PushReceiveAlert = c.Boolean(),
                        PushReceiveGeofenceInOut = c.Boolean(),
                        PushReceiveEmergency = c.Boolean(),
                        PushReceiveSimChange = c.Boolean(),
                        PushReceiveSOS = c.Boolean(),
                        IsDomainMember = c.Boolean(),
                        IsPrivate = c.Boolean(nullable: false),
                        IconFileName = c.String(),
                    })
                .PrimaryKey(t => t.ContactId)
                .ForeignKey("public.MeetingLocation", t => t.FavoriteMeetingLocationId)
                .Index(t => t.FavoriteMeetingLocationId);
            
            // Membership rows join contacts to contact groups. Each row has its own key, so the
            // same contact and group pair may appear more than once. Both references are nullable
            // and do not cascade, so a group or contact that still has membership rows cannot be
            // deleted.
            CreateTable(
                "public.ContactGroupMemberAssociation",
                c => new
                    {
                        ContactGroupMemberAssociationId = c.String(nullable: false, maxLength: 128),
                        ContactGroupId = c.String(maxLength: 128),
                        ContactId = c.String(maxLength: 128),
                        CreatedOn = c.DateTime(nullable: false),
                        UpdatedOn = c.DateTime(nullable: false),
                        LastSynch = c.DateTime(nullable: false),
                        SynchFlag = c.Int(),
                        SourceLastSynchOn = c.DateTime(),
                    })
                .PrimaryKey(t => t.ContactGroupMemberAssociationId)
                .ForeignKey("public.Contact", t => t.ContactId)
                .ForeignKey("public.ContactGroup", t => t.ContactGroupId)
                .Index(t => t.ContactGroupId)
                .Index(t => t.ContactId);
            
            // ContactGroup is referenced only by ContactGroupMemberAssociation, and those rows
            // must be removed before a group can be deleted.
            CreateTable(
                "public.ContactGroup",
                c => new
                    {
                        ContactGroupId = c.String(nullable: false, maxLength: 128),
                        UserId = c.String(),
                        ContactGroupName = c.String(),
                        CustomColor = c.String(),
                        Deleted = c.Boolean(nullable: false),
                        SynchFlag = c.Int(nullable: false),
                        CreatedOn = c.DateTime(nullable: false),
                        UpdatedOn = c.DateTime(nullable: false),
                        LastSynch = c.DateTime(nullable: false),
                        SourceId = c.String(maxLength: 128),
                        SourceLastSynchOn = c.DateTime(),
                    })
                .PrimaryKey(t => t.ContactGroupId);
            
        }
        
        /// <summary>
        /// Reverts Up. The steps are grouped so that constraints go before the objects they depend
        /// on: every foreign key is dropped first, then every index, and only then the tables.
        /// </summary>
        public override void Down()
        {
            // Drops all thirteen foreign keys created in Up. Each one is identified by its
            // dependent table, column or columns, and principal table. The composite keys to Alert
            // list the same two columns, in the same order, that Up used.
            DropForeignKey("public.ContactGroupMemberAssociation", "ContactGroupId", "public.ContactGroup");
            DropForeignKey("public.ContactGroupMemberAssociation", "ContactId", "public.Contact");
            DropForeignKey("public.Contact", "FavoriteMeetingLocationId", "public.MeetingLocation");
            DropForeignKey("public.ContactLocationAssociation", "LocationId", "public.MeetingLocation");
            DropForeignKey("public.ContactLocationAssociation", "ContactId", "public.Contact");
            DropForeignKey("public.AlertGreenSpace", "GreenSpaceId", "public.MeetingLocation");
            DropForeignKey("public.AlertGreenSpace", new[] { "AlertId", "AlertDetailId" }, "public.Alert");
            DropForeignKey("public.AlertAttachment", new[] { "AlertId", "AlertDetailId" }, "public.Alert");
            DropForeignKey("public.AlertAttributeValue", new[] { "AlertId", "AlertDetailId" }, "public.Alert");
            DropForeignKey("public.Attribute", "CategoryId", "public.Category");
            DropForeignKey("public.AttributeAllowedValue", "AttributeId", "public.Attribute");
            DropForeignKey("public.AlertAttributeValue", "AttributeId", "public.Attribute");
            DropForeignKey("public.Alert", "CategoryId", "public.Category");
            // Removes the fifteen indexes chained in Up, each identified by its table and column
            // list. Entity Framework derives the default index name from those columns, so the
            // list must match Up's columns and their order. This includes the extra single-column
            // index on MeetingLocation.GreenSpaceId.
            DropIndex("public.ContactGroupMemberAssociation", new[] { "ContactId" });
            DropIndex("public.ContactGroupMemberAssociation", new[] { "ContactGroupId" });
            DropIndex("public.Contact", new[] { "FavoriteMeetingLocationId" });
            DropIndex("public.ContactLocationAssociation", new[] { "LocationId" });
            DropIndex("public.ContactLocationAssociation", new[] { "ContactId" });
            DropIndex("public.MeetingLocation", new[] { "AlertId" });
            DropIndex("public.MeetingLocation", new[] { "GreenSpaceId" });
            DropIndex("public.AlertGreenSpace", new[] { "GreenSpaceId" });
            DropIndex("public.AlertGreenSpace", new[] { "AlertId", "AlertDetailId" });
            DropIndex("public.AttributeAllowedValue", new[] { "AttributeId" });
            DropIndex("public.Attribute", new[] { "CategoryId" });
            DropIndex("public.AlertAttributeValue", new[] { "AttributeId" });
            DropIndex("public.AlertAttributeValue", new[] { "AlertId", "AlertDetailId" });
            DropIndex("public.AlertAttachment", new[] { "AlertId", "AlertDetailId" });
            DropIndex("public.Alert", new[] { "CategoryId" });
            // Drops all thirteen tables. No foreign keys remain at this point, so the order among
            // these drops is not constrained by references between the tables.
            DropTable("public.ContactGroup");
            DropTable("public.ContactGroupMemberAssociation");
            DropTable("public.Contact");
            DropTable("public.ContactLocationAssociation");
            DropTable("public.AlertGroup");
            DropTable("public.MeetingLocation");
            DropTable("public.AlertGreenSpace");
            DropTable("public.AttributeAllowedValue");
            DropTable("public.Attribute");
            DropTable("public.AlertAttributeValue");
            DropTable("public.AlertAttachment");
            DropTable("public.Category");
            DropTable("public.Alert");
        }
    }
}
