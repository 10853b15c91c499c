// Test scaffolding for Mono, which has no WPF: an assembly named like the framework's PresentationCore that only
// declares the names part 001's non-visual classes use in fields and signatures (ISelectionService takes a
// UIElement, the item view models keep drag and mouse commands, SelectionService focuses a UIElement), and those of
// 003's channel mapping (the tree nodes' images, the wait cursor, the menu handlers' RoutedEventArgs), so that Mono
// can load and compile those classes in the tests. It holds no WPF behaviour and is copied only beside the tests;
// on Windows the framework's own PresentationCore is loaded from the GAC instead.
using System.Reflection;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Windows
{
    public interface IInputElement
    {
    }

    public class UIElement : IInputElement
    {
    }

    public class DragEventArgs
    {
    }

    public class RoutedEventArgs
    {
    }
}

namespace System.Windows.Input
{
    public class MouseEventArgs
    {
    }

    public static class Keyboard
    {
        public static IInputElement Focus(IInputElement element) => throw new NotSupportedException("No WPF under Mono.");
    }

    public class Cursor
    {
    }

    public static class Cursors
    {
        public static Cursor Wait => null;
    }

    public static class Mouse
    {
        public static Cursor OverrideCursor { get; set; }
    }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapImage
    {
        public BitmapImage(Uri uriSource)
        {
        }
    }
}
