/*
 * Supplies a view's header text through a single Get call.
 */
namespace Bravinex.Communicator.Infrastructure.Model.Abstract
{
    public interface IViewHeader
    {
        string Get();
    }
}
