/*
 * Manages users through the shared Entity Framework context. It offers queryable views that load
 * chosen related data, lookups by id, organizational unit or group, and writes. Add and Update
 * first resolve the organizational unit from its id, so an id with no matching unit is cleared to
 * null rather than stored. The WithoutSaving variants make the same change but leave SaveChanges
 * to the caller, so several users can be staged and saved together. Deletion is soft: Remove and
 * Restore flip IsDeleted, and GetActive leaves flagged users out.
 */
namespace Bravinex.Communicator.DAL.Concrete
{
    using System.Collections.Generic;
    using System;
    using System.Data.Entity;
    using System.Data.Entity.Migrations;
    using System.Linq;
    using Bravinex.Communicator.Common.DBEntities;
    using Bravinex.Communicator.DAL.Abstract;

    public class EFUserRepository : BaseRepository, IBaseRepository<EFUser>
    {
        public IQueryable<EFUser> Items
        {
            get
            {
                return this.context.Users;
            }
        }

        /// <summary>
        /// Exposes every image in the context, not only account images and not filtered by user.
        /// </summary>
        public IQueryable<EFImage> UserImages
        {
            get { return this.context.Images; }
        }

        public IQueryable<EFUser> ItemsWithImages
        {
            get
            {
                return this.context.Users.Include(u => u.AccountImage);
            }
        }

        public IQueryable<EFUser> ItemsWithImagesAndGroups
        {
            get
            {
                return this.context.Users.Include(u => u.AccountImage).Include(u => u.UserGroups);
            }
        }

        /// <summary>
        /// Each property in this series adds one more Include on top of the one before: image, then
        /// groups, then organizational unit.
        /// </summary>
        public IQueryable<EFUser> ItemsWithImagesAndGroupsAndOU
        {
            get { return this.context.Users.Include(u => u.AccountImage).Include(u => u.UserGroups).Include(u => u.OrganizationalUnit); }    
        }


        public List<EFUser> ToList()
        {
            return context.Users.ToList();
        }

        public EFUser GetById(String Id)
        {
            // Returns null for an unknown id. The Any check runs a separate query before First so
            // that First cannot throw.
            if (context.Users.Any(u => u.UserId == Id))
            {
                return context.Users.First(u => u.UserId == Id);    
            }
            return null;
        }

        /// <summary>
        /// User ids are strings; the number is looked up in its text form.
        /// </summary>
        public EFUser GetById(int Id)
        {
            return GetById(Id.ToString());
        }

        public List<EFUser> GetActive()
        {
            // A user counts only when IsActive is true and IsDeleted is false. The image and
            // groups are loaded.
            return ItemsWithImagesAndGroups.Where(u => u.IsActive && u.IsDeleted == false).ToList();
        }

        public EFUser GetByIdWithImage(string Id)
        {
            // FirstOrDefault gives null for an unknown id instead of throwing.
            return this.context.Users.Include(u => u.AccountImage)
                .FirstOrDefault(u => u.UserId == Id);
        }

        public EFUser GetByIdWithImageAndGroups(string Id) {
            return this.context.Users.Include(u => u.AccountImage).Include(u => u.UserGroups)
                .FirstOrDefault(u => u.UserId == Id);
        }

        public void Add(EFUser item)
        {
            // Find looks in the tracked entities first and then in the database, and gives null
            // when no unit matches. The next line then copies that null into the id, so an unknown
            // unit id is saved as no unit.
            item.OrganizationalUnit = context.OrganizationalUnits.Find(item.OrganizationalUnitId);
            item.OrganizationalUnitId = item.OrganizationalUnit?.Id;

            context.Users.Add(item);
            context.SaveChanges();
        }

        public void AddWithoutSaving(EFUser item)
        {
            item.OrganizationalUnit = context.OrganizationalUnits.Find(item.OrganizationalUnitId);
            item.OrganizationalUnitId = item.OrganizationalUnit?.Id;

            context.Users.Add(item);
        }


        /// <summary>
        /// Soft delete: the row stays and only IsDeleted is set. Attach comes before the change so
        /// the change is tracked. Any save error is passed on to the caller.
        /// </summary>
        public void Remove(EFUser item)
        {
            context.Users.Attach(item);
            try
            {
                item.IsDeleted = true;
                context.SaveChanges();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Clears the soft-delete flag. Save errors are passed on the same way as in Remove.
        /// </summary>
        public void Restore(EFUser item)
        {
            context.Users.Attach(item);
            try
            {
                item.IsDeleted = false;
                context.SaveChanges();
            }
            catch
            {
                throw;
            }
        }

        public void Update(EFUser item)
        {
            item.OrganizationalUnit = context.OrganizationalUnits.Find(item.OrganizationalUnitId);
            item.OrganizationalUnitId = item.OrganizationalUnit?.Id;

            // There is no explicit Attach because setting the entry state to Modified attaches a
            // detached user. Every property is then marked as changed.
            context.Entry(item).State = EntityState.Modified;
            context.SaveChanges();
        }

        public void UpdateWithoutSaving(EFUser item)
        {
            item.OrganizationalUnit = context.OrganizationalUnits.Find(item.OrganizationalUnitId);
            item.OrganizationalUnitId = item.OrganizationalUnit?.Id;

            context.Entry(item).State = EntityState.Modified;
        }

        public List<EFUser> GetByOu(Guid ouId)
        {
            // Users without a unit fail the comparison and are not returned.
            return context.Users.Include(u => u.OrganizationalUnit)
                .Where(u => u.OrganizationalUnit.Id == ouId)
                .ToList();
        }

        public List<EFUser> GetByGroup(Guid groupId)
        {
            // Matches users whose group collection contains the id. Include loads each match's
            // groups.
            return context.Users.Include(u => u.UserGroups)
                .Where(u => u.UserGroups.Any(g => g.Id == groupId))
                .ToList();
        }

        public void AddOrUpdate(List<EFUser> items)
        {
            // Matches users by primary key, inserting or overwriting them. Unlike Add and Update,
            // it skips organizational unit resolution.
            this.context.Users.AddOrUpdate((items ?? new List<EFUser>()).ToArray());
            this.context.SaveChanges();
        }
    }
}
