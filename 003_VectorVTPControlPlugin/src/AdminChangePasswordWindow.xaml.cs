namespace Vector.VTP.ControlPlugin
{
    using System.Windows;

    using Vector.VTP.ControlPlugin.ViewModels;

    /// <summary>
    /// The dialog that changes the device's admin password, shown through the plug-in's window
    /// service so that it is owned by the host window. The password boxes hand their text to the
    /// view model, since a password box cannot be bound.
    /// </summary>
    public partial class AdminChangePasswordWindow : Window, IAdminPasswordChangeWindowService
    {
        public AdminChangePasswordWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Closes as soon as the view model sets its dialog result (password changed, or cancel).
        /// </summary>
        public bool? ShowDialog(AdminChangePasswordViewModel dataContext)
        {
            return ControlPlugin.ShowDialogUntilResult(this, dataContext, () => dataContext.DialogResult);
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            var viewModel = (AdminChangePasswordViewModel)DataContext;
            viewModel.PreviousPassword = PreviousPasswordBox.Password;
            viewModel.NewPassword = NewPasswordBox.Password;
            viewModel.ConfirmPassword = ConfirmPasswordBox.Password;
        }
    }
}
