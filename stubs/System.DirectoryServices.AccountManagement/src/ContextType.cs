// Stand-in for System.DirectoryServices.AccountManagement (absent from Mono): the kind of store a
// PrincipalContext names. The stand-in has one store, the XML directory file.
namespace System.DirectoryServices.AccountManagement
{
    /// <summary>
    /// The kind of store a <see cref="PrincipalContext"/> connects to. Only the domain kind is
    /// used; it stands for the XML directory file.
    /// </summary>
    public enum ContextType
    {
        /// <summary>A domain; here, the stand-in directory file.</summary>
        Domain = 1,
    }
}
