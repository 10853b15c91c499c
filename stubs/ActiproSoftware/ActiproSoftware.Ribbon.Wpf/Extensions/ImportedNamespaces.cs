// Stand-in for the third-party Actipro WPF control library, not that library:
// part 001 imports the namespaces ActiproSoftware.Windows.Media and ActiproSoftware.Windows.Controls.Docking
// but uses no type from them; these empty markers only let those imports resolve.
namespace ActiproSoftware.Windows.Media
{
   internal static class NamespaceMarker
   {
   }
}

namespace ActiproSoftware.Windows.Controls.Docking
{
   internal static class NamespaceMarker
   {
   }
}
