namespace Bravinex.Communicator.Common.SharedModel
{
    /// <summary>
    /// Progress of a recipient on a statement, ending at Signed.
    /// </summary>
    public enum SignatureStatus
    {
        Created,
        Recieved,
        Signed
    }
}
