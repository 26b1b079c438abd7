namespace VocomInterface
{
    using System;
    using System.Runtime.InteropServices;
    using System.Text;

    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    internal delegate int TextOut(StringBuilder buffer, int size);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    internal delegate int NameCall(string name);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    internal delegate int NameValueCall(string name, string value);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    internal delegate int NameTextOut(string name, StringBuilder buffer, int size);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    internal delegate int NameValueTextOut(string name, string value, StringBuilder buffer, int size);

    /// <summary>
    /// One native DLL loaded through kernel32, whose exports are bound to delegates.
    /// </summary>
    internal class NativeLibrary
    {
        /// <summary>
        /// Size of the text buffers handed to the exports.
        /// </summary>
        internal const int BufferSize = 65536;

        [DllImport("kernel32", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern IntPtr LoadLibrary(string fileName);

        [DllImport("kernel32", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        private static extern IntPtr GetProcAddress(IntPtr module, string procName);

        private readonly IntPtr module;

        /// <summary>
        /// True while the DLL and every export bound so far were found.
        /// </summary>
        internal bool Loaded { get; private set; }

        internal NativeLibrary(string fileName)
        {
            module = LoadLibrary(fileName);
            Loaded = module != IntPtr.Zero;
        }

        /// <summary>
        /// Binds the export of that name; null (and not loaded) when it is missing.
        /// </summary>
        internal T Bind<T>(string name) where T : class
        {
            var address = Loaded ? GetProcAddress(module, name) : IntPtr.Zero;
            Loaded = address != IntPtr.Zero;

            return Loaded ? Marshal.GetDelegateForFunctionPointer<T>(address) : null;
        }

        internal static StringBuilder NewBuffer()
        {
            return new StringBuilder(BufferSize);
        }
    }
}
