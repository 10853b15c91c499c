// Stand-in for the third-party Actipro WPF control library (ActiproSoftware.Windows.Controls.Editors), not that library:
// the masked text box is a plain WPF text box; part 001 checks its names against its own mask itself.
namespace ActiproSoftware.Windows.Controls.Editors
{
   /// <summary>
   /// A text box for masked input; here a plain <see cref="System.Windows.Controls.TextBox"/>.
   /// </summary>
   public class MaskedTextBox : System.Windows.Controls.TextBox
   {
   }
}
