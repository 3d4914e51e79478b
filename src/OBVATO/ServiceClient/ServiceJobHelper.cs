using OBVATO.Core.DataObjects;

namespace OBVATO.ServiceClient
{
    /// <summary>
    /// Gives the jobs started from a logged-in context their own context: a copy of it with its
    /// own storage connection (Context.Clone), made each time a job asks for one. Without it, jobs
    /// share the logged-in context itself.
    /// </summary>
    public static class ServiceJobHelper
    {
        public static void SetJobContextCreator(Context context)
        {
            context.SetJobContextCreator(() => context.Clone());
        }
    }
}
