/*
 * Marks objects needing a separate Initialize call after construction.
 */
namespace Bravinex.Communicator.Infrastructure.Model.Abstract
{
    public interface IInitializable
    {
        void Initialize();
    }
}
