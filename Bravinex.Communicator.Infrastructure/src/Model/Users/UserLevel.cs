namespace Bravinex.Communicator.Infrastructure.Model.Users
{
    /// <summary>
    /// The values are implicit (Lower 0, Same 1, Higher 2), so inserting a member shifts the ones
    /// after it. Manager, SameManager and Subordinate are values of their own rather than other
    /// names for Higher, Same and Lower, because UserDetailsVM walks Enum.GetValues, which lists
    /// an alias twice.
    /// </summary>
    public enum UserLevel
    {
        Lower,
        Same,
        Higher,
        /// <summary>
        /// The user's manager (the user's ManagerId).
        /// </summary>
        Manager,
        /// <summary>
        /// Other users with the same manager.
        /// </summary>
        SameManager,
        /// <summary>
        /// Users whose manager is the user.
        /// </summary>
        Subordinate
    }
}
