// Test scaffolding for Mono, which has no WPF: an assembly named like the framework's PresentationFramework that
// only declares the names part 001's non-visual classes use in fields and method bodies (Network keeps a collection
// of MenuItem, DialogService a Window factory, MainViewModel shuts the Application down), so that Mono can load and
// compile those classes in the tests. It holds no WPF behaviour and is copied only beside the tests; on Windows
// the framework's own PresentationFramework is loaded from the GAC instead.
using System.Reflection;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Windows.Controls
{
    public class MenuItem
    {
    }
}

namespace System.Windows
{
    public class Window
    {
    }

    public class Application
    {
        public static Application Current => null;

        public void Shutdown() => throw new NotSupportedException("No WPF under Mono.");
    }
}
