/*
 * Wraps one Network model, where a null network makes a placeholder, and keeps SegmentViewModels
 * index-aligned with Network.Segments. Segment view models come from the factory when one is given
 * and are built directly otherwise. Network add and remove events from the layout service update
 * an empty-layout flag, and drag changes re-raise IsSegmentDraggedOrEmptyLayout, which tells the
 * view when this network can accept a segment. Delete and drop go through the layout service:
 * delete runs SelectBeforeDelete and then RemoveNetwork, and drop runs AddSegment, while selection
 * is ignored for a placeholder.
 */
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Common;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Model;
using Vector.HardwareConfigurator.ConfigurationInterface.Services;
using Vector.HardwareConfigurator.ConfigurationInterface.Utils.Factory;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Item.ViewModel
{
    public class NetworkViewModel : SelectableViewModel
    {
        #region Fields
        
        /// <summary>
        /// These services stay null when the single-argument constructor is used.
        /// </summary>
        private ILayoutService mLayoutService;
        private SegmentViewModelFactory mSegmentViewModelFactory;
        private IDragAndDropService mDragAndDropService;

        private ObservableCollection<SegmentViewModel> mSegmentViewModels = new ObservableCollection<SegmentViewModel>();
        /// <summary>
        /// Starts true and is recomputed only when the layout service raises NetworkAdded or
        /// NetworkRemoved.
        /// </summary>
        private bool mIsEmptyLayout = true;

        private RelayCommand mDeleteCommand;
        private RelayCommand<DragEventArgs> mOnDropCommand;
        private RelayCommand mNetworkSelectionCommand;

        #endregion

        #region Attributes

        public Network Network
        {
            get
            {
                // Null when Model is null or not a Network, and IsPlaceholderNetwork treats both
                // cases as a placeholder.
                return Model as Network;
            }
            set
            {
                this.Model = value;                
            }
        }

        public ObservableCollection<SegmentViewModel> SegmentViewModels
        {
            get
            {
                return mSegmentViewModels;
            }
            set
            {
                Set(ref mSegmentViewModels, value);
            }
        }

        #endregion

        #region Properties
        
        public bool IsPlaceholderNetwork
        {
            get
            {
                return Network == null;
            }
        }

        public bool IsSegmentDraggedOrEmptyLayout
        {
            get
            {
                // A view model built without services never reports itself as a drop target.
                if(mDragAndDropService == null)
                    return false;

                Segment draggedSegment = mDragAndDropService.DraggedModel as Segment;
                // Examples: while a segment of network A is dragged, this is false for A's view
                // model and true for network B's view model or a placeholder. When nothing is
                // dragged, it is true only while the layout is empty. A dragged model that is not
                // a Segment gives false.
                return (draggedSegment != null && (IsPlaceholderNetwork || draggedSegment.Network != Network))
                    || (mIsEmptyLayout && mDragAndDropService.DraggedModel == null);
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// The layout and drag services are subscribed to at once, so they must be non-null, while
        /// the factory may be null. A null network leaves the segment list empty and unsubscribed.
        /// </summary>
        public NetworkViewModel(Network network, ISelectionService selectionService, ILayoutService layoutService, IDragAndDropService dragAndDropService, SegmentViewModelFactory segmentViewModelFactory) : base(selectionService)
        {
            Network = network;
            mLayoutService = layoutService;
            mDragAndDropService = dragAndDropService;
            mSegmentViewModelFactory = segmentViewModelFactory;

            mLayoutService.NetworkAdded += NetworkAddedOrRemoved;
            mLayoutService.NetworkRemoved += NetworkAddedOrRemoved;

            mDragAndDropService.DraggedModelChanged += MDragAndDropService_DraggedModelChanged;

            if (Network != null)
            {
                foreach (Segment segment in Network.Segments)
                {
                    if(mSegmentViewModelFactory == null)
                        SegmentViewModels.Add(new SegmentViewModel(segment));
                    else
                        SegmentViewModels.Add(mSegmentViewModelFactory.CreateSegmentViewModel(segment, false));
                }
                Network.Segments.CollectionChanged += Segments_CollectionChanged;
            }
        }

        /// <summary>
        /// The network is dereferenced here, so it must be non-null. No services are stored, so
        /// IsSegmentDraggedOrEmptyLayout stays false.
        /// </summary>
        public NetworkViewModel(Network network)
        {
            Network = network;
            foreach (Segment segment in Network.Segments)
            {
                SegmentViewModels.Add(new SegmentViewModel(segment));
            }
            Network.Segments.CollectionChanged += Segments_CollectionChanged;
        }
        
        #endregion
        private void NetworkAddedOrRemoved(object sender, Network e)
        {
            // Becomes false as soon as the layout service holds any network.
            mIsEmptyLayout = !mLayoutService.Networks.Any();
            RaisePropertyChanged(nameof(IsSegmentDraggedOrEmptyLayout));
        }

        private void MDragAndDropService_DraggedModelChanged(object sender, ISelectableModel e)
        {
            RaisePropertyChanged(nameof(IsSegmentDraggedOrEmptyLayout));
        }

        public RelayCommand DeleteCommand 
        {
            get
            {
                if(mDeleteCommand == null)
                {
                    mDeleteCommand = new RelayCommand(() => 
                    {
                        // SelectBeforeDelete runs while the network is still in the layout, before
                        // RemoveNetwork takes it out.
                        mLayoutService.SelectBeforeDelete(Network);
                        mLayoutService.RemoveNetwork(Network);
                    }, () => Network != null);
                }

                return mDeleteCommand;
            }
        }

        public RelayCommand<DragEventArgs> OnDropCommand
        {
            get
            {
                if(mOnDropCommand == null)
                {
                    mOnDropCommand = new RelayCommand<DragEventArgs>(e => 
                    {
                        // The data is read as Switch, then DirectLink, then Segment. Only a
                        // Segment leads to an action, so other drops are left unhandled and can
                        // bubble on.
                        object dropedItem = e.Data.GetData(typeof(Model.Switch));

                        if(dropedItem == null)
                            dropedItem = e.Data.GetData(typeof(DirectLink));

                        if(dropedItem == null)
                            dropedItem = e.Data.GetData(typeof(Segment));

                        Segment draggedSegment = dropedItem as Segment;
                        if(draggedSegment != null)
                        {
                            e.Handled = true;

                            //The segment is a new one. Clone it.
                            if(draggedSegment.Network == null) 
                                draggedSegment = draggedSegment.Clone();

                            // The dragged segment is passed as it is when it already belongs to a
                            // network. For a placeholder, Network is null and that null is passed
                            // to AddSegment.
                            mLayoutService.AddSegment(draggedSegment, Network);
                        }
                    });
                }

                return mOnDropCommand;
            }
        }

        public RelayCommand NetworkSelectionCommand
        {
            get
            {
                if(mNetworkSelectionCommand == null)
                {
                    mNetworkSelectionCommand = new RelayCommand(() => 
                    {
                        // A placeholder has no model to select, so the click is ignored.
                        if (IsPlaceholderNetwork)
                            return;

                        this.SelectionCommand.Execute(null);
                    });
                }

                return mNetworkSelectionCommand;
            }
        }

        #region EventHandler

        /// <summary>
        /// Every case uses the model's indices directly, so SegmentViewModels must keep the same
        /// order as Network.Segments.
        /// </summary>
        private void Segments_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Each new view model is inserted at the model's NewStartingIndex so that its
                    // position matches the model's position.
                    foreach (Segment segment in e.NewItems)
                    {
                        if(mSegmentViewModelFactory == null)
                            SegmentViewModels.Insert(e.NewStartingIndex, new SegmentViewModel(segment));
                        else
                            SegmentViewModels.Insert(e.NewStartingIndex, mSegmentViewModelFactory.CreateSegmentViewModel(segment, false));

                    }
                    break;

                case NotifyCollectionChangedAction.Move:
                    SegmentViewModels.Move(e.OldStartingIndex, e.NewStartingIndex);
                    break;

                case NotifyCollectionChangedAction.Remove:
                    // Removes the view model at the index the segment held in the model.
                    SegmentViewModels.RemoveAt(e.OldStartingIndex);
                    break;

                case NotifyCollectionChangedAction.Replace:
                    // Replace drops the old view model at its index and inserts a fresh one for
                    // each new segment.
                    SegmentViewModels.RemoveAt(e.OldStartingIndex);
                    foreach (Segment segment in e.NewItems)
                    {
                        if(mSegmentViewModelFactory == null)
                            SegmentViewModels.Insert(e.NewStartingIndex, new SegmentViewModel(segment));
                        else
                            SegmentViewModels.Insert(e.NewStartingIndex, mSegmentViewModelFactory.CreateSegmentViewModel(segment, false));
                    }
                    break;

                case NotifyCollectionChangedAction.Reset:
                    // Reset drops every segment view model.
                    SegmentViewModels.Clear();
                    break;
            }
        }

        #endregion
    }
}
