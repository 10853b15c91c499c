/*
 * Registers services and view models in SimpleIoc.Default, choosing design-time or run-time
 * service types, and exposes the view models as properties that views can bind to. Registration
 * happens in the constructor, so it must run before any property getter resolves an instance
 * through ServiceLocator.Current.
 */
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;
using Vector.VTP.ControlPlugin.Design;
using Vector.VTP.ControlPlugin.Services;
using Vector.VTP.Core.UI;
using GalaSoft.MvvmLight;

namespace Vector.VTP.ControlPlugin.ViewModels
{
    /*
This class provides access to the view models in the
application and an entry point for the bindings.
*/
    internal class ViewModelLocator
    {
        /// <summary>
        /// Initializes a new instance of the ViewModelLocator class.
        /// </summary>
        public ViewModelLocator()
        {

            // When a designer hosts the view, the types from the Design namespace are registered
            // instead. This branch registers no window, EWF/HORM or device-state services, and it
            // uses the run-time RemoteCoreManagerService, as the other branch does.
            if (ViewModelBase.IsInDesignModeStatic)
            {
                // Create design time view services and models SimpleIoc

                SimpleIoc.Default.Register<IConnectionManager, DesignConnectionManager>();
                SimpleIoc.Default.Register<IWiFiManagerService, DesignWiFiManagerService>();
                SimpleIoc.Default.Register<IEthernetManagerService, DesignEthernetManagerService>();
                SimpleIoc.Default.Register<IPlatformManagerService, DesignPlatformManagerService>();
                SimpleIoc.Default.Register<IRemoteCoreManagerService, RemoteCoreManagerService>();
            }
            else
            {
                // Create run time view services and models
                SimpleIoc.Default.Register<IWiFiEditWindowService, WiFiConfigurationEditWindow>();
                SimpleIoc.Default.Register<IConnectionManager, ConnectionManager>();
                SimpleIoc.Default.Register<IWiFiManagerService, WiFiManagerService>();
                SimpleIoc.Default.Register<IEthernetManagerService, EthernetManagerService>();
                SimpleIoc.Default.Register<IPlatformManagerService, PlatformManagerService>();
                SimpleIoc.Default.Register<IEwfHormManagerService, EwfHormManagerService>();
                SimpleIoc.Default.Register<IDeviceStateService, DeviceStateService>();
                SimpleIoc.Default.Register<IAdminPasswordChangeWindowService, AdminChangePasswordWindow>();
                SimpleIoc.Default.Register<IRemoteCoreManagerService, RemoteCoreManagerService>(); 
            }

            // Register the ViewModels
            
            SimpleIoc.Default.Register<NetworkSettingsViewModel>();
            SimpleIoc.Default.Register<AdminChangePasswordViewModel>();
            SimpleIoc.Default.Register<ApplicationSettingsViewModel>();
            SimpleIoc.Default.Register<RemoteCoreSettingsViewModel>();
            SimpleIoc.Default.Register<RemoteCoreSettingsPanelViewModel>();
            SimpleIoc.Default.Register<ChannelMappingViewModel>();            
        }

        /// <summary>
        /// Gets the ChannelMappingViewModel.
        /// </summary>
        public ChannelMappingViewModel ChannelMappingViewModel
        {
            // The view model is resolved on every get through ServiceLocator.Current. With
            // SimpleIoc, a type registered without a key yields one cached instance, so every
            // binding to this property shares the same view model.
            get { return ServiceLocator.Current.GetInstance<ChannelMappingViewModel>(); }
        }

        public ApplicationSettingsViewModel ApplicationSettingsViewModel
        {
            get { return ServiceLocator.Current.GetInstance<ApplicationSettingsViewModel>(); }
        }

        public NetworkSettingsViewModel NetworkSettingsViewModel
        {
            get { return ServiceLocator.Current.GetInstance<NetworkSettingsViewModel>(); }
        }

        public AdminChangePasswordViewModel AdminChangePasswordViewModel
        {
            get { return ServiceLocator.Current.GetInstance<AdminChangePasswordViewModel>(); }
        }


        public RemoteCoreSettingsViewModel RemoteCoreSettingsViewModel
        {
            get { return ServiceLocator.Current.GetInstance<RemoteCoreSettingsViewModel>(); }
        }

        public static void Cleanup()
        {
        }
    }
}
