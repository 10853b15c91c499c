/*
 * Presents a segment, in either the layout or the dictionary, as lists of physical and virtual
 * port view models. These lists track the segment's model port collections through
 * CollectionChanged. The class also provides commands to copy a segment into a network, delete it,
 * drag it, and drop ports onto it. During a drag it reports whether it would accept the item being
 * dragged, using IDragAndDropService.DraggedModel. The port drags in the port view models set that
 * value, and it is re-read whenever DraggedModelChanged fires. The short constructor only mirrors
 * the port collections, and it falls back to creating port view models directly because it has no
 * factories.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using GalaSoft.MvvmLight.CommandWpf;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Common;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Model;
using Vector.HardwareConfigurator.ConfigurationInterface.Services;
using Vector.HardwareConfigurator.ConfigurationInterface.Utils.Factory;
using System.Windows;
using System.Windows.Input;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Item.ViewModel
{
   public class SegmentViewModel : SelectableViewModel
   {
      /// <summary>
      /// The segment is stored in the Model property of the base class.
      /// </summary>
      public Segment Segment
      {
         get { return Model as Segment; }
         set { Model = value; }
      }

      public bool IsInDictionary { get; set; }

      /// <summary>
      /// Both lists start empty and are filled only by the CollectionChanged handlers below, so
      /// they follow model changes made after the subscription. Their positions match the model
      /// collections index for index.
      /// </summary>
      private ObservableCollection<PhysicalPortViewModel> mPhysicalPortViewModels = new ObservableCollection<PhysicalPortViewModel>();
      public ObservableCollection<PhysicalPortViewModel> PhysicalPortViewModels
      {
         get { return mPhysicalPortViewModels; }
         set { Set(()=>PhysicalPortViewModels, ref mPhysicalPortViewModels, value); }
      }

      private ObservableCollection<VirtualPortViewModel> mVirtualPortViewModels = new ObservableCollection<VirtualPortViewModel>();
      public ObservableCollection<VirtualPortViewModel> VirtualPortViewModels 
      {
         get { return mVirtualPortViewModels; }
         set { Set(()=>VirtualPortViewModels, ref mVirtualPortViewModels, value); }
      }

      private readonly ILayoutService mLayoutService;
      private readonly IDragAndDropService mDragAndDropService;
      private readonly VirtualPortViewModelFactory mVirtualPortViewModelFactory;
      private readonly PhysicalPortViewModelFactory mPhysicalPortViewModelFactory;

      public SegmentViewModel(Segment segment, bool isInDictionary, ISelectionService selectionService, ILayoutService layoutService, IDragAndDropService dragAndDropService, VirtualPortViewModelFactory virtualPortViewModelFactory, PhysicalPortViewModelFactory physicalPortViewModelFactory)
         : base(selectionService)
      {
         mLayoutService = layoutService;
         mDragAndDropService = dragAndDropService;
         mVirtualPortViewModelFactory = virtualPortViewModelFactory;
         mPhysicalPortViewModelFactory = physicalPortViewModelFactory;
         IsInDictionary = isInDictionary;
         Segment = segment;
         // These subscriptions are added and never removed, so the model collections keep this
         // view model reachable.
         Segment.PhysicalPorts.CollectionChanged += PhysicalPorts_CollectionChanged;
         Segment.VirtualPorts.CollectionChanged += VirtualPorts_CollectionChanged;
         mLayoutService.NetworkAdded += NetworkAddedOrRemoved;
         mLayoutService.NetworkRemoved += NetworkAddedOrRemoved;

         // Only segments in the layout listen for drag changes. Dictionary segments never refresh
         // IsAcceptingPhysicalPort or IsAcceptingVirtualPort.
         if (!IsInDictionary)
         {
            mDragAndDropService.DraggedModelChanged += MDragAndDropService_DraggedModelChanged;
         }
      }

      /// <summary>
      /// This constructor has no services or factories. The collection handlers therefore use the
      /// port view models' short constructors, and both IsAccepting properties return false because
      /// the drag service is null.
      /// </summary>
      public SegmentViewModel(Segment segment)
      {
         Segment = segment;
         Segment.PhysicalPorts.CollectionChanged += PhysicalPorts_CollectionChanged;
         Segment.VirtualPorts.CollectionChanged += VirtualPorts_CollectionChanged;
      }

      private void MDragAndDropService_DraggedModelChanged(object sender, ISelectableModel e)
      {
         RaisePropertyChanged(nameof(IsAcceptingPhysicalPort));
         RaisePropertyChanged(nameof(IsAcceptingVirtualPort));
      }

      private void NetworkAddedOrRemoved(object sender, Network e)
      {
         RaisePropertyChanged(nameof(OtherNetworks));
      }

      /// <summary>
      /// Every network except the one this segment belongs to, followed by one null entry. That
      /// null can reach AddCommand as its network argument. The list is recomputed on each read and
      /// re-announced when a network is added or removed.
      /// </summary>
      public IEnumerable<Network> OtherNetworks => mLayoutService.Networks.Where(n => n != Segment.Network).Concat(new List<Network>() { null });

      private RelayCommand<Network> mAddCommand;
      public RelayCommand<Network> AddCommand => mAddCommand ?? (mAddCommand = new RelayCommand<Network>(network =>
         {
            // A clone is added, so this segment stays where it is and the new segment is a
            // separate instance.
            mLayoutService.AddSegment(Segment.Clone(), network);
         }));

      private RelayCommand mDeleteCommand;
      public RelayCommand DeleteCommand => mDeleteCommand ?? (mDeleteCommand = new RelayCommand(() =>
         {
            // As with ports, the selection is adjusted before the segment is removed.
            mLayoutService.SelectBeforeDelete(Segment);
            mLayoutService.RemoveSegment(Segment);
         }));

      private RelayCommand<DragEventArgs> mOnDropPhysicalCommand;
      public RelayCommand<DragEventArgs> OnDropPhysicalCommand => mOnDropPhysicalCommand ?? (mOnDropPhysicalCommand =
             new RelayCommand<DragEventArgs>(e =>
             {
                // Drag data that does not contain a PhysicalPort is ignored. The third argument is
                // false, the same value the port context menus pass.
                if (e.Data.GetData(typeof(PhysicalPort)) is PhysicalPort pp) 
                {
                   mLayoutService.AddPort(pp, Segment, false);
                }
             }));

      private RelayCommand<DragEventArgs> mOnDropVirtualCommand;
      public RelayCommand<DragEventArgs> OnDropVirtualCommand => mOnDropVirtualCommand ?? (mOnDropVirtualCommand =
             new RelayCommand<DragEventArgs>(e =>
             {
                // Whatever VirtualPort instance the drag carries is added as it is.
                if (e.Data.GetData(typeof(VirtualPort)) is VirtualPort vp)
                {
                   mLayoutService.AddPort(vp, Segment);
                }
             }));

      private RelayCommand<MouseEventArgs> mOnMouseMoveCommand;

      public RelayCommand<MouseEventArgs> OnMouseMoveCommand => mOnMouseMoveCommand ?? (mOnMouseMoveCommand =
             new RelayCommand<MouseEventArgs>(e =>
             {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                   // DraggedModel holds this segment even when the drag carries a clone. It is
                   // cleared after the synchronous DoDragDrop returns. A dictionary segment is
                   // offered as a fresh clone to copy, and a layout segment is offered as itself
                   // to move.
                   mDragAndDropService.DraggedModel = Segment;
                   if (IsInDictionary)
                   {
                      DragDrop.DoDragDrop((DependencyObject)e.Source, Segment.Clone(), DragDropEffects.Copy);
                   }
                   else
                   {
                      DragDrop.DoDragDrop((DependencyObject)e.Source, Segment, DragDropEffects.Move);
                   }
                   mDragAndDropService.DraggedModel = null;
                }
             }, e => IsSelected));

      #region Port Collections Handling

      private void PhysicalPorts_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
      {
         // The view model list is changed at the same indices the model event reports, which keeps
         // the two lists aligned. For example, a model Move from 0 to 2 moves the view model from
         // 0 to 2, and Reset empties the list.
         switch (e.Action)
         {
            case NotifyCollectionChangedAction.Add:
               foreach (PhysicalPort additem in e.NewItems)
               {
                  // Without a factory (short constructor) the short PhysicalPortViewModel
                  // constructor is used, which has no services. The factory, when present, is
                  // given false as its second argument.
                  if (mPhysicalPortViewModelFactory == null)
                  {
                     PhysicalPortViewModels.Insert(e.NewStartingIndex, new PhysicalPortViewModel(additem));
                  }
                  else
                  {
                     PhysicalPortViewModels.Insert(e.NewStartingIndex, mPhysicalPortViewModelFactory.CreatePhysicalPortViewModel(additem, false));
                  }
               }
               break;
            case NotifyCollectionChangedAction.Move:
               PhysicalPortViewModels.Move(e.OldStartingIndex, e.NewStartingIndex);
               break;
            case NotifyCollectionChangedAction.Remove:
               PhysicalPortViewModels.RemoveAt(e.OldStartingIndex);
               break;
            case NotifyCollectionChangedAction.Replace:
               // A Replace event is handled as removing the old entry and then inserting the new
               // one at the reported new index.
               PhysicalPortViewModels.RemoveAt(e.OldStartingIndex);
               foreach (PhysicalPort item in e.NewItems)
               {
                  PhysicalPortViewModels.Insert(e.NewStartingIndex, mPhysicalPortViewModelFactory == null
                     ? new PhysicalPortViewModel(item)
                     : mPhysicalPortViewModelFactory.CreatePhysicalPortViewModel(item, false));
               }
               break;
            case NotifyCollectionChangedAction.Reset:
               PhysicalPortViewModels.Clear();
               break;
         }
      }

      private void VirtualPorts_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
      {
         // Handles virtual ports the same way as PhysicalPorts_CollectionChanged handles physical
         // ports, using the virtual port factory or the short VirtualPortViewModel constructor.
         switch (e.Action)
         {
            case NotifyCollectionChangedAction.Add:
               foreach (VirtualPort additem in e.NewItems)
               {
                  if (mVirtualPortViewModelFactory == null)
                  {
                     VirtualPortViewModels.Insert(e.NewStartingIndex, new VirtualPortViewModel(additem));
                  }
                  else
                  {
                     VirtualPortViewModels.Insert(e.NewStartingIndex, mVirtualPortViewModelFactory.CreateVirtualPortViewModel(additem, false));
                  }
               }
               break;
            case NotifyCollectionChangedAction.Move:
               VirtualPortViewModels.Move(e.OldStartingIndex, e.NewStartingIndex);
               break;
            case NotifyCollectionChangedAction.Remove:
               VirtualPortViewModels.RemoveAt(e.OldStartingIndex);
               break;
            case NotifyCollectionChangedAction.Replace:
               VirtualPortViewModels.RemoveAt(e.OldStartingIndex);
               foreach (VirtualPort item in e.NewItems)
               {
                  VirtualPortViewModels.Insert(e.NewStartingIndex, mVirtualPortViewModelFactory == null
                     ? new VirtualPortViewModel(item)
                     : mVirtualPortViewModelFactory.CreateVirtualPortViewModel(item, false));
               }
               break;
            case NotifyCollectionChangedAction.Reset:
               VirtualPortViewModels.Clear();
               break;
         }
      }
      #endregion Port Collections Handling

      /// <summary>
      /// This is true only while a physical port is being dragged, the segment still has room as
      /// reported by CanAddPPort, and the port is not already linked to this segment. Dragging a
      /// port that is already on this segment therefore gives false.
      /// </summary>
      public bool IsAcceptingPhysicalPort => mDragAndDropService != null &&
                                             mDragAndDropService.DraggedModel is PhysicalPort physicalPort && 
                                             Segment.CanAddPPort() && physicalPort.LinkedToSegment != Segment;

      /// <summary>
      /// These are the same checks for a dragged virtual port, with CanAddVPort deciding whether
      /// the segment has room.
      /// </summary>
      public bool IsAcceptingVirtualPort => mDragAndDropService != null &&
                                            mDragAndDropService.DraggedModel is VirtualPort virtualPort && 
                                            Segment.CanAddVPort() && virtualPort.LinkedToSegment != Segment;
   }
}
