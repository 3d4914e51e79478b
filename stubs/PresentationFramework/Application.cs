// Stand-in for WPF's System.Windows.Application (PresentationFramework), for runs under Mono only: the
// application that is current, read by the program's dispatcher wrapper (JCUIDispatcher). No WPF application runs
// under Mono, so none is current there and the wrapper takes the calling thread's dispatcher.
namespace System.Windows
{
    public class Application : global::System.Windows.DependencyObject
    {
        /// <summary>
        /// The application made first is the current one.
        /// </summary>
        public Application()
        {
            if (Current == null)
                Current = this;
        }

        public static Application Current { get; private set; }
    }
}
