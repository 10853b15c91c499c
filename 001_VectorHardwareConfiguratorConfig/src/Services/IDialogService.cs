/*
 * Declares the file and message dialogs that the view layer calls. Each call returns a tuple that
 * pairs a nullable result with either the chosen file name or the pressed CloseOptions answer.
 */
using Microsoft.Win32;
using System.Windows;
using Vector.HardwareConfigurator.ConfigurationInterface.Dialog;
using Vector.HardwareConfigurator.ConfigurationInterface.Help;
using Vector.HardwareConfigurator.ConfigurationInterface.Utils;
using Vector.HardwareConfigurator.ConfigurationInterface.View;
using CloseOptions = Vector.HardwareConfigurator.ConfigurationInterface.Dialog.CloseOptions;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Services
{
    /// <summary>
    /// ShowPopUp defaults to a single OK button with no title, symbol or help link. The error and
    /// info variants take only the message text.
    /// </summary>
    public interface IDialogService
    {
        (bool? result, string filename) ShowOpenFileDialog(string filter);

        (bool? result, string filename) ShowSaveFileDialog(string filter, string path);

        (bool? result, CloseOptions answer) ShowPopUp(string output, ButtonOptions option = ButtonOptions.OK, string title = null, string SymbolName = null, HelpReference.URL? helpURL = null);

        (bool? result, CloseOptions answer) ShowErrorPopUp(string output);

        (bool? result, CloseOptions answer) ShowInfoPopUp(string output);
    }
}
