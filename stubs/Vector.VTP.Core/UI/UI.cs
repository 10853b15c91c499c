// Stand-in for the host tool platform's UI helpers (Vector.VTP.Core.UI, Vector.VTP.Core.UI.ViewModels); not the host.
namespace Vector.VTP.Core.UI
{
    using System;
    using System.Net;
    using System.Net.Sockets;

    public static class DialogHelper
    {
        /// <summary>
        /// True once UseSetWindowPosForTopmostWindows was called.
        /// </summary>
        public static bool SetWindowPosForTopmostWindows { get; private set; }

        /// <summary>
        /// Dialogs opened from now on are kept above topmost host windows.
        /// </summary>
        public static void UseSetWindowPosForTopmostWindows()
        {
            SetWindowPosForTopmostWindows = true;
        }

        /// <summary>
        /// True for an IPv4 address in dotted form with four parts (e.g. 192.168.0.1).
        /// </summary>
        public static bool IsIpAddress(string text)
        {
            IPAddress address;
            return !string.IsNullOrEmpty(text) && text.Split('.').Length == 4
                && IPAddress.TryParse(text, out address) && address.AddressFamily == AddressFamily.InterNetwork;
        }
    }

    /// <summary>
    /// A native window handle as the owner of Windows Forms dialogs and message boxes.
    /// </summary>
    public class ParentWindow : System.Windows.Forms.IWin32Window
    {
        public ParentWindow(IntPtr handle)
        {
            Handle = handle;
        }

        public IntPtr Handle { get; private set; }
    }
}

namespace Vector.VTP.Core.UI.ViewModels
{
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using GalaSoft.MvvmLight;

    /// <summary>
    /// View model base with setters that raise change notification only on a change.
    /// </summary>
    public class ViewModelBaseEx : ViewModelBase
    {
        /// <summary>
        /// Sets the field and raises PropertyChanged for the calling property when the value differs.
        /// </summary>
        protected bool SetStructProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null) where T : struct
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            RaisePropertyChanged(propertyName);
            return true;
        }
    }
}
