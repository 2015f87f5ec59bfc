// Stand-in for System.DirectoryServices.AccountManagement (absent from Mono): the attributes that
// mark a principal extension class and its properties. The stand-in only keeps their values; the
// searcher picks results by the example principal's type, not by these.

namespace System.DirectoryServices.AccountManagement
{
    /// <summary>
    /// Names the directory object class of a principal extension class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class DirectoryObjectClassAttribute : Attribute
    {
        /// <summary>Marks a class with the given object class.</summary>
        public DirectoryObjectClassAttribute(string objectClass)
        {
            ObjectClass = objectClass;
        }

        /// <summary>The object class as given.</summary>
        public string ObjectClass { get; }
    }

    /// <summary>
    /// Names the relative distinguished name prefix (such as "CN") of a principal extension class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class DirectoryRdnPrefixAttribute : Attribute
    {
        /// <summary>Marks a class with the given prefix.</summary>
        public DirectoryRdnPrefixAttribute(string rdnPrefix)
        {
            RdnPrefix = rdnPrefix;
        }

        /// <summary>The prefix as given.</summary>
        public string RdnPrefix { get; }
    }

    /// <summary>
    /// Names the directory attribute behind a property of a principal extension class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class DirectoryPropertyAttribute : Attribute
    {
        /// <summary>Marks a property with the given attribute name.</summary>
        public DirectoryPropertyAttribute(string schemaAttributeName)
        {
            SchemaAttributeName = schemaAttributeName;
        }

        /// <summary>The attribute name as given.</summary>
        public string SchemaAttributeName { get; }
    }
}
