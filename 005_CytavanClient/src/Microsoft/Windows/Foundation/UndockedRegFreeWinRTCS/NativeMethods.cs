/*
 * Declares a P/Invoke into Microsoft.WindowsAppRuntime.dll that makes sure the Windows App Runtime
 * is loaded and returns an int status.
 */
namespace Microsoft.Windows.Foundation.UndockedRegFreeWinRTCS
{
    using global::System;
    using global::System.Diagnostics.CodeAnalysis;
    using global::System.Runtime.InteropServices;

    [SuppressMessage("Style", "CA1060:Move pinvokes to native methods class", Justification = "This is the native methods class but is NOT a public API.")]
    internal static class NativeMethods
    {
        /// <summary>
        /// ExactSpelling binds to this exact export name, without trying A or W suffixed variants.
        /// </summary>
        [DllImport("Microsoft.WindowsAppRuntime.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
        internal static extern int WindowsAppRuntime_EnsureIsLoaded();
    }
}
