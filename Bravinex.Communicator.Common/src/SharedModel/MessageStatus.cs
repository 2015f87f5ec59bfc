namespace Bravinex.Communicator.Common.SharedModel
{
    /// <summary>
    /// Order follows delivery progress, from local creation to read by all recipients.
    /// </summary>
    public enum MessageStatus
    {
        Created,        //created in local side
        Sended,         //server recived message
        ReceivedBySome, //message recived by some users
        ReceivedByAll,  //message recived by all users
        ReadedBySome,   //message reaed by some users
        ReadedByAll     //message readed by all users
    }
}
