namespace Bravinex.Conferencing.Common.Abstract
{
    /// <summary>
    /// Implemented by objects that expose an identifier of type T.
    /// </summary>
    public interface IIdentifiable<T>
    {
        /// <summary>
        /// Grab the identifier pointing to self
        /// </summary>
        /// <returns>Identifier.</returns>
        T Id { get; }
    }
}
