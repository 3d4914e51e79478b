using System.Threading.Tasks;

namespace OBVATO.Utilities.Extensions
{
    public static class TaskFactoryExtension
    {
        /// <summary>
        /// A task that completes after the given number of milliseconds, to chain work after a
        /// pause.
        /// </summary>
        public static Task Delay(this TaskFactory factory, int milliseconds)
        {
            return Task.Delay(milliseconds);
        }
    }
}
