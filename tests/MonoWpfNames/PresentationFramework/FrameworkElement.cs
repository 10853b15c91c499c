// Test scaffolding for Mono, which has no WPF: the names part 003's ControlPlugin uses in the signatures of the
// host and window-service members it implements (ShowMessage's MessageBoxButton and MessageBoxImage) and in the host's View (its FrameworkElement), so that Mono can load
// ControlPlugin in the tests. No WPF behaviour; on Windows the framework's PresentationFramework is loaded instead.
namespace System.Windows
{
    public class FrameworkElement
    {
    }

    public enum MessageBoxButton
    {
        OK
    }

    public enum MessageBoxImage
    {
        None
    }
}
