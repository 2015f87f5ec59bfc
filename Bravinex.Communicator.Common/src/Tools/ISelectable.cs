/*
 * Contract for items that carry a settable selection flag.
 */
namespace Bravinex.Communicator.Common.Tools
{
    public interface ISelectable
    {
        bool IsSelected { get; set; }
    }
}
