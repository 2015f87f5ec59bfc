using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.Common.SharedModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization;

namespace Bravinex.Communicator.Common.DTO
{
    /// <summary>
    /// A user as clients see it. The derived kinds are known types, so a contract typed as User
    /// can carry any of them.
    /// </summary>
    [DataContract]
    [KnownType(typeof(LocalUser))]
    [KnownType(typeof(DomainUser))]
    [KnownType(typeof(ITMUser))]
    [KnownType(typeof(LotusUser))]
    public class User : INotifyPropertyChanged
    {
        public User()
        {
        }

        /// <summary>
        /// Copies the profile fields of the entity. The image bytes are copied only with
        /// includeImage; includeOu adds the organisational unit when it is loaded.
        /// </summary>
        public User(EFUser user, bool includeImage = false, bool includeOu = false)
        {
            UserId = user.UserId;
            Name = user.Name;
            DisplayName = user.DisplayName;
            Title = user.Title;
            Initials = user.Initials;
            Description = user.Description;
            Office = user.Office;
            Phone = user.Phone;
            Phone2 = user.Phone2;
            Email = user.Email;
            WebPage = user.WebPage;
            GroupName = user.GroupName;
            StatusText = user.StatusText;
            Group = user.Group;
            IsActive = user.IsActive;
            IsDeleted = user.IsDeleted;
            ManagerId = user.ManagerId;
            OrganizationalUnitId = user.OrganizationalUnitId;
            Groups = user.UserGroups?.ToList();

            if (includeImage)
            {
                AccountImage = user.AccountImage?.Data;
            }

            if (includeOu && user.OrganizationalUnit != null)
            {
                OrganizationalUnit = new OrganizationalUnit(user.OrganizationalUnit);
            }
        }

        /// <summary>
        /// Builds the DTO kind that matches the entity kind, so callers can tell local, domain,
        /// ITManager and Lotus users apart. A null user gives null.
        /// </summary>
        public static User Convert(EFUser user, bool full = false, bool extendOU = false)
        {
            switch (user)
            {
                case null:
                    return null;
                case EFLocalUser local:
                    return new LocalUser(local, full, extendOU);
                case EFDomainUser domain:
                    return new DomainUser(domain, full, extendOU);
                case EFITMUser itm:
                    return new ITMUser(itm, full, extendOU);
                case EFLotusUser lotus:
                    return new LotusUser(lotus, full, extendOU);
                default:
                    return new User(user, full, extendOU);
            }
        }

        [DataMember]
        public string UserId { get; set; }

        [DataMember]
        [Required]
        [Display(Name = "Login")]
        public string Name { get; set; }

        [DataMember]
        [Display(Name = "Nazwa wyświetlana")]
        public string DisplayName { get; set; }

        [DataMember]
        [Display(Name = "Stanowisko")]
        public string Title { get; set; }

        [DataMember]
        [Display(Name = "Inicjały")]
        public string Initials { get; set; }

        [DataMember]
        [Display(Name = "Opis")]
        public string Description { get; set; }

        [DataMember]
        [Display(Name = "Biuro")]
        public string Office { get; set; }

        [DataMember]
        [Display(Name = "Telefon")]
        public string Phone { get; set; }

        [DataMember]
        [Display(Name = "Telefon 2")]
        public string Phone2 { get; set; }

        [DataMember]
        [Display(Name = "E-mail")]
        public string Email { get; set; }

        [DataMember]
        [Display(Name = "Strona WWW")]
        public string WebPage { get; set; }

        [DataMember]
        [Display(Name = "Grupa")]
        public string GroupName { get; set; }

        [DataMember]
        public string StatusText { get; set; }

        [DataMember]
        public Status Status { get; set; }

        [DataMember]
        [Display(Name = "Rola")]
        public CommunicatorGroup Group { get; set; }

        [DataMember]
        [Display(Name = "Aktywny")]
        public bool IsActive { get; set; }

        [DataMember]
        [Display(Name = "Usunięty")]
        public bool IsDeleted { get; set; }

        [DataMember]
        public bool IsFavorite { get; set; }

        public bool IsSelected { get; set; }

        [DataMember]
        [Display(Name = "Przełożony")]
        public string ManagerId { get; set; }

        [DataMember]
        [Display(Name = "Jednostka organizacyjna")]
        public Guid? OrganizationalUnitId { get; set; }

        /// <summary>
        /// Filled only when the conversion was asked to extend the unit and the unit was loaded.
        /// </summary>
        [DataMember]
        public OrganizationalUnit OrganizationalUnit { get; set; }

        [DataMember]
        public List<EFUserGroup> Groups { get; set; }

        /// <summary>
        /// Raw image bytes; null when the image was not asked for or the user has none.
        /// </summary>
        [DataMember]
        public byte[] AccountImage { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public override string ToString()
        {
            return DisplayName ?? Name;
        }
    }
}
