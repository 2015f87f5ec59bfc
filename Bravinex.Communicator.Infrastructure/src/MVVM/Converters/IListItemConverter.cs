namespace Bravinex.Communicator.Infrastructure.MVVM.Converters
{
    /// <summary>
    /// Represents a interface that enables conversion between objects. Each object can be produced from another with the convert method.
    /// </summary>
    public interface IListItemConverter
    {
        /// <summary>
        /// Called to create a target items from the list item provided as an argument.
        /// </summary>
        /// <param name="masterListItem"></param>
        /// <returns></returns>
        object Convert(object masterListItem);

        /// <summary>
        /// Called to create a master item from the target list item provided as an arugment.
        /// </summary>
        /// <param name="targetListItem"></param>
        /// <returns></returns>
        object ConvertBack(object targetListItem);
    }
}
