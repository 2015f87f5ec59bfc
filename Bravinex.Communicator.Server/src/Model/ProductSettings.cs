/*
 * Holds the product name as a constant, which is compiled into the code that uses it.
 */
namespace Bravinex.Communicator.Server.Model
{
    public static class ProductSettings
    {
        public const string Name = "Bravinex Communicator";
    }
}
