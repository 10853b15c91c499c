using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;

namespace Vector.VTP.ControlPlugin.Services
{
    /// <summary>
    /// This class sets the parent process window to an owner of the given window.
    /// </summary>
    public class ProcessWindowService : Window
    {
        /// <summary>
        /// Win32 index that, for a top-level window, sets its owner window rather than a parent.
        /// </summary>
        private const int GWLP_HWNDPARENT = -8;

        /// <summary>
        /// Gets the process instance from which is required to transfer its root window to the new owner.
        /// </summary>
        private Process Process { get; }

        public ProcessWindowService(ProcessStartInfo processStartInfo)
        {
            Process = new Process
            {
                StartInfo = processStartInfo,
                EnableRaisingEvents = true
            };

            // Subscribed before Start, with EnableRaisingEvents already set, so even a quick exit
            // closes this window.
            Process.Exited += OnExited;
            Process.Start();

            ShowInTaskbar = false;
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            // WPF requires WindowStyle.None when AllowsTransparency is true. Together with zero
            // size and opacity, this keeps the owner window invisible.
            AllowsTransparency = true;
            Opacity = 0;
            Width = 0;
            Height = 0;

            // Neither handle exists yet, so SetOwner runs later, once the dispatcher processes
            // Input-priority work.
            Dispatcher.BeginInvoke(new Action(SetOwner), DispatcherPriority.Input);
        }

        // C# interoperation: Uses these methods for getting access to it:
        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        private static extern int SetWindowLong32(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtr")]
        private static extern IntPtr SetWindowLong64(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

        /// <summary>
        /// Service method to set the value at a specified index for the window indicated by the handle, using the function matching the process bitness.
        /// </summary>
        /// <param name="hWnd">Handle to the window.</param>
        /// <param name="nIndex">Index of the window-specific value to set.</param>
        /// <param name="dwNewLong">The replacement value.</param>
        /// <returns>The previous value at the given index.</returns>
        public static IntPtr SetWindowLong(IntPtr hWnd, int nIndex, IntPtr dwNewLong)
        {
            // user32 exports SetWindowLongPtr only to 64-bit processes. A 32-bit process calls
            // SetWindowLong with the value truncated to 32 bits.
            if (IntPtr.Size == 8)
            {
                return SetWindowLong64(hWnd, nIndex, dwNewLong);
            }

            return new IntPtr(SetWindowLong32(hWnd, nIndex, dwNewLong.ToInt32()));
        }

        /// <summary>
        /// Sets the window handle of the window that is going to be owned.
        /// </summary>
        protected void SetOwner()
        {
            var windowHandle = new WindowInteropHelper(this).Handle;
            var processHandle = Process.MainWindowHandle;

            if (windowHandle == IntPtr.Zero || processHandle == IntPtr.Zero)
            {
                // wait until window is loaded
                Dispatcher.BeginInvoke(new Action(SetOwner), DispatcherPriority.Input);
                return;
            }

            // Makes this window the owner of the process's main window, which then stays above it.
            SetWindowLong(processHandle, GWLP_HWNDPARENT, windowHandle);
        }

        /// <summary>
        /// Removes the exited event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnClosed(EventArgs e)
        {
            Process.Exited -= OnExited;
            base.OnClosed(e);
        }

        /// <summary>
        /// Closes the window when the exited event is triggered.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The event data.</param>
        public void OnExited(object sender, EventArgs e)
        {
            // Exited is raised on a thread-pool thread, so Close is marshalled to the window's
            // dispatcher.
            Dispatcher.BeginInvoke(new Action(Close));
        }
    }
}
