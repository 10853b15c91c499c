/*
 * Opens file and message dialogs, each one modal to the window that the owner delegate returns at
 * the moment of the call. The open and save dialogs return the nullable ShowDialog result together
 * with the chosen file name. The pop-up methods return that result together with the PopUp's
 * Answer. The error and info variants only fix the buttons, title and symbol they pass to
 * ShowPopUp.
 */
using System;
using Microsoft.Win32;
using System.IO;
using System.Windows;
using Vector.HardwareConfigurator.ConfigurationInterface.Dialog;
using Vector.HardwareConfigurator.ConfigurationInterface.Help;
using Vector.HardwareConfigurator.ConfigurationInterface.Properties;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Services
{
    public class DialogService : IDialogService
    {
        /// <summary>
        /// This delegate is evaluated on every dialog call rather than once, so the owner window
        /// can change after construction.
        /// </summary>
        private Func<Window> mOwner;

        public DialogService(Func<Window> owner)
        {
            mOwner = owner;
        }

        public (bool? result, string filename) ShowOpenFileDialog(string filter)
        {
            OpenFileDialog dlg = new OpenFileDialog()
            {
                Filter = filter
            };

            return (dlg.ShowDialog(mOwner()), dlg.FileName);
        }

        public (bool? result, string filename) ShowSaveFileDialog(string filter, string path)
        {
            // Only the file-name part of path is preset in the dialog; its directory is not passed
            // on.
            string fileName = Path.GetFileName(path);
            SaveFileDialog dlg = new SaveFileDialog()
            {
                Filter = filter,
                FileName = fileName
            };

            return (dlg.ShowDialog(mOwner()), dlg.FileName);
        }

        public (bool? result, CloseOptions answer) ShowPopUp(string output, ButtonOptions option, string title = null, string SymbolName = null, HelpReference.URL? helpURL = null)
        {
            // Answer is read after Close, so it must still hold the choice once the window is
            // closed.
            PopUp dialog = new PopUp(output, option, mOwner(), title, SymbolName, helpURL);
            bool? result = dialog.ShowDialog();
            dialog.Close();
            return (result, dialog.Answer);
        }

        public (bool? result, CloseOptions answer) ShowErrorPopUp(string output)
        {
            return ShowPopUp(output, ButtonOptions.OK, Resources.Error, "Warning_32.png");
        }

        public (bool? result, CloseOptions answer) ShowInfoPopUp(string output)
        {
            return ShowPopUp(output, ButtonOptions.OK, Resources.Info);
        }
    }
}
