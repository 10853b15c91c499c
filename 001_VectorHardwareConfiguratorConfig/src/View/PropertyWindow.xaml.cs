/*
 * Code-behind for a property grid that shows the properties of the selected model. Only property
 * rows whose category is in a filter list bound from the view model stay visible. A caller can ask
 * for a property or category to be selected by name. That request is kept in AutoSelectProperty
 * and applied at once if the grid already shows the model, otherwise on a later selection change.
 * For ports it builds VLAN check boxes that add or remove VLAN membership, and it sizes the VLAN
 * or Filter scroll viewer to the space left in the grid. A template selector picks a list editor
 * or a combo box editor depending on whether the port is linked to a segment.
 */
using ActiproSoftware.Windows.Controls.Grids;
using ActiproSoftware.Windows.Controls.Grids.PropertyData;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Common;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Model;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Util;
using Vector.HardwareConfigurator.ConfigurationInterface.ViewModel;
using Vector.HardwareConfigurator.ConfigurationInterface.Utils;
using Vector.HardwareConfigurator.ConfigurationInterface.Help;

namespace Vector.HardwareConfigurator.ConfigurationInterface.View
{
   /// <summary>
   /// Interaktionslogik für "PropertyWindow.xaml"
   /// </summary>
   public partial class PropertyWindow : ConfigurationInterface.Item.Common.NotifiableUserControl
   {
      #region Dependency Properties

      /// <summary>
      /// Category names that stay visible; CustomFilterPredicate tests each grid item against this
      /// list, and UserControl_Loaded binds it to the view model's Filter.
      /// </summary>
      public static readonly DependencyProperty FilterProperty = DependencyProperty.Register("Filter",
                                                                     typeof(List<string>),
                                                                     typeof(PropertyWindow),
                                                                     new PropertyMetadata(new List<string>()));

      #endregion

      /// <summary>
      /// Height limit for the scroll viewer inside the VLAN or Filter category;
      /// SetScrollViewerMaxHeight recalculates it, and it is stored through the base class's
      /// SetField.
      /// </summary>
      private double mMaxScrollViewerHeight = 100;

      public double MaxScrollViewerHeight
      {
         get
         {
            return mMaxScrollViewerHeight;
         }

         set
         {
            SetField( ref mMaxScrollViewerHeight, value );
         }
      }

      public List<string> Filter
      {
         get { return (List<string>)GetValue( FilterProperty ); }
         set { SetValue( FilterProperty, value ); }
      }

      private object Source
      {
         get;
         set;
      }

      public PropertyWindow( )
      {
         InitializeComponent( );
      }

      /// <summary>
      /// Pending selection request: the model that must be shown and the name of the property or
      /// category to select in it; null when nothing is pending.
      /// </summary>
      private Tuple<ISelectableModel, string> AutoSelectProperty
      {
         get;
         set;
      }

      /// <summary>
      /// Stores the request first. If the grid already shows the requested model, the top-level
      /// items are searched for a property or category with that name, which is then selected,
      /// focused and cleared from the request. A matching category is also expanded. With no match,
      /// or with another model shown, the request stays pending for PropGrid_SelectionChanged.
      /// </summary>
      internal void SelectProperty ( Tuple<ISelectableModel, string> property )
      {
         AutoSelectProperty = property;

         if ( SelectedModel == property.Item1 )
         {
            foreach ( var item in propGrid.Items )
            {
               if ( item is PropertyDescriptorPropertyModel model && model.Name == AutoSelectProperty.Item2 )
               {

                  propGrid.SelectedItem = item;
                  propGrid.Focus( );

                  AutoSelectProperty = null;
                  return;
               }
               else if ( item is CategoryModel category && category.Name == AutoSelectProperty.Item2 )
               {
                  propGrid.SelectedItem = item;
                  propGrid.Focus( );

                  AutoSelectProperty = null;
                  category.IsExpanded = true;

                  return;
               }
            }
         }
      }

      public Port Port
      {
         get { return propGrid.DataObject as Port; }
      }

      public ISelectableModel SelectedModel
      {
         get { return propGrid.DataObject as ISelectableModel; }
      }

      /// <summary>
      /// Applies a pending request once the grid selects something and shows the requested model,
      /// using the same name search as SelectProperty. The request is cleared only if the grid
      /// already had a selected item; otherwise it stays pending, so a later selection change
      /// repeats the lookup and clears it then.
      /// </summary>
      private void PropGrid_SelectionChanged ( object sender, SelectionChangedEventArgs e )
      {
         if ( AutoSelectProperty != null )
         {
            if ( e.AddedItems.Count > 0 )
            {
               if ( AutoSelectProperty.Item1 == SelectedModel )
               {
                  if ( sender is PropertyGrid )
                  {
                     foreach ( var item in ( sender as PropertyGrid ).Items )
                     {
                        if ( item is PropertyDescriptorPropertyModel model && model.Name == AutoSelectProperty.Item2 )
                        {
                           if ( propGrid.SelectedItem != null )
                           {
                              AutoSelectProperty = null;
                           }

                           ( sender as PropertyGrid ).SelectedItem = item;
                           ( sender as PropertyGrid ).Focus( );
                           return;
                        }
                        else if ( item is CategoryModel category && category.Name == AutoSelectProperty.Item2 )
                        {
                           if ( propGrid.SelectedItem != null )
                           {
                              AutoSelectProperty = null;
                           }

                           ( sender as PropertyGrid ).SelectedItem = item;
                           ( sender as PropertyGrid ).Focus( );
                           category.IsExpanded = true;

                           return;
                        }
                     }
                  }
               }
            }
         }
      }

      /// <summary>
      /// F1 anywhere inside the control opens the help page for the property window.
      /// </summary>
      private void UserControl_PreviewKeyDown( object sender, KeyEventArgs e )
      {
         if ( e.Key == Key.F1 )
         {
            HelpReference.ShowHelp( HelpReference.URL.PropertyWindow );
         }
      }

      /// <summary>
      /// The filter is installed only when the DataContext is a PropertyWindowViewModel; with any
      /// other DataContext the grid stays unfiltered and Filter keeps its default.
      /// </summary>
      private void UserControl_Loaded( object sender, RoutedEventArgs e )
      {
         if ( DataContext is PropertyWindowViewModel viewModel )
         {
            var filterBinding = new Binding( "Filter" ) { Source = viewModel };

            SetBinding( FilterProperty, filterBinding );

            propGrid.DataFilter = new ActiproSoftware.Windows.Data.Filtering.PredicateFilter( CustomFilterPredicate );
         }
      }

      /// <summary>
      /// Property models pass when their Category is in Filter, and category editor models pass
      /// when their parent's name is; every other item is hidden. Example: with Filter {"General"},
      /// a property in "General" is shown and one in "VLAN" is hidden.
      /// </summary>
      private bool CustomFilterPredicate( object model )
      {
         if ( model is IPropertyModel property )
         {
            return Filter.Contains( property.Category );
         }

         else if ( model is CategoryEditorModel categoryEditor )
         {
            return Filter.Contains( categoryEditor.Parent.Name );
         }
         return false;
      }

      /// <summary>
      /// ToString returns the select caption, so any text shown for one of these items is that
      /// caption.
      /// </summary>
      private class MyCheckBox : ActiproSoftware.Windows.Controls.Ribbon.Controls.CheckBox
      {
         public override string ToString()
         {
            return ViewResources.Select;
         }
      }

      /// <summary>
      /// Rebuilds the items each time the combo box opens, so the list follows the current VLANs.
      /// For a Port it adds one check box per valid VLAN in the network of the port's linked
      /// segment, with the VLan in Tag. LinkedToSegment is read without a null check, so the port
      /// must be linked to a segment. This matches the template selector, which uses the combo box
      /// only for linked ports.
      /// </summary>
      private void OpenPortVLANContextMenu( object sender, EventArgs e )
      {
         if ( sender is ComboBox comboBox )
         {
            comboBox.Items.Clear();
            comboBox.Text = ViewResources.Select;
            if ( propGrid.DataObject is Port port )
            {
               foreach ( VLan vlan in port.LinkedToSegment.Network.VLans )
               {
                  if (vlan.IsValid)
                  {
                     MyCheckBox commonCheckBox = new MyCheckBox
                     {
                        Label = vlan.Name,
                        Tag = vlan,
                        Margin = new Thickness( -3, 0, -3, 0 ),
                     };
                     commonCheckBox.Command = new AddRemoveVLANCommand( commonCheckBox, port, vlan );
                     comboBox.Items.Add( commonCheckBox );
                  }
               }
            }

         }
      }

      /// <summary>
      /// Applies a click on a VLAN check box to a PhysicalPort. When unchecked, the exact VLan
      /// instance is removed if present, otherwise the first member with the same Name and
      /// Identifier.
      /// </summary>
      private void VLANTemplate_Click( object sender, ActiproSoftware.Windows.Controls.Ribbon.Controls.ExecuteRoutedEventArgs e )
      {
         if ( sender is ActiproSoftware.Windows.Controls.Ribbon.Controls.CheckBox checkBox )
         {
            PhysicalPort physicalPort = propGrid.DataObject as PhysicalPort;

            VLan vlan = checkBox.Tag as VLan;

            if ( checkBox.IsChecked == true )
            {
               physicalPort.Membership.Add( vlan );
            }
            else
            {
               if ( physicalPort.Membership.Contains( vlan ) )
               {
                  physicalPort.Membership.Remove( vlan );
               }
               else
               {
                  physicalPort.Membership.Remove( physicalPort.Membership.FirstOrDefault( x => ( x.Name == vlan.Name && x.Identifier == vlan.Identifier ) ) );
               }
            }
         }
      }

      /// <summary>
      /// Same membership toggle as VLANTemplate_Click, but triggered by a property change on the
      /// check box and acting on any Port.
      /// </summary>
      private void AddRemoveVLan( object sender, DependencyPropertyChangedEventArgs e )
      {
         if ( sender is ActiproSoftware.Windows.Controls.Ribbon.Controls.CheckBox checkBox )
         {
            Port port = propGrid.DataObject as Port;

            VLan vlan = checkBox.Tag as VLan;

            if ( checkBox.IsChecked == true )
            {
               port.Membership.Add( vlan );
            }
            else
            {
               if ( port.Membership.Contains( vlan ) )
               {
                  port.Membership.Remove( vlan );
               }
               else
               {
                  port.Membership.Remove( port.Membership.FirstOrDefault( x => ( x.Name == vlan.Name && x.Identifier == vlan.Identifier ) ) );
               }
            }
         }
      }

      /// <summary>
      /// One command per VLAN check box, holding the box, port and VLAN it acts on. The constructor
      /// checks the box when the port already has a member with the same Name and Identifier, so
      /// membership is matched by value, not only by reference. CanExecute always returns true, and
      /// CanExecuteChanged is never raised.
      /// </summary>
      private class AddRemoveVLANCommand : ICommand
      {
         ActiproSoftware.Windows.Controls.Ribbon.Controls.CheckBox cb;
         Port port;
         VLan vlan;

         public AddRemoveVLANCommand( ActiproSoftware.Windows.Controls.Ribbon.Controls.CheckBox cb, Port port, VLan vlan )
         {
            this.cb = cb;
            this.port = port;
            this.vlan = vlan;
            if ( port.Membership.FirstOrDefault( x => ( x.Name == vlan.Name && x.Identifier == vlan.Identifier ) ) != null )
            {
               cb.IsChecked = true;
            }
         }

         public event EventHandler CanExecuteChanged;

         public bool CanExecute( object parameter )
         {
            return true;
         }


         /// <summary>
         /// Reads the box's current state: checked adds the VLAN, and unchecked removes the same
         /// instance or, failing that, the first member equal by Name and Identifier.
         /// </summary>
         public void Execute( object parameter )
         {
            if ( cb.IsChecked == true )
            {
               port.Membership.Add( vlan );
            }
            else
            {
               if (port.Membership.Contains( vlan ))
               {
                  port.Membership.Remove( vlan );
               }
               else
               {
                  port.Membership.Remove( port.Membership.FirstOrDefault( x => ( x.Name == vlan.Name && x.Identifier == vlan.Identifier ) ) );
               }
             }
         }
      }

      private void CalculateScrollviewerMaxHeight( object sender, RoutedEventArgs e )
      {
         SetScrollViewerMaxHeight();
      }

      /// <summary>
      /// A Network uses the VLANScrollViewer in the "VLAN" category; any other object uses the
      /// FilterScrollViewer in "Filter". Nothing changes if that scroll viewer is not in the grid.
      /// Starting from the grid height minus 5, it subtracts each category row met before the
      /// target and the target row itself. Expanded categories before the target also subtract 22
      /// per child. Example: height 400, an expanded category 25 high with 4 children, then a VLAN
      /// row 25 high gives 395 - 25 - 88 - 25 = 257.
      /// </summary>
      private void SetScrollViewerMaxHeight()
      {
         var scrollviewerName = propGrid.DataObject is Network ? "VLANScrollViewer": "FilterScrollViewer";
         var categoryName = propGrid.DataObject is Network ? "VLAN" : "Filter";

         ScrollViewer scrollViewer = Search.FindChild<ScrollViewer>(propGrid, scrollviewerName);
         if ( scrollViewer != null) 
         {
            IEnumerable<PropertyGridItem> children = Search.FindVisualChildren<PropertyGridItem>(propGrid);

            double maxHeight = propGrid.ActualHeight - 5;
            foreach ( PropertyGridItem child in children )
            {
               if ( child.DataContext is CategoryModel cm )
               {
                  if( cm.Name == categoryName)
                  {
                     maxHeight -= child.ActualHeight;
                     break;
                  }
                  else
                  {
                     maxHeight -= child.ActualHeight;
                     if ( child.IsExpanded )
                     {
                        maxHeight -= 22 * cm.Children.Count;
                     }
                  }
               }
            }
            MaxScrollViewerHeight = maxHeight;
         }
      }
   }

   /// <summary>
   /// Selects the list editor for ports without a segment and the combo box editor for ports linked to a segment
   /// </summary>
   public class MyTemplateSelector : DataTemplateSelector
   {
      public DataTemplate PoolTemplate
      {
         get;
         set;
      }

      public DataTemplate LayoutTemplate
      {
         get;
         set;
      }

      /// <summary>
      /// Applies only to property models inside a grid that shows a Port. Unlinked ports get
      /// "ListEditorAsList" and linked ports get "ListEditorAsComboBox". Each template is looked up
      /// from resources on first use and then cached in its property, so later containers reuse it.
      /// Every other item gets null, which leaves the default template choice in place.
      /// </summary>
      public override DataTemplate SelectTemplate( object item, DependencyObject container )
      {
         if ( item is PropertyDescriptorPropertyModel model )
         {
            if ( container is FrameworkElement element)
            {
               PropertyGrid propGrid = Search.FindParent<PropertyGrid>(container);
               if ( propGrid.DataObject is Port port)
               {
                  if (port.LinkedToSegment == null)
                  {
                     if ( PoolTemplate == null )
                     {
                        PoolTemplate = element.FindResource( "ListEditorAsList" ) as DataTemplate;
                     }
                     return PoolTemplate;
                  }
                  else
                  {
                     if( LayoutTemplate == null )
                     {
                        LayoutTemplate = element.FindResource( "ListEditorAsComboBox" ) as DataTemplate;
                     }
                     return LayoutTemplate;
                  }
               }
            }
         }
         return null;
      }
   }
}
