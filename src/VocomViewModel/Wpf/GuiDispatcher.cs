namespace VocomViewModel.Wpf
{
    using System.Windows.Threading;

    /// <summary>
    /// The dispatcher of the GUI thread.
    /// </summary>
    public static class GuiDispatcher
    {
        /// <summary>
        /// The GUI thread's dispatcher; the application sets it, by default it is the dispatcher of the thread that first uses this class.
        /// </summary>
        public static Dispatcher Dispatcher { get; set; } = Dispatcher.CurrentDispatcher;
    }
}
