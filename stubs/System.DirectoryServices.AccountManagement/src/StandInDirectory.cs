// Stand-in for System.DirectoryServices.AccountManagement (absent from Mono): reads the XML file
// that takes the place of the directory server.
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace System.DirectoryServices.AccountManagement
{
    /// <summary>
    /// The stand-in directory: users and groups read from an XML file whose path is the host
    /// program's appSettings value "DirectoryStandIn" (a relative path is taken from the program's
    /// base directory). The file:
    /// <code>
    /// &lt;directory domain="firma.local"&gt;
    ///   &lt;group name="Sales" guid="0b5a..." container="OU=Groups,DC=firma,DC=local" /&gt;
    ///   &lt;user sam="jdoe" name="Doe, John" displayName="John Doe" givenName="John" surname="Doe"
    ///         email="jdoe@firma.local" phone="+48 22 123 45 67" title="Engineer"
    ///         description="Backend" enabled="true" password="Secret1" manager="asmith"
    ///         container="OU=Users,DC=firma,DC=local" guid="4f3c..."&gt;
    ///     &lt;memberOf&gt;Sales&lt;/memberOf&gt;
    ///     &lt;thumbnailPhoto&gt;iVBORw0KGgo...&lt;/thumbnailPhoto&gt;
    ///   &lt;/user&gt;
    /// &lt;/directory&gt;
    /// </code>
    /// Rules: user/@sam and group/@name are required and unique (ignoring case); everything else
    /// is optional. A user's name (cn) defaults to its displayName, else its sam. An entry's
    /// distinguished name is "CN=name," + container (commas and the like in the name escaped
    /// with '\'), or the full @dn when given; the container defaults to "CN=Users," + the DC
    /// parts of directory/@domain. @enabled is true unless "false". @manager is the sam of
    /// another user; memberOf (any number) is the name of a group in the file; thumbnailPhoto is
    /// base64. Without @guid an entry gets a GUID made from its kind and sam/name, the same on
    /// every read. A user without @password never passes ValidateCredentials. Unknown elements
    /// or attributes, dangling references and duplicates make the file invalid
    /// (InvalidDataException).
    /// </summary>
    internal sealed class StandInDirectory
    {
        /// <summary>The appSettings key that holds the file's path.</summary>
        public const string AppSettingsKey = "DirectoryStandIn";

        private static readonly string[] UserAttributes =
        {
            "sam", "name", "displayName", "givenName", "surname", "email", "phone", "title",
            "description", "enabled", "password", "manager", "container", "dn", "guid",
        };

        private static readonly string[] GroupAttributes = { "name", "description", "container", "dn", "guid" };

        private StandInDirectory(List<StandInEntry> entries)
        {
            Entries = entries;
        }

        /// <summary>Users and groups in the order of the file.</summary>
        public IReadOnlyList<StandInEntry> Entries { get; }

        /// <summary>Reads the file named by the appSettings key.</summary>
        public static StandInDirectory LoadConfigured()
        {
            string path = ConfigurationManager.AppSettings[AppSettingsKey];
            if (string.IsNullOrWhiteSpace(path))
            {
                throw new InvalidOperationException(
                    "The directory stand-in needs the appSettings key '" + AppSettingsKey + "' naming its XML file.");
            }

            return Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path));
        }

        /// <summary>Reads the given file.</summary>
        public static StandInDirectory Load(string path)
        {
            XElement root = XDocument.Load(path).Root;
            if (root.Name != "directory")
            {
                throw Invalid(path, "the root element must be <directory>");
            }

            CheckAttributes(path, root, "domain");
            string domain = (string)root.Attribute("domain");
            string defaultContainer = string.IsNullOrWhiteSpace(domain)
                ? null
                : "CN=Users," + string.Join(",", domain.Split('.').Select(part => "DC=" + part));

            var entries = new List<StandInEntry>();
            var users = new Dictionary<string, XElement>(StringComparer.OrdinalIgnoreCase);
            var groups = new Dictionary<string, StandInEntry>(StringComparer.OrdinalIgnoreCase);
            var byElement = new Dictionary<XElement, StandInEntry>();
            var dns = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            foreach (XElement element in root.Elements())
            {
                StandInEntry entry;
                if (element.Name == "group")
                {
                    CheckAttributes(path, element, GroupAttributes);
                    CheckChildren(path, element);
                    entry = new StandInEntry { IsUser = false, Name = Required(path, element, "name") };
                    entry.SamAccountName = entry.Name;
                    if (groups.ContainsKey(entry.Name))
                    {
                        throw Invalid(path, "group '" + entry.Name + "' is defined twice");
                    }

                    groups.Add(entry.Name, entry);
                }
                else if (element.Name == "user")
                {
                    CheckAttributes(path, element, UserAttributes);
                    CheckChildren(path, element, "memberOf", "thumbnailPhoto");
                    entry = new StandInEntry { IsUser = true, SamAccountName = Required(path, element, "sam") };
                    if (users.ContainsKey(entry.SamAccountName))
                    {
                        throw Invalid(path, "user '" + entry.SamAccountName + "' is defined twice");
                    }

                    users.Add(entry.SamAccountName, element);
                    entry.DisplayName = (string)element.Attribute("displayName");
                    entry.Name = (string)element.Attribute("name") ?? entry.DisplayName ?? entry.SamAccountName;
                    entry.GivenName = (string)element.Attribute("givenName");
                    entry.Surname = (string)element.Attribute("surname");
                    entry.EmailAddress = (string)element.Attribute("email");
                    entry.VoiceTelephoneNumber = (string)element.Attribute("phone");
                    entry.Title = (string)element.Attribute("title");
                    entry.Password = (string)element.Attribute("password");
                    entry.Enabled = element.Attribute("enabled") == null
                        || Parse(path, element, "enabled", XmlConvert.ToBoolean);
                    if (element.Element("thumbnailPhoto") != null)
                    {
                        entry.ThumbnailPhoto = Parse(path, element, "thumbnailPhoto", Convert.FromBase64String);
                    }
                }
                else
                {
                    throw Invalid(path, "unknown element <" + element.Name + ">");
                }

                entry.Description = (string)element.Attribute("description");
                string container = (string)element.Attribute("container") ?? defaultContainer;
                entry.DistinguishedName = (string)element.Attribute("dn");
                if (entry.DistinguishedName == null)
                {
                    if (container == null)
                    {
                        throw Invalid(path, "'" + entry.Name + "' needs a container or dn, or the directory a domain");
                    }

                    entry.DistinguishedName = "CN=" + EscapeRdnValue(entry.Name) + "," + container;
                }

                if (!dns.Add(string.Join(",", SplitDn(entry.DistinguishedName))))
                {
                    throw Invalid(path, "the distinguished name '" + entry.DistinguishedName + "' occurs twice");
                }

                entry.Guid = element.Attribute("guid") != null
                    ? Parse(path, element, "guid", System.Guid.Parse)
                    : DerivedGuid((entry.IsUser ? "user:" : "group:") + (entry.IsUser ? entry.SamAccountName : entry.Name));
                entries.Add(entry);
                byElement.Add(element, entry);
            }

            // References are resolved once every entry is known, so their order in the file is free.
            foreach (StandInEntry user in entries.Where(e => e.IsUser))
            {
                XElement element = users[user.SamAccountName];
                string manager = (string)element.Attribute("manager");
                if (manager != null)
                {
                    if (!users.TryGetValue(manager, out XElement managerElement))
                    {
                        throw Invalid(path, "the manager '" + manager + "' of '" + user.SamAccountName + "' is not a user");
                    }

                    user.Manager = byElement[managerElement];
                }

                foreach (XElement memberOf in element.Elements("memberOf"))
                {
                    if (!groups.TryGetValue(memberOf.Value.Trim(), out StandInEntry group))
                    {
                        throw Invalid(path, "'" + user.SamAccountName + "' is a member of '" + memberOf.Value + "', which is not a group");
                    }

                    user.Groups.Add(group);
                }
            }

            return new StandInDirectory(entries);
        }

        /// <summary>
        /// The sAMAccountName in a login name: "DOMAIN\name" and "name@domain" give "name".
        /// </summary>
        public static string AccountName(string login)
        {
            int backslash = login.LastIndexOf('\\');
            if (backslash >= 0)
            {
                return login.Substring(backslash + 1);
            }

            int at = login.IndexOf('@');
            return at > 0 ? login.Substring(0, at) : login;
        }

        /// <summary>True when the two distinguished names are the same, ignoring case and spaces around commas.</summary>
        public static bool SameDn(string a, string b)
        {
            return SplitDn(a).SequenceEqual(SplitDn(b), StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>True when the entry's distinguished name lies under the container.</summary>
        public static bool IsUnder(string dn, string container)
        {
            List<string> entryParts = SplitDn(dn);
            List<string> containerParts = SplitDn(container);
            return entryParts.Count > containerParts.Count
                && entryParts.Skip(entryParts.Count - containerParts.Count)
                    .SequenceEqual(containerParts, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>The RDNs of a distinguished name, split at unescaped commas and trimmed.</summary>
        private static List<string> SplitDn(string dn)
        {
            var parts = new List<string>();
            var current = new StringBuilder();
            for (int i = 0; i < dn.Length; i++)
            {
                if (dn[i] == '\\' && i + 1 < dn.Length)
                {
                    current.Append(dn[i]).Append(dn[++i]);
                }
                else if (dn[i] == ',')
                {
                    parts.Add(current.ToString().Trim());
                    current.Clear();
                }
                else
                {
                    current.Append(dn[i]);
                }
            }

            parts.Add(current.ToString().Trim());
            return parts;
        }

        private static string EscapeRdnValue(string value)
        {
            var result = new StringBuilder();
            foreach (char c in value)
            {
                if (",+\"\\<>;=".IndexOf(c) >= 0)
                {
                    result.Append('\\');
                }

                result.Append(c);
            }

            return result.ToString();
        }

        private static Guid DerivedGuid(string key)
        {
            using (MD5 md5 = MD5.Create())
            {
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(key.ToLowerInvariant())));
            }
        }

        private static string Required(string path, XElement element, string attribute)
        {
            string value = (string)element.Attribute(attribute);
            if (string.IsNullOrWhiteSpace(value))
            {
                throw Invalid(path, "<" + element.Name + "> needs the attribute " + attribute);
            }

            return value;
        }

        private static T Parse<T>(string path, XElement element, string name, Func<string, T> parse)
        {
            string text = (string)element.Attribute(name) ?? (string)element.Element(name);
            try
            {
                return parse(text);
            }
            catch (FormatException)
            {
                throw Invalid(path, "'" + text + "' is not a valid " + name + " of <" + element.Name + ">");
            }
        }

        private static void CheckAttributes(string path, XElement element, params string[] allowed)
        {
            XAttribute unknown = element.Attributes().FirstOrDefault(a => !allowed.Contains(a.Name.ToString()));
            if (unknown != null)
            {
                throw Invalid(path, "<" + element.Name + "> has the unknown attribute " + unknown.Name);
            }
        }

        private static void CheckChildren(string path, XElement element, params string[] allowed)
        {
            XElement unknown = element.Elements().FirstOrDefault(e => !allowed.Contains(e.Name.ToString()));
            if (unknown != null)
            {
                throw Invalid(path, "<" + element.Name + "> has the unknown element <" + unknown.Name + ">");
            }
        }

        private static InvalidDataException Invalid(string path, string problem)
        {
            return new InvalidDataException("Directory stand-in file " + path + ": " + problem + ".");
        }
    }

    /// <summary>A user or group of the stand-in directory file.</summary>
    internal sealed class StandInEntry
    {
        public bool IsUser;
        public string Name;
        public string SamAccountName;
        public string DisplayName;
        public string GivenName;
        public string Surname;
        public string EmailAddress;
        public string VoiceTelephoneNumber;
        public string Title;
        public string Description;
        public string Password;
        public bool Enabled = true;
        public string DistinguishedName;
        public Guid Guid;
        public byte[] ThumbnailPhoto;
        public StandInEntry Manager;
        public readonly List<StandInEntry> Groups = new List<StandInEntry>();
    }
}
