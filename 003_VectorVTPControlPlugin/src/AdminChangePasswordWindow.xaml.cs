namespace Vector.VTP.ControlPlugin
{
    using System.ComponentModel;
    using System.Windows;

    using CommonServiceLocator;

    using Vector.VTP.ControlPlugin.Services;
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
            DataContext = dataContext;
            PropertyChangedEventHandler closeOnResult = (sender, e) =>
            {
                if (e.PropertyName == nameof(AdminChangePasswordViewModel.DialogResult) && dataContext.DialogResult.HasValue)
                {
                    DialogResult = dataContext.DialogResult;
                }
            };

            dataContext.PropertyChanged += closeOnResult;
            try
            {
                return ServiceLocator.Current.GetInstance<IWindowService>().ShowDialog(this);
            }
            finally
            {
                dataContext.PropertyChanged -= closeOnResult;
            }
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
