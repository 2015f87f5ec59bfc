/*
 * Internal EFMessage subtype with no members, only a distinct type.
 */
namespace Bravinex.Communicator.Common.DBEntities
{
    internal class EFSystemMessage : EFMessage
    {
        public EFSystemMessage()
        {
        }
    }
}
