using ActiproSoftware.Windows.Controls.Editors;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Vector.HardwareConfigurator.ConfigurationInterface.Utils;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Resource.Template
{
    public partial class RenameTextBoxTemplate : ResourceDictionary
    {
        public RenameTextBoxTemplate()
        {
            this.InitializeComponent();
        }

        // out of the method as to not always redeclare the expression
        private static readonly Regex kNameRegex =
            new Regex(Configuration.MASK_NAME);

        /// <summary>
        /// Enter keeps the text only if the whole text matches the name mask. Otherwise it reloads
        /// the bound value. In both cases focus leaves the box. Escape always discards the edit.
        /// </summary>
        private void RenameTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            MaskedTextBox textBox;

            // Check if Textbox is correct reference
            if ((textBox = sender as MaskedTextBox) == null)
                return;

            // Textbox is used to change name of given object
            if (e.Key == Key.Return)
            {
                // Check new name. if valid -> save gridview, else go back to last valid name.
                if (IsValid(textBox.Text))
                {
                    MoveFocusToParent(textBox);
                }
                else
                {
                    ResetValue(textBox);
                    MoveFocusToParent(textBox);
                }

                e.Handled = true;
            }
            // Textbox is used to change name of given object
            else if (e.Key == Key.Escape)
            {
                ResetValue(textBox);
                MoveFocusToParent(textBox);
                e.Handled = true;
            }
        }

        /// <summary>
        /// The match must span the whole string. For example, "1Port" gives the match "Port", whose
        /// length is 4, not 5. An empty string passes because a failed match has length 0.
        /// </summary>
        private bool IsValid(string s)
        {
            return (kNameRegex.Match(s).Length == s.Length);
        }

        /// <summary>
        /// Reloads the source value into Text and overwrites the typed text. Without a Text binding
        /// nothing changes.
        /// </summary>
        private void ResetValue(MaskedTextBox textbox)
        {
            // the following line gets the BindingExpression for our TextProperty in the given Textbox and reloads its current value
            var bindingExpression = textbox.GetBindingExpression(TextBox.TextProperty);
            bindingExpression?.UpdateTarget();
        }

        /// <summary>
        /// Walks up logical parents to the first focusable element and makes it the focused element
        /// of the box's focus scope. If no parent is focusable, that focused element is cleared.
        /// </summary>
        private void MoveFocusToParent(TextBox textBox)
        {
            var FE = (FrameworkElement)textBox.Parent;
            while (FE != null && FE != null && !FE.Focusable)
            {
                FE = (FrameworkElement)FE.Parent;
            }

            DependencyObject scope = FocusManager.GetFocusScope(textBox);
            FocusManager.SetFocusedElement(scope, (IInputElement)FE);
        }

        /// <summary>
        /// While the box has keyboard focus, mouse moves are marked handled so that enclosing
        /// elements do not act on them during text selection.
        /// </summary>
        private void RenameTextBox_MouseMove(object sender, MouseEventArgs e)
        {
            MaskedTextBox textBox;
            // Check mouse move event only for selected text inside textbox. Textbox as grid element doesn't need this feature
            if ((textBox = sender as MaskedTextBox) != null && textBox.IsKeyboardFocused)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Leaving the box with invalid text restores the bound value, the same as Escape.
        /// </summary>
        private void MaskedTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            MaskedTextBox textBox;
            if ((textBox = sender as MaskedTextBox) == null)
                return;
            
            if (!IsValid(textBox.Text))
            {
                ResetValue(textBox);
            }
        }
    }
}
