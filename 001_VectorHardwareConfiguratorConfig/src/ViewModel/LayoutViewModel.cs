/*
 * Keeps a list of network view models in step with the layout's networks, and passes next and
 * previous model selection on to the layout service. The base constructor subscribes
 * Networks_CollectionChanged to Layout.Networks. This override builds each view model through the
 * injected factory and also handles Move, Remove and Replace. It also holds a placeholder network
 * view model built with no network. It exposes the hardware service, which the base class reads
 * for VLAN support while loading a configuration.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Forms;
using Vector.HardwareConfigurator.ConfigurationCommon;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Model;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.ViewModel;
using Vector.HardwareConfigurator.ConfigurationInterface.Services;
using Vector.HardwareConfigurator.ConfigurationInterface.Utils.Factory;
using Vector.HardwareConfigurator.ConfigurationInterface.ViewModel;
using Vector.HardwareConfigurator.Model;
using Vector.HardwareConfigurator.Model.AbstractDataModel;
using XLhwtype = Vector.HardwareConfigurator.ConfigurationCommon.XL_HWTYPE;

namespace Vector.HardwareConfigurator.ConfigurationInterface.ViewModel
{
    public class LayoutViewModel : LayoutViewModelBasic
    {
        private NetworkViewModel mPlaceholderNetworkViewModel;

        private readonly NetworkViewModelFactory mNetworkVmFactory;
        private readonly ILayoutService mLayoutService;
        /// <summary>
        /// Public because LayoutViewModelBasic.LoadConfiguration casts itself to LayoutViewModel
        /// and reads HardwareVariant from this field.
        /// </summary>
        public readonly IHardwareService mHardwareService;

        public NetworkViewModel PlaceholderNetworkViewModel
        {
            get { return mPlaceholderNetworkViewModel; }
            set { this.Set(ref mPlaceholderNetworkViewModel, value); }
        }

        public LayoutViewModel(ILayoutService layoutService,
            IHardwareService hardwareService,
            IXlApiService xlApiService,
            NetworkViewModelFactory networkVmFactory,
            ObservableCollection<Network> networks)
            : base(networks, xlApiService)
        {
            mLayoutService = layoutService;
            mNetworkVmFactory = networkVmFactory;
            mHardwareService = hardwareService;
            // The factory gets a null network here, so the placeholder is not tied to any entry of
            // Layout.Networks. The assignment goes through Set, so it raises PropertyChanged.
            PlaceholderNetworkViewModel = networkVmFactory.CreateNetworkViewModel(null);
        }

        /// <summary>
        /// Keeps index parity: the view model at position i belongs to the network at position i.
        /// For example, a network added at index 2 gets its view model inserted at index 2.
        /// </summary>
        protected override void Networks_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (Network item in e.NewItems)
                    {
                        // Each new item is inserted at NewStartingIndex. A single-item add
                        // therefore lands at the same position as its network.
                        NetworkViewModels.Insert(e.NewStartingIndex, mNetworkVmFactory.CreateNetworkViewModel(item));
                    }
                    break;
                case NotifyCollectionChangedAction.Move:
                    NetworkViewModels.Move(e.OldStartingIndex, e.NewStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    NetworkViewModels.RemoveAt(e.OldStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    // Replace drops the old view model at its index and builds a fresh one for the
                    // new network. The position stays the same.
                    NetworkViewModels.RemoveAt(e.OldStartingIndex);
                    foreach (Network item in e.NewItems)
                    {
                        NetworkViewModels.Insert(e.NewStartingIndex, mNetworkVmFactory.CreateNetworkViewModel(item));
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // Reset empties the view models and does not rebuild them from any networks
                    // still present.
                    NetworkViewModels.Clear();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Only delegates; the selection logic lives in the layout service.
        /// </summary>
        public void SelectNextModel()
        {
            mLayoutService.SelectNextModel();
        }

        public void SelectPreviousModel()
        {
            mLayoutService.SelectPreviousModel();
        }
    }
}
