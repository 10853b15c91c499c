/*
 * Holds the state and commands shared by every port in the layout view, whether physical or
 * virtual: whether the port sits in the dictionary, deleting it, and the context menus for adding
 * or moving it to other segments. The full constructor subscribes to the layout service's segment
 * and port events, and each one makes the menus rebuild. The menu properties create new MenuItem
 * objects each time they are read, so a change notification is enough to make bound menus show the
 * current layout. Add and Move both end in ILayoutService.AddPort. The only difference is that Add
 * copies a dictionary virtual port and Move does not.
 */
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Common;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Model;
using Vector.HardwareConfigurator.ConfigurationInterface.Services;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using GalaSoft.MvvmLight.CommandWpf;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Item.ViewModel
{
   public abstract class PortViewModel : SelectableViewModel
   {
      private bool mIsInDictionary;
      /// <summary>
      /// The port is stored in the Model property of the base class. The getter returns null if
      /// Model holds something other than a Port.
      /// </summary>
      public Port Port
      {
         get { return Model as Port; }
         protected set { Model = value; }
      }
      public bool IsInDictionary
      {
         get { return mIsInDictionary; }
         set { Set(()=>IsInDictionary, ref mIsInDictionary, value); }
      }

      private bool mIsPhysical;
      public bool IsPhysical
      {
         get { return mIsPhysical; }
         protected set { Set(()=>IsPhysical, ref mIsPhysical, value); }
      }

      private readonly ILayoutService mLayoutService;
      protected readonly IDragAndDropService mDragAndDropService;

      public bool SupportTwinkle => Port.SupportTwinkle;

      /// <summary>
      /// Each handler added here shares the lifetime of the layout service, because this
      /// constructor adds handlers and never removes them.
      /// </summary>
      public PortViewModel(bool isInDictionary, Port port, ISelectionService selectionService, ILayoutService layoutService, IDragAndDropService dragAndDropService)
         : base(selectionService)
      {
         Port = port;
         IsInDictionary = isInDictionary;
         mLayoutService = layoutService;
         mDragAndDropService = dragAndDropService;

         mLayoutService.SegmentAdded += SegmentAddedOrRemoved;
         mLayoutService.SegmentRemoved += SegmentAddedOrRemoved;
         mLayoutService.PortAdded += PortAdded;
         mLayoutService.PortRemoved += PortRemoved;
      }

      /// <summary>
      /// This constructor leaves the layout and drag-and-drop services unset and does not subscribe
      /// to layout events, so the menus never update for a view model built this way.
      /// </summary>
      public PortViewModel(Port port)
      {
         Port = port;
         IsInDictionary = false;
      }

      private void PortAdded(object sender, Port e)
      {
         UpdateMenus();
      }

      private void PortRemoved(object sender, Port e)
      {
         UpdateMenus();
      }

      private void SegmentAddedOrRemoved(object sender, Segment e)
      {
         UpdateMenus();
      }

      /// <summary>
      /// Raising change notifications makes the bindings read the two menu properties again, and
      /// each read builds a fresh item list from the current networks.
      /// </summary>
      private void UpdateMenus()
      {
         RaisePropertyChanged(nameof(AddToSegmentMenuItems));
         RaisePropertyChanged(nameof(MoveToSegmentMenuItems));
      }

      private RelayCommand mDeleteCommand;
      public RelayCommand DeleteCommand => mDeleteCommand ?? (mDeleteCommand = new RelayCommand(() =>
         {
            // The selection is adjusted while the port is still in the layout, and only after that
            // is the port removed.
            mLayoutService.SelectBeforeDelete(Port);
            mLayoutService.RemovePort(Port);
         }));

      public IEnumerable<MenuItem> AddToSegmentMenuItems => MoveOrAddSegmentMenuItems(false);
      public IEnumerable<MenuItem> MoveToSegmentMenuItems => MoveOrAddSegmentMenuItems(true);
      /// <summary>
      /// A network is listed only if it has at least one segment other than the one this port is
      /// linked to. Each listed network gets a header followed by its remaining segments. For
      /// example, with networks A{s1,s2} and B{s3} and the port linked to s3, the result is: A
      /// header, s1, s2. Network B is left out because its only segment is the one the port is
      /// already on.
      /// </summary>
      public IEnumerable<MenuItem> MoveOrAddSegmentMenuItems(bool isMove)
      {
         var items = new List<MenuItem>();
         foreach (var network in mLayoutService.Networks.Where(n => n.Segments.Any(s => !Equals(s, Port.LinkedToSegment))))
         {
            // This header cannot receive clicks (IsHitTestVisible is false) and has no command. It
            // only labels the segment entries that follow it.
            items.Add(new MenuItem
            {
               Header = network.Name,
               FontStyle = System.Windows.FontStyles.Italic,
               Foreground = Brushes.Gray,
               IsHitTestVisible = false,
            });
            // Each segment entry shows a small black bullet next to the segment name and passes
            // the segment itself as CommandParameter, so the chosen command receives the target
            // segment.
            items.AddRange(network.Segments.Where(s => s != Port.LinkedToSegment).Select(segment => new MenuItem { Header = new System.Windows.Controls.Primitives.BulletDecorator
                                                                                                                              {
                                                                                                                                 Bullet = new Ellipse
                                                                                                                                 {
                                                                                                                                    Height = 5,
                                                                                                                                    Width = 5,
                                                                                                                                    Fill = Brushes.Black,
                                                                                                                                    Margin = new System.Windows.Thickness(5, 0, 0, 0)
                                                                                                                                 },
                                                                                                                                 Child = new TextBlock
                                                                                                                                 {
                                                                                                                                    Text = segment.Name,
                                                                                                                                    Margin = new System.Windows.Thickness(10, 0, 0, 0)
                                                                                                                                 }
                                                                                                                              },
                                                                                                 Command = isMove ? MoveCommand : AddCommand,
                                                                                                 CommandParameter = segment }));
         }

         return items;
      }

      private RelayCommand<Segment> mAddCommand;
      public RelayCommand<Segment> AddCommand => 
         mAddCommand ?? (mAddCommand = new RelayCommand<Segment>(segment =>
            {
               // Physical ports pass false as the third AddPort argument, as the drop handlers in
               // SegmentViewModel do. The dictionary's virtual port adds a copy, as its drag does.
               // A port of any other type does nothing.
               if (Port is PhysicalPort)
               {
                  mLayoutService.AddPort((PhysicalPort)Port, segment, false);
               }
               else if (Port is VirtualPort)
               {
                  mLayoutService.AddPort(IsInDictionary ? new VirtualPort((VirtualPort)Port) : (VirtualPort)Port, segment);
               }
            }));

      private RelayCommand<Segment> mMoveCommand;
      public RelayCommand<Segment> MoveCommand => 
         mMoveCommand ?? (mMoveCommand = new RelayCommand<Segment>(segment =>
            {
               // This mirrors AddCommand, except that a virtual port is always passed as it is and
               // never copied, even when it comes from the dictionary.
               if (Port is PhysicalPort)
               {
                  mLayoutService.AddPort((PhysicalPort) Port, segment, false);
               }
               else if (Port is VirtualPort)
               {
                  mLayoutService.AddPort((VirtualPort) Port, segment);
               }
            }));
   }
}
