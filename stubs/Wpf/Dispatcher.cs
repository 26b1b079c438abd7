// Stand-in for WPF's System.Windows.Threading.Dispatcher (WindowsBase), compiled into the library only off Windows:
// Mono's Dispatcher.BeginInvoke(Delegate, params object[]) throws NotImplementedException. With no GUI message loop
// here, BeginInvoke runs the delegate on the thread pool.
namespace System.Windows.Threading
{
    using System.Threading.Tasks;

    /// <summary>
    /// Runs delegates asynchronously.
    /// </summary>
    public class Dispatcher
    {
        [ThreadStatic]
        private static Dispatcher currentDispatcher;

        /// <summary>
        /// The dispatcher of the calling thread.
        /// </summary>
        public static Dispatcher CurrentDispatcher => currentDispatcher ?? (currentDispatcher = new Dispatcher());

        /// <summary>
        /// Runs the delegate with those arguments asynchronously.
        /// </summary>
        public Task BeginInvoke(Delegate method, params object[] args)
        {
            return Task.Run(() => method.DynamicInvoke(args));
        }
    }
}
