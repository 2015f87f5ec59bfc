namespace Bravinex.Communicator.Common.SharedModel
{
    /// <summary>
    /// Progress of a recipient on a statement, ending at Signed; a hidden signature is left out
    /// of the recipient's statement lists.
    /// </summary>
    public enum SignatureStatus
    {
        Created,
        Recieved,
        Signed,
        Hide
    }
}
