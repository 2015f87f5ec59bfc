/*
 * Typed lookup of Prism navigation parameters that treats a null parameter as missing and returns
 * false.
 */
using Prism.Regions;

namespace Bravinex.Communicator.Infrastructure.Extensions
{
    public static class NavigationContextExtensions
    {
        public static bool TryGetParameter<T>(this NavigationContext navigationContext, string parameterName, out T value) where T : class
        {
            value = null;
            if (navigationContext.Parameters[parameterName] != null)
            {
                // A present value of another type makes this cast throw InvalidCastException
                // rather than return false.
                value = (T) navigationContext.Parameters[parameterName];
                return true;
            }
            return false;
        }
    }
}
