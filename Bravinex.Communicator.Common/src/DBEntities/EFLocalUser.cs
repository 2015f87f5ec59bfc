/*
 * EFUser subtype that adds only a Password property.
 */
namespace Bravinex.Communicator.Common.DBEntities
{
    public class EFLocalUser : EFUser
    {
        public string Password { get; set; }
    }
}
