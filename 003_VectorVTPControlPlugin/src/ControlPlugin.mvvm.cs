namespace Vector.VTP.ControlPlugin
{
    using System.Windows;

    using Vector.VTP.ControlPlugin.Services;
    using Vector.VTP.ControlPlugin.ViewModels;
    using Vector.VTP.Core.Plugin.AddInViews_V2;
    using Vector.VTP.Core.UI;

    public partial class ControlPlugin
    {
        private uint currentHelpId;

        /// <summary>
        /// Clearing the visible view stops the refresh timer from polling any tab.
        /// </summary>
        private void ShowPage()
        {
            mVisibleView = null;
        }

        #region mvvm-functions
        private void ShowGeneralView()
        {
            VisibleView = GeneralView;
            currentHelpId = mViewModel.HelpId;
        }

        private void ShowDeviceSettingsView()
        {
            VisibleView = DeviceSettingsView;
            currentHelpId = mDeviceSettingsViewModel.HelpId;
        }

        private void ShowIpControlView()
        {
            VisibleView = IpControlView;
            currentHelpId = mIpModel.HelpId;
            UpdateIpAdapters();
        }

        private void ShowApplicationControlView()
        {
            VisibleView = ApplicationControlView;
            currentHelpId = mApplicationsModel.HelpId;
            UpdateApplications();
        }

        /// <summary>
        /// A fresh config is loaded from the device only when there are no unsaved local edits, so
        /// user edits are not overwritten.
        /// </summary>
        private void ShowChannelMappingView()
        {
            VisibleView = ChannelMappingView;
            currentHelpId = mChannelMappingViewModel.HelpId;
            if (!mChannelMappingViewModel.ConfigurationDirty)
            {
                UpdateApplicationConfig();
            }
        }

        /// <summary>
        /// The dirty flag is cleared even when the user declines, so the local config is then
        /// reloaded from the device on the next visit.
        /// </summary>
        private void ChannelMappingAutoMapping()
        {
            var dialogResult = ShowMessage(Properties.Resources.ChannelMappingWarningTitleUnsynchronizedConfiguration, Properties.Resources.ChannelMappingWarningUnsynchronizedConfiguration, MessageBoxButton.YesNo, MessageBoxImage.Warning);
            if (dialogResult.HasValue && dialogResult.Value)
            {
                mChannelMappingViewModel.SetApplicationConfig();
            }
            mChannelMappingViewModel.ConfigurationDirty = false;
        }

        private void ShowRemoteCoreSettingsView()
        {
            VisibleView = RemoteCoreSettingsView;
            currentHelpId = mRemoteCoreSettingsModel.HelpId;
            UpdateRemoteCoreSettings();
        }
        #endregion
    }
}
