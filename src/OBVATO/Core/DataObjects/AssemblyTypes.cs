using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The concrete classes of an assembly that derive from or implement a type, for the scans that
    /// register the program's parts (CoreInitializer, SchemaFactory). A type that can't be loaded on
    /// this machine (a screen class whose WPF base is absent under Mono) is skipped.
    /// </summary>
    internal static class AssemblyTypes
    {
        public static IEnumerable<Type> ConcreteClassesOf(Type baseType, Assembly assembly)
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(x => x != null).ToArray();
            }
            return types.Where(type => IsConcreteClassOf(baseType, type));
        }

        private static bool IsConcreteClassOf(Type baseType, Type type)
        {
            try
            {
                return type.IsClass && !type.IsAbstract && !type.ContainsGenericParameters && baseType.IsAssignableFrom(type);
            }
            catch (TypeLoadException)
            {
                return false;
            }
        }
    }
}
