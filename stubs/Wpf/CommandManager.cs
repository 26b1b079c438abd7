// Stand-in for WPF's System.Windows.Input.CommandManager (PresentationCore), compiled into the library only off Windows,
// where Mono has no PresentationCore.
namespace System.Windows.Input
{
    /// <summary>
    /// Tells the commands to query again whether they can execute.
    /// </summary>
    public static class CommandManager
    {
        public static event EventHandler RequerySuggested;

        /// <summary>
        /// Raises <see cref="RequerySuggested"/>.
        /// </summary>
        public static void InvalidateRequerySuggested()
        {
            RequerySuggested?.Invoke(null, EventArgs.Empty);
        }
    }
}
