using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Common.Tools;
using Bravinex.Communicator.Infrastructure.Service;
using Bravinex.Communicator.Infrastructure.Service.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Bravinex.Communicator.Infrastructure.Model.Users
{
    public class ExtendedUser : User
    {
        // The fields that hold WPF objects are typed object, and the WPF objects are made on first
        // read: Mono (the tests) has no PresentationCore, and there a field of one of its types
        // stops the whole class from loading, and a method that names one of its members fails
        // when first called. The properties keep their WPF types for the client.
        private object _image;

        /// <summary>
        /// The account image. Convert only writes it to the image cache (ImageUri); the bitmap is
        /// read from there on first use. Setting Image replaces it, null included.
        /// </summary>
        public BitmapImage Image
        {
            get
            {
                if (_image == null && imageUri != null)
                {
                    _image = Bravinex.Communicator.Infrastructure.Service.Tools.ImageTools.BitmapImageFromUri(imageUri);
                }

                return (BitmapImage)_image;
            }

            set
            {
                _image = value;
                imageUri = null;
                this.RaisePropertyChanged(nameof(Image));
            }
        }

        public Uri ImageUri
        {
            get { return imageUri; }
            set { imageUri = value; }
        }

        public string InitialsCustom
        {
            get
            {
                // Takes the first letter of the first two space-separated words: "Jan Kowalski"
                // gives "JK". A double space yields an empty second word, so only one letter.
                if (string.IsNullOrEmpty(this.DisplayName))
                    return "";

                string[] arr = this.DisplayName.Split(' ');
                
                string res = "";

                if (arr.Count() > 1)
                {
                    if (arr[0].Length > 0)
                        res += arr[0][0].ToString();
                    if (arr[1].Length > 0)
                        res += arr[1][0].ToString();

                    return res;
                }

                // DisplayName is not empty here, so it has a first letter.
                return this.DisplayName.First().ToString();
            }
        }

        private object accentColor;

        /// <summary>
        /// The palette as colour strings, turned into colours by StringToColor.
        /// </summary>
        private static List<string> AvalibleColors;

        static ExtendedUser()
        {
            // The image cache and palette are shared by all users and set once per process.
            string path = System.IO.Path.Combine(Common.Tools.LocalData.GetPath(), "Cache");
            imgCache = new ImgCache(path);

            AvalibleColors = new List<string>();
            AvalibleColors.Add(@"#ef5350");
            AvalibleColors.Add(@"#EC407A");
            AvalibleColors.Add(@"#7E57C2");
            AvalibleColors.Add(@"#42A5F5");
            AvalibleColors.Add(@"#26A69A");
            AvalibleColors.Add(@"#9CCC65");
            AvalibleColors.Add(@"#FFA726");
            AvalibleColors.Add(@"#FF7043");
        }

        /// <summary>
        /// Convert string to color
        /// </summary>
        /// <param name="value">Input string</param>
        /// <returns>Color</returns>
        public static SolidColorBrush StringToColor(string value)
        {
            // The remainder is in -7..7, so Abs keeps the index within the eight colours. String
            // hash codes are not fixed across runtimes, so a name's colour may change between
            // runs.
            int ind = Math.Abs(value.GetHashCode() % 8);

            return new SolidColorBrush((Color)ColorConverter.ConvertFromString(ExtendedUser.AvalibleColors[ind]));
        }

        /// <summary>
        /// Organization unit
        /// </summary>
        public ExtendedOU OrganizationalUnit
        {
            get; set;
        }

        /// <summary>
        /// Organization unit stack
        /// </summary>
        public List<ExtendedOU> OuStack { get; private set; }

        /// <summary>
        /// Does user has permissions to operate on helpdesk requests
        /// </summary>
        public bool HelpdeskRights { get; private set; }

        /// <summary>
        /// Default k'tor
        /// </summary>
        public ExtendedUser()
          : base()
        {

        }

        /// <summary>
        /// Convert user to this class
        /// </summary>
        /// <param name="user">User</param>
        /// <param name="ous">Organization units</param>
        /// <param name="groups">Groups</param>
        /// <returns></returns>
        public static ExtendedUser Convert(User user, List<ExtendedOU> ous = null, List<UserGroup> groups = null)
        {
            // Group names start as a placeholder and stay so when no matching org unit is found.
            ExtendedUser c = new ExtendedUser()
            {
                Description = user.Description,
                DisplayName = user.DisplayName,
                Title = user.Title,
                Email = user.Email,
                Group = user.Group,
                GroupName = "[Niezdefiniowana]",
                GroupNameFull = "[Niezdefiniowana]",
                Initials = user.Initials,
                IsActive = user.IsActive,
                IsFavorite = user.IsFavorite,
                IsSelected = user.IsSelected,
                Name = user.Name,
                Office = user.Office,
                Phone = user.Phone,
                Phone2 = user.Phone2,
                Status = user.Status,
                StatusText = user.StatusText,
                UserId = user.UserId,
                WebPage = user.WebPage,
                ManagerId = user.ManagerId,
                Groups = user.Groups,
                OrganizationalUnitId = user.OrganizationalUnitId,
                IsLocal = user is LocalUser,
                IsITMUser = user is ITMUser
            };

            if (user is ITMUser)
            {
                ITMUser iuser = (user as ITMUser);
                c.HelpdeskRights = iuser.HasHelpeskRights;
            }

            // Org-unit data is filled only when the user has a unit id and a unit list is given.
            if (user.OrganizationalUnitId.HasValue && ous != null)
            {
                c.OrganizationalUnit = ous.FirstOrDefault((ou) => ou.Id == user.OrganizationalUnitId);


                if (c.OrganizationalUnit != null)
                {
                    c.GroupName = c.OrganizationalUnit?.Name;
                    c.OuStack = ExtendedOU.GetOUStack(c.OrganizationalUnit, ous);

                    // GroupNameFull joins unit names with "/", e.g. "Company/IT/Support", in the
                    // order of the stack.
                    if (c.OuStack != null)
                        c.GroupNameFull = String.Join("/", c.OuStack.Select(s => s.Name));
                }
            }

            if (groups != null)
            {
                // Groups are narrowed to those also in the given list; if the user has none, the
                // copied Groups stays as it is.
                if (user.Groups?.Select(g => g.Id).Any() == true)
                {
                    c.Groups = user.Groups.Where((ug) => groups.Any((g) => g.Id == ug.Id)).ToList();
                }
            }

            if (user.AccountImage != null)
            {
                // The image is written to the disk cache under the user id; Image loads the bitmap
                // from the returned path.
                c.ImageUri = imgCache.AddImage(c.UserId, user.AccountImage);
            }


            return c;
        }


        /// <summary>
        /// A colour from the palette picked by the display name, made on first read.
        /// </summary>
        public SolidColorBrush AccentColor
        {
            get
            {
                if (this.accentColor == null)
                {
                    // A fallback name keeps the hash call from failing on a null DisplayName.
                    var brush = StringToColor(this.DisplayName ?? "Mehmed");
                    // Freezing makes the brush usable from threads other than the one that made
                    // it.
                    brush.Freeze();
                    this.accentColor = brush;
                }

                return (SolidColorBrush)this.accentColor;
            }

            set
            {
                this.accentColor = value;
                this.RaisePropertyChanged(nameof(AccentColor));
            }
        }

        public void UpdateStatusText(string text)
        {
            this.StatusText = text;
            this.RaisePropertyChanged(nameof(StatusText));
        }

        /// <summary>
        /// Is user localy avalible (True when user is not on list)
        /// </summary>
        public bool IsLocal
        {
            get;
            private set;
        }

        /// <summary>
        /// Is user an ITMUser
        /// </summary>
        public bool IsITMUser
        {
            get;
            private set;
        }

        /// <summary>
        /// Full group path
        /// </summary>
        public string GroupNameFull
        {
            get;
            private set;
        }

        /// <summary>
        /// Checks if user is in OU
        /// </summary>
        /// <param name="ouId">OU id</param>
        /// <returns>True if user is in OU, false is user's OU == null or is not in ouId</returns>
        public bool IsInOrganizationUnit(Guid ouId)
        {
            // False when OuStack was never built, i.e. no matching org unit.
            return this.OuStack?.Any((ou) => ou.Id == ouId) ?? false;
        }

        private Uri imageUri;

        private static ImgCache imgCache;
    }
}
