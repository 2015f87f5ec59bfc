// Stand-in for the Aqua library (not served): how types travel by name.
using System;
using System.Linq;
using System.Reflection;

namespace Aqua.Dynamic
{
    /// <summary>
    /// Names types for the wire and resolves those names again. Types of mscorlib travel by full
    /// name, all others by assembly-qualified name; an assembly that is already loaded is used
    /// whatever its version.
    /// </summary>
    internal static class TypeNames
    {
        /// <summary>
        /// The wire name of <paramref name="type"/>.
        /// </summary>
        public static string GetName(Type type)
        {
            return type.Assembly == typeof(object).Assembly ? type.FullName : type.AssemblyQualifiedName;
        }

        /// <summary>
        /// Resolves a wire name; null gives null and an unknown name throws.
        /// </summary>
        public static Type Resolve(string name)
        {
            if (name == null)
            {
                return null;
            }

            return TryResolve(name) ?? throw new TypeLoadException("Type '" + name + "' cannot be resolved.");
        }

        /// <summary>
        /// Resolves a wire name; null or an unknown name gives null.
        /// </summary>
        public static Type TryResolve(string name)
        {
            return name == null ? null : Type.GetType(name, LoadAssembly, LoadType, false);
        }

        private static Type LoadType(Assembly assembly, string name, bool ignoreCase)
        {
            // Given explicitly: Mono's Type.GetType needs it whenever an assembly resolver is given.
            return assembly != null ? assembly.GetType(name, false, ignoreCase) : Type.GetType(name, false, ignoreCase);
        }

        private static Assembly LoadAssembly(AssemblyName name)
        {
            var loaded = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault((a) => a.GetName().Name == name.Name);
            if (loaded != null)
            {
                return loaded;
            }

            try
            {
                return Assembly.Load(name);
            }
            catch (System.IO.IOException)
            {
                return null;
            }
        }
    }
}
