/*
 * Settable visibility flag, also inherited by IGroupItem.
 */
namespace Bravinex.Communicator.Infrastructure.Model.Abstract
{
    public interface IVisible
    {
        bool IsVisible { get; set; }
    }
}
