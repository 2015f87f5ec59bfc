/*
 * Mail retrieval protocol choice: POP3 (0) or IMAP (1).
 */
namespace Bravinex.Communicator.Common.DTO
{
    public enum EMailProtocol
    {
        POP3,
        IMAP
    }
}
