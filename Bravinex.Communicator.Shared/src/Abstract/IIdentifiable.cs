namespace Bravinex.Communicator.Shared.Abstract
{
    /// <summary>
    /// Interface that defines an identifiable entity
    /// </summary>
    /// <typeparam name="T">The id type of the entity.</typeparam>
    public interface IIdentifiable<T>
    {
        /// <summary>
        /// Gets the identifier of an entity.
        /// </summary>
        T Id { get; }
    }
}
