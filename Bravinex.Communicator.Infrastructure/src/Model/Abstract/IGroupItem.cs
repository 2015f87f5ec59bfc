/*
 * Lets list items be grouped, sorted by a string value, shown or hidden and selected.
 */
using Bravinex.Communicator.Common.Tools;
namespace Bravinex.Communicator.Infrastructure.Model.Abstract
{
    public interface IGroupItem : IVisible, ISelectable
    {
        string GroupName { get; set; }
        string SortValue { get; set; }
    }
}
