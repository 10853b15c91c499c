namespace Vector.VTP.ControlPlugin
{
    using System.Windows;

    using Vector.VTP.ControlPlugin.Messages;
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

        #region IPluginView

        /// <summary>
        /// The host activated one of the views of this plugin.
        /// </summary>
        public void ViewActivated(View view)
        {
            if (view == null) { return; }

            if (view == GeneralView) { ShowGeneralView(); }
            else if (view == DeviceSettingsView) { ShowDeviceSettingsView(); }
            else if (view == IpControlView) { ShowIpControlView(); }
            else if (view == ApplicationControlView) { ShowApplicationControlView(); }
            else if (view == ChannelMappingView) { ShowChannelMappingView(); }
            else if (view == RemoteCoreSettingsView) { ShowRemoteCoreSettingsView(); }
        }

        /// <summary>
        /// Leaving the channel mapping with unsaved edits asks whether to write them to the device.
        /// </summary>
        public void ViewDeactivated(View view)
        {
            if (view != null && view == ChannelMappingView && mChannelMappingViewModel != null && mChannelMappingViewModel.ConfigurationDirty)
            {
                ChannelMappingAutoMapping();
            }
        }

        /// <summary>
        /// The host shows a page of its own, so no view of this plugin is visible.
        /// </summary>
        public void HostPageShown()
        {
            ShowPage();
        }

        /// <summary>
        /// Asks the host to show the help topic of the visible view.
        /// </summary>
        public void HelpRequested()
        {
            mHost?.EventHubService.Publish(new PluginHelpMessage(Name, currentHelpId));
        }

        #endregion

        #region IAddIn, ISubscriber

        public void Shutdown()
        {
            Cleanup();
        }

        /// <summary>
        /// The plugin reacts to none of the host's messages; its own messages come back here too.
        /// </summary>
        public void OnMessage(IPluginGenericMessage message)
        {
        }

        #endregion
    }
}
