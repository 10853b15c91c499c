/*
 * Keeps a list of UplinkViewModel objects in step with the shared uplink collection and moves the
 * uplink selection forward or backward through it. The constructor subscribes to the collection's
 * changes, and each add, move, remove, replace or reset is copied onto the view-model list at the
 * reported index, so positions match for changes made after construction. SelectNextModel and
 * SelectPreviousModel take the first selected Uplink and step to its neighbour through
 * HasNext/GetNext or HasPrevious/GetPrevious. When there is no neighbour, they wrap to the other
 * end.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Common;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Model;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.ViewModel;
using Vector.HardwareConfigurator.ConfigurationInterface.Services;
using Vector.HardwareConfigurator.ConfigurationInterface.Utils.Factory;
using GalaSoft.MvvmLight;

namespace Vector.HardwareConfigurator.ConfigurationInterface.ViewModel
{
    public class UplinkListViewModel : ViewModelBase
    {
        public ObservableCollection<UplinkViewModel> UplinkViewModels
        {
            set
            {
                if (mUplinkViewModels != value)
                {
                    mUplinkViewModels = value;
                    RaisePropertyChanged(() => UplinkViewModels);
                }
            }
            get { return mUplinkViewModels; }
        }
        
        private ObservableCollection<UplinkViewModel> mUplinkViewModels = new ObservableCollection<UplinkViewModel>();

        private readonly ObservableCollection<Uplink> mUplinks;
        private readonly UplinkViewModelFactory mUplinkViewModelFactory;
        private readonly ISelectionService mSelectionService;

        public UplinkListViewModel(ObservableCollection<Uplink> uplinks, UplinkViewModelFactory uplinkViewModelFactory,
            ISelectionService selectionService)
        {
            mUplinks = uplinks;
            mUplinkViewModelFactory = uplinkViewModelFactory;
            mSelectionService = selectionService;

            // The view-model list starts empty and is filled only from these events, so its
            // indices mirror the uplink collection only for changes raised after this point.
            mUplinks.CollectionChanged += Uplinks_CollectionChanged;
        }

        private void Uplinks_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (Uplink uplink in e.NewItems)
                    {
                        UplinkViewModels.Insert(e.NewStartingIndex, mUplinkViewModelFactory.CreateUplinkViewModel(uplink));
                    }
                    break;
                case NotifyCollectionChangedAction.Move:
                    UplinkViewModels.Move(e.OldStartingIndex, e.NewStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    UplinkViewModels.RemoveAt(e.OldStartingIndex);
                    break;
                // A replace is handled as removing the old view model and then inserting one built
                // for the new uplink at the reported index.
                case NotifyCollectionChangedAction.Replace:
                    UplinkViewModels.RemoveAt(e.OldStartingIndex);
                    foreach (Uplink uplink in e.NewItems)
                    {
                        UplinkViewModels.Insert(e.NewStartingIndex, mUplinkViewModelFactory.CreateUplinkViewModel(uplink));
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    UplinkViewModels.Clear();
                    break;
            }
        }

        public void SelectPreviousModel()
        {
            // Gets the first selected Uplink, or null when the selection holds none.
            ISelectableModel modelToSelect =
                mSelectionService.Selection.OfType<Uplink>().DefaultIfEmpty(null).FirstOrDefault();

            // Example with uplinks A, B, C: if B is selected, A is chosen; A has no previous, so C
            // is chosen. The wrap needs at least two view models, so a lone selected uplink is
            // reselected, and with nothing selected and only one uplink nothing happens.
            if (modelToSelect != null && HasPrevious(modelToSelect))
                modelToSelect = GetPrevious(modelToSelect);
            else if (mUplinkViewModels.Count > 1)
                modelToSelect = mUplinkViewModels.ElementAt(mUplinkViewModels.Count - 1).Model;

            if (modelToSelect != null)
                mSelectionService.Select(modelToSelect);
        }

        public void SelectNextModel()
        {
            ISelectableModel modelToSelect = null;
            // Same lookup as in SelectPreviousModel: the loop stops at the first Uplink in the
            // selection.
            foreach (ISelectableModel selection in mSelectionService.Selection)
            {
                if (selection is Uplink)
                {
                    modelToSelect = selection;
                    break;
                }
            }

            // Example with A, B, C: C has no next, so A is chosen; otherwise the following uplink
            // is selected.
            if (modelToSelect != null && HasNext(modelToSelect))
                modelToSelect = GetNext(modelToSelect);
            else if (mUplinkViewModels.Count > 1)
                modelToSelect = mUplinkViewModels.ElementAt(0).Model;

            if (modelToSelect != null)
                mSelectionService.Select(modelToSelect);
        }

        /// <summary>
        /// Returns the model after the given uplink, or null when it is last, absent or not an
        /// Uplink. The loop stops one short of the end so that i + 1 stays in range.
        /// </summary>
        private ISelectableModel GetNext(ISelectableModel model)
        {
            if (!(model is Uplink)) return null;
            for (int i = 0; i < mUplinkViewModels.Count - 1; i++)
            {
                if (mUplinkViewModels.ElementAt(i).Model == model)
                    return mUplinkViewModels.ElementAt(i + 1).Model;
            }

            return null;
        }

        /// <summary>
        /// Mirror of GetNext, walking backwards. Stopping at index 1 keeps i - 1 in range, so the
        /// first uplink has no previous.
        /// </summary>
        private ISelectableModel GetPrevious(ISelectableModel model)
        {
            if (!(model is Uplink)) return null;
            for (int i = mUplinkViewModels.Count - 1; i > 0; i--)
            {
                if (mUplinkViewModels.ElementAt(i).Model == model)
                    return mUplinkViewModels.ElementAt(i - 1).Model;
            }

            return null;
        }

        /// <summary>
        /// Uses the same scan as GetPrevious but only reports whether a predecessor exists.
        /// </summary>
        private bool HasPrevious(ISelectableModel model)
        {
            if (!(model is Uplink)) return false;
            for (int i = mUplinkViewModels.Count - 1; i > 0; i--)
            {
                if (mUplinkViewModels.ElementAt(i).Model == model)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Uses the same scan as GetNext: true only if the model is an Uplink found before the last
        /// position.
        /// </summary>
        public bool HasNext(ISelectableModel model)
        {
            if (!(model is Uplink)) return false;
            for (int i = 0; i < mUplinkViewModels.Count - 1; i++)
            {
                if (mUplinkViewModels.ElementAt(i).Model == model)
                    return true;
            }

            return false;
        }
    }
}
