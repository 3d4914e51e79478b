using System;
using System.Linq;
using System.Reflection;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Runs once the Register method of every IRegister class of the program (derived creators,
    /// data access registers, event subscribers...), before the first object or factory is used.
    /// </summary>
    public static class CoreInitializer
    {
        private static readonly object s_lock = new object();
        private static volatile bool s_isInitialized;

        public static bool IsInitiazed
        {
            get { return s_isInitialized; }
        }

        public static void Intialize()
        {
            lock (s_lock)
            {
                if (s_isInitialized)
                    return;
                // Set first: a Register that builds an object or a collection comes back here.
                s_isInitialized = true;

                Logger log = Logger.GetLogger("OBVATO.Core.DataObjects.CoreInitializer");
                foreach (Type type in AssemblyTypes.ConcreteClassesOf(typeof(IRegister), typeof(CoreInitializer).Assembly))
                {
                    try
                    {
                        if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                            continue;
                        ((IRegister)Activator.CreateInstance(type, true)).Register();
                    }
                    catch (Exception e)
                    {
                        log.Error(e);
                    }
                }
            }
        }
    }
}
