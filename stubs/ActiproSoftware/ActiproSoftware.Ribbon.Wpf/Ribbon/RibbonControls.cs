// Stand-in for the third-party Actipro WPF control library (ActiproSoftware.Windows.Controls.Ribbon.Controls), not that library:
// thin ribbon controls over the plain WPF controls, with the members part 001 uses.
using System;
using System.Windows;
using System.Windows.Input;

namespace ActiproSoftware.Windows.Controls.Ribbon.Controls
{
   /// <summary>
   /// Data of a ribbon control's <c>Click</c>: the control that was executed.
   /// </summary>
   public class ExecuteRoutedEventArgs : RoutedEventArgs
   {
      public ExecuteRoutedEventArgs( RoutedEvent routedEvent, object source )
         : base( routedEvent, source )
      {
      }
   }

   /// <summary>
   /// A ribbon button: a WPF button whose <see cref="Click"/> carries <see cref="ExecuteRoutedEventArgs"/>.
   /// </summary>
   public class Button : System.Windows.Controls.Button
   {
      public static new readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent( "Click", RoutingStrategy.Bubble,
                                                                                             typeof( EventHandler<ExecuteRoutedEventArgs> ), typeof( Button ) );

      /// <summary>
      /// Raised when the button is executed (clicked or pressed with the keyboard).
      /// </summary>
      public new event EventHandler<ExecuteRoutedEventArgs> Click
      {
         add { AddHandler( ClickEvent, value ); }
         remove { RemoveHandler( ClickEvent, value ); }
      }

      protected override void OnClick( )
      {
         RaiseEvent( new ExecuteRoutedEventArgs( ClickEvent, this ) );
         base.OnClick( );
      }
   }

   /// <summary>
   /// A ribbon combo box; here a plain WPF combo box (<c>DropDownOpened</c>, <c>IsEditable</c>, <c>Items</c>, <c>Text</c>).
   /// </summary>
   public class ComboBox : System.Windows.Controls.ComboBox
   {
   }

   /// <summary>
   /// A ribbon check box whose caption is its <see cref="Label"/>.
   /// </summary>
   public class CheckBox : System.Windows.Controls.CheckBox
   {
      public static readonly DependencyProperty LabelProperty = DependencyProperty.Register( "Label", typeof( string ), typeof( CheckBox ),
                                                                                             new PropertyMetadata( null, OnLabelChanged ) );

      /// <summary>
      /// The caption shown beside the box.
      /// </summary>
      public string Label
      {
         get { return (string)GetValue( LabelProperty ); }
         set { SetValue( LabelProperty, value ); }
      }

      private static void OnLabelChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
      {
         ( (CheckBox)d ).Content = e.NewValue;
      }
   }

   /// <summary>
   /// A ribbon text box; here a plain WPF text box.
   /// </summary>
   public class TextBox : System.Windows.Controls.TextBox
   {
   }
}
