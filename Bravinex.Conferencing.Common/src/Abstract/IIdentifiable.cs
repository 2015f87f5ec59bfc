namespace Bravinex.Conferencing.Common.Abstract
{
    /// <summary>
    /// Implemented by objects that expose an identifier of type T; the messenger's shared
    /// collections take them as their own identifiable items.
    /// </summary>
    public interface IIdentifiable<T> : Bravinex.Communicator.Shared.Abstract.IIdentifiable<T>
    {
        /// <summary>
        /// Grab the identifier pointing to self
        /// </summary>
        /// <returns>Identifier.</returns>
        new T Id { get; }
    }
}
