namespace Bravinex.Communicator.Infrastructure.Model.Users
{
    /// <summary>
    /// The values are implicit (Lower 0, Same 1, Higher 2), so inserting a member shifts the ones
    /// after it.
    /// </summary>
    public enum UserLevel
    {
        Lower,
        Same,
        Higher
    }
}
