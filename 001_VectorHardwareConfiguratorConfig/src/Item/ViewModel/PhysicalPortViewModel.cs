/*
 * Wraps a physical port for the layout view and adds two actions: making the hardware port blink
 * through the XL API service, and dragging the port onto segments. The full constructor passes the
 * selection, layout and drag services to PortViewModel and keeps the XL API and dialog services.
 * The short constructor sets none of these services. Both constructors go through the private
 * PhysicalPort setter, which subscribes to the model's PropertyChanged so that
 * IsInDictionaryAndLinked is refreshed whenever the port's segment link changes.
 */
using System;
using System.ComponentModel;
using GalaSoft.MvvmLight.CommandWpf;
using Vector.HardwareConfigurator.ConfigurationCommon;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Model;
using Vector.HardwareConfigurator.ConfigurationInterface.Services;
using System.Windows;
using System.Windows.Input;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Item.ViewModel
{
   public class PhysicalPortViewModel : PortViewModel
   {
      private readonly IXlApiService mXlApiService;
      private readonly IDialogService mDialogService;

      public PhysicalPort PhysicalPort
      {
         get { return Port as PhysicalPort; }
         private set 
         {
            // The base constructor has already stored the same port, so on construction this
            // removes a handler that was never added. That is harmless, and it keeps the model
            // from holding two subscriptions to this view model.
            PhysicalPort.PropertyChanged -= PhysialPort_PropertyChanged;
            Port = value;
            value.PropertyChanged += PhysialPort_PropertyChanged;
            RaisePropertyChanged(nameof(IsInDictionaryAndLinked));
         }
      }

      /// <summary>
      /// A dictionary port that is already linked to a segment cannot start a drag (see
      /// OnMouseMoveCommand).
      /// </summary>
      public bool IsInDictionaryAndLinked => IsInDictionary && Port.IsLinkedToSegment;

      public PhysicalPortViewModel(PhysicalPort pp, bool isInDictionary, ISelectionService selectionService,
                                   ILayoutService layoutService, IDragAndDropService dragAndDropService,
                                   IXlApiService xLApiService,
                                   IDialogService dialogService)
         : base(isInDictionary, pp, selectionService, layoutService, dragAndDropService)
      {
         PhysicalPort = pp;
         mXlApiService = xLApiService;
         mDialogService = dialogService;
         IsPhysical = true;
      }

      public PhysicalPortViewModel(PhysicalPort pp)
         : base(pp)
      {
         PhysicalPort = pp;
         IsPhysical = true;
      }

      public string PhysicalPortNumberForLayout => "[" + PhysicalPort.PhysicalPortNumber + "]";

      private RelayCommand mIdentifyCommand;
      /// <summary>
      /// Built on first access and reused afterwards. Any exception from the XL API is shown to the
      /// user as an error pop-up rather than passed on to the caller.
      /// </summary>
      public RelayCommand IdentifyCommand => mIdentifyCommand ?? (mIdentifyCommand = new RelayCommand(() =>
         {
            try
            {
               if (PhysicalPort.SupportTwinkle)
               {
                  // The number is reduced by one before it is passed on, so port number 3 sends 2
                  // to TwinklePort.
                  mXlApiService.TwinklePort(PhysicalPort.PhysicalPortNumberAsInt - 1);
               }
            }
            catch (Exception ex)
            {
               mDialogService.ShowErrorPopUp(ex.Message);
            }
         }));

      private RelayCommand<MouseEventArgs> mOnMouseMoveCommand;

      public RelayCommand<MouseEventArgs> OnMouseMoveCommand => mOnMouseMoveCommand ?? (mOnMouseMoveCommand =
             new RelayCommand<MouseEventArgs>(e =>
             {
                // The command can only run while this item is selected. DraggedModel is set before
                // the synchronous WPF DoDragDrop call and cleared once it returns, so segments can
                // show whether they would accept the port only for as long as the drag lasts. A
                // dictionary port is offered as a copy, and a port already placed in the layout is
                // offered as a move.
                if (e.LeftButton == MouseButtonState.Pressed && !IsInDictionaryAndLinked)
                {
                   mDragAndDropService.DraggedModel = PhysicalPort;
                   DragDrop.DoDragDrop((DependencyObject)e.Source, PhysicalPort, IsInDictionary ? DragDropEffects.Copy : DragDropEffects.Move);
                   mDragAndDropService.DraggedModel = null;
                }
             }, e => IsSelected));

      private void PhysialPort_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         // A change in the link changes IsInDictionaryAndLinked, which is computed from it, so the
         // view has to be told to read it again.
         if (e.PropertyName == nameof(Port.IsLinkedToSegment))
         {
            RaisePropertyChanged(nameof(IsInDictionaryAndLinked));
         }
      }
   }
}
