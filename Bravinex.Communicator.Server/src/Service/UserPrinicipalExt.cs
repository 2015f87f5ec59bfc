/*
 * Extends UserPrincipal so that searches return only person users and expose extra directory
 * attributes such as photo, manager, title and group DNs. Photo, title, manager and group values
 * are read through ExtensionGet, while the OU and manager properties bind to or search the
 * directory on each read. ADService builds its user entities from these properties.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Linq;

namespace Bravinex.Communicator.Server.Service
{
    /// <summary>
    /// The class value is placed inside an objectClass clause of the generated LDAP filter, so it
    /// closes that clause and adds a person-and-user condition.
    /// </summary>
    [DirectoryObjectClass("*)(&(objectCategory=person)(objectClass=user)")]
    [DirectoryRdnPrefix("CN")]
    public class UserPrinicipalExt : UserPrincipal
    {
        public UserPrinicipalExt(PrincipalContext context) : base(context)
        {
        }

        public UserPrinicipalExt(PrincipalContext context, string samAccountName, string password, bool enabled) : base(context, samAccountName, password, enabled)
        {
        }

#pragma warning disable S3887 // Mutable, non-private fields should not be "readonly"
        [DirectoryProperty("thumbnailPhoto")]
        public byte[] ThumbnailPhoto
        {
            get
            {
                // Returns the first stored value as a byte array, or null when the attribute is
                // absent or not binary.
                return (this.ExtensionGet("thumbnailPhoto").Length != 0 ? this.ExtensionGet("thumbnailPhoto")[0] : null) as byte[];
            }
        }

        [DirectoryProperty("manager")]
        public UserPrincipal Manager
        {
            get
            {
                // The manager attribute holds a DN, which FindByIdentity resolves with a fresh
                // directory search on every read; reading ManagerId triggers this too.
                return this.ExtensionGet("manager").Length != 0 ? UserPrincipal.FindByIdentity(this.Context, this.ExtensionGet("manager")[0].ToString()) : null;
            }
        }

        [DirectoryProperty("title")]
        public string Title
        {
            get
            {
                return this.ExtensionGet("title").Length != 0 ? this.ExtensionGet("title")[0].ToString() : null;
            }
        }

        public Guid? OrganizationalUnitId
        {
            get
            {
                // The parent entry may be any container, not only an OU.
                return (this.GetUnderlyingObject() as DirectoryEntry)?.Parent?.Guid;
            }
        }

        public DirectoryEntry OrganizationalUnit
        {
            get
            {
                return (this.GetUnderlyingObject() as DirectoryEntry)?.Parent;
            }
        }

        public string OrganizationalUnitFast
        {
            get
            {
                try
                {
                    string path = this.DistinguishedName;
                    // Starts searching at index 1, so the user's own RDN is skipped and the first
                    // OU in the DN is returned; when there is no OU, null is returned.
                    int start = path.IndexOf("OU=", 1);
                    if (start < 0)
                    {
                        return null;
                    }
                    start += "OU=".Length;
                    int end = path.IndexOf(",", start);
                    // For "CN=Ann,OU=Sales,DC=x", start becomes 10 and end 15, giving "Sales"; if
                    // the OU is the last component, end is -1 and the exception that follows
                    // yields null.
                    return path.Substring(start, end - start);
                }
                catch
                {
                    return null;
                }
            }
        }

        public bool IsPerson
        {
            get
            {
                return (this.GetUnderlyingObject() as DirectoryEntry)?.SchemaClassName == "user";
            }
        }

        public Guid? ManagerId
        {
            get
            {
                return Manager?.Guid;
            }
        }

        public List<Principal> Groups
        {
            get
            {
                var result = base.GetGroups();

                return result?.ToList();
            }
        }

        [DirectoryProperty("memberOf")]
        public List<string> MemberOf
        {
            get
            {
                var result = this.ExtensionGet("memberOf");

                // An empty attribute gives null rather than an empty list, which is why callers
                // check for null.
                return result.Length != 0 ? result.Cast<string>().ToList() : null;
            }
        }
#pragma warning restore S3887 // Mutable, non-private fields should not be "readonly"
    }
}
