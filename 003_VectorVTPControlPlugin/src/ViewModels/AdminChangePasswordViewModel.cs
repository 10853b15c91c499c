using System;
using System.Text.RegularExpressions;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using CommonServiceLocator;
using Vector.VTP.ControlPlugin.Properties;
using Vector.VTP.ControlPlugin.Services;

namespace Vector.VTP.ControlPlugin.ViewModels
{
    /// <summary>
    /// View model of the dialog that changes the device's admin password. The dialog closes when
    /// <see cref="DialogResult"/> is set: true once the device has taken the new password, false
    /// on cancel.
    /// </summary>
    public class AdminChangePasswordViewModel : ViewModelBase
    {
        /// <summary>
        /// The characters a password may consist of.
        /// </summary>
        private static readonly Regex sValidPassword = new Regex(@"^[A-Za-z0-9\-_@#&]+$");

        private readonly IPlatformManagerService mPlatformManagerService;
        private string mPreviousPassword = string.Empty;
        private string mNewPassword = string.Empty;
        private string mConfirmPassword = string.Empty;
        private bool mChangingPassword;
        private bool? mDialogResult;

        /// <summary>
        /// Resolves the platform manager service from the service locator.
        /// </summary>
        public AdminChangePasswordViewModel()
        {
            mPlatformManagerService = ServiceLocator.Current.GetInstance<IPlatformManagerService>();

            ChangePasswordCommand = new RelayCommand(ChangePassword, () => !mChangingPassword);
            CancelCommand = new RelayCommand(() => DialogResult = false);
        }

        /// <summary>
        /// Gets or sets the current password; empty while the device has none.
        /// </summary>
        public string PreviousPassword
        {
            get { return mPreviousPassword; }
            set { mPreviousPassword = value ?? string.Empty; RaisePropertyChanged("PreviousPassword"); }
        }

        public string NewPassword
        {
            get { return mNewPassword; }
            set { mNewPassword = value ?? string.Empty; RaisePropertyChanged("NewPassword"); }
        }

        public string ConfirmPassword
        {
            get { return mConfirmPassword; }
            set { mConfirmPassword = value ?? string.Empty; RaisePropertyChanged("ConfirmPassword"); }
        }

        /// <summary>
        /// Gets the result the dialog closes with; null while it is open.
        /// </summary>
        public bool? DialogResult
        {
            get { return mDialogResult; }
            private set { mDialogResult = value; RaisePropertyChanged("DialogResult"); }
        }

        public int ButtonWidth
        {
            get { return ControlResizeForLocaleService.Instance.ButtonWidth; }
        }

        public RelayCommand ChangePasswordCommand { get; private set; }

        public RelayCommand CancelCommand { get; private set; }

        /// <summary>
        /// Checks the new password and its confirmation, then asks the device to change the
        /// password. A refused change leaves the dialog open.
        /// </summary>
        private void ChangePassword()
        {
            if (NewPassword != ConfirmPassword)
            {
                ShowMessage(Resources.MessageBoxAdminConfigInvalidPasswordConfirmationTitle, Resources.MessageBoxAdminConfigInvalidPasswordConfirmationContent);
                return;
            }

            if (!sValidPassword.IsMatch(NewPassword))
            {
                ShowMessage(Resources.MessageBoxAdminConfigPasswordInvalidTitle, Resources.MessageBoxAdminConfigPasswordInvalidContent);
                return;
            }

            SetChangingPassword(true);
            mPlatformManagerService.ChangeAdminPassword(PreviousPassword, NewPassword, status =>
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    SetChangingPassword(false);
                    if (status == (int)VResults.OK)
                    {
                        DialogResult = true;
                    }
                    else
                    {
                        ShowMessage(Resources.MessageBoxWrongPasswordTitle, Resources.MessageBoxWrongPasswordContent);
                    }
                });
            });
        }

        private void SetChangingPassword(bool changing)
        {
            mChangingPassword = changing;
            ChangePasswordCommand.RaiseCanExecuteChanged();
        }

        private static void ShowMessage(string caption, string text)
        {
            ServiceLocator.Current.GetInstance<IWindowService>().ShowMessage(caption, text, MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }
    }
}
