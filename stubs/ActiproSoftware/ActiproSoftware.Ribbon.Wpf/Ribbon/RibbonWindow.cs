// Stand-in for the third-party Actipro WPF control library (ActiproSoftware.Windows.Controls.Ribbon), not that library:
// the ribbon window is a plain WPF window here.
namespace ActiproSoftware.Windows.Controls.Ribbon
{
   /// <summary>
   /// A window that hosts a ribbon; here a plain <see cref="System.Windows.Window"/>.
   /// </summary>
   public class RibbonWindow : System.Windows.Window
   {
   }
}
