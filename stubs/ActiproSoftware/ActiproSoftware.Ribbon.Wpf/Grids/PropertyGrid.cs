// Stand-in for the third-party Actipro WPF control library (ActiproSoftware.Windows.Controls.Grids), not that library:
// a property grid as a WPF list box of category and property rows. Which rows it shows is worked out
// by the plain PropertyData classes (TypeDescriptorFactory, DataModelSortComparer, PredicateFilter).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using ActiproSoftware.Windows.Controls.Grids.PropertyData;
using ActiproSoftware.Windows.Data.Filtering;

namespace ActiproSoftware.Windows.Controls.Grids
{
   /// <summary>
   /// Shows the properties of <see cref="DataObject"/> by category. The rows come from <see cref="DataFactory"/>,
   /// pass <see cref="DataFilter"/> and are ordered by <see cref="SortComparer"/>; <see cref="PropertyEditors"/>
   /// choose the value editors. Selection is the list box's (<c>SelectedItem</c>, <c>SelectionChanged</c>);
   /// a category row opens and closes with its <see cref="PropertyGridItem.IsExpanded"/>.
   /// </summary>
   public class PropertyGrid : ListBox
   {
      #region Dependency Properties

      public static readonly DependencyProperty DataObjectProperty = DependencyProperty.Register( "DataObject", typeof( object ), typeof( PropertyGrid ),
                                                                                                  new PropertyMetadata( null, OnDataObjectChanged ) );

      public static readonly DependencyProperty DataFilterProperty = DependencyProperty.Register( "DataFilter", typeof( PredicateFilter ), typeof( PropertyGrid ),
                                                                                                  new PropertyMetadata( null, OnRowsChanged ) );

      public static readonly DependencyProperty DataFactoryProperty = DependencyProperty.Register( "DataFactory", typeof( TypeDescriptorFactory ), typeof( PropertyGrid ),
                                                                                                   new PropertyMetadata( null, OnRowsChanged ) );

      public static readonly DependencyProperty SortComparerProperty = DependencyProperty.Register( "SortComparer", typeof( DataModelSortComparer ), typeof( PropertyGrid ),
                                                                                                    new PropertyMetadata( null, OnRowsChanged ) );

      #endregion

      #region Routed Events

      public static readonly RoutedEvent ItemExpandedEvent = EventManager.RegisterRoutedEvent( "ItemExpanded", RoutingStrategy.Bubble, typeof( RoutedEventHandler ), typeof( PropertyGrid ) );

      public static readonly RoutedEvent ItemCollapsedEvent = EventManager.RegisterRoutedEvent( "ItemCollapsed", RoutingStrategy.Bubble, typeof( RoutedEventHandler ), typeof( PropertyGrid ) );

      public static readonly RoutedEvent RootItemChangedEvent = EventManager.RegisterRoutedEvent( "RootItemChanged", RoutingStrategy.Bubble, typeof( RoutedEventHandler ), typeof( PropertyGrid ) );

      /// <summary>
      /// A category row was opened.
      /// </summary>
      public event RoutedEventHandler ItemExpanded
      {
         add { AddHandler( ItemExpandedEvent, value ); }
         remove { RemoveHandler( ItemExpandedEvent, value ); }
      }

      /// <summary>
      /// A category row was closed.
      /// </summary>
      public event RoutedEventHandler ItemCollapsed
      {
         add { AddHandler( ItemCollapsedEvent, value ); }
         remove { RemoveHandler( ItemCollapsedEvent, value ); }
      }

      /// <summary>
      /// The rows were rebuilt for a new <see cref="DataObject"/>.
      /// </summary>
      public event RoutedEventHandler RootItemChanged
      {
         add { AddHandler( RootItemChangedEvent, value ); }
         remove { RemoveHandler( RootItemChangedEvent, value ); }
      }

      #endregion

      private readonly ObservableCollection<IDataModel> mRows = new ObservableCollection<IDataModel>( );
      private readonly TypeDescriptorFactory mDefaultFactory = new TypeDescriptorFactory( );
      private IList<CategoryModel> mCategories = new List<CategoryModel>( );
      private bool mIsRefreshPending;
      private bool mIsRootChanged;

      public PropertyGrid( )
      {
         ItemsSource = mRows;
         HorizontalContentAlignment = HorizontalAlignment.Stretch;
         ItemTemplateSelector = new PropertyGridRowTemplateSelector( );
         ValueTemplateSelector = new PropertyEditorTemplateSelector( this );
         Grid.SetIsSharedSizeScope( this, true );
      }

      /// <summary>
      /// The object whose properties the grid shows.
      /// </summary>
      public object DataObject
      {
         get { return GetValue( DataObjectProperty ); }
         set { SetValue( DataObjectProperty, value ); }
      }

      /// <summary>
      /// The filter each property (or category editor) must pass to be shown; none shows all.
      /// </summary>
      public PredicateFilter DataFilter
      {
         get { return (PredicateFilter)GetValue( DataFilterProperty ); }
         set { SetValue( DataFilterProperty, value ); }
      }

      /// <summary>
      /// The factory that creates the property models; a plain <see cref="TypeDescriptorFactory"/> when not set.
      /// </summary>
      public TypeDescriptorFactory DataFactory
      {
         get { return (TypeDescriptorFactory)GetValue( DataFactoryProperty ); }
         set { SetValue( DataFactoryProperty, value ); }
      }

      /// <summary>
      /// The order of categories and properties; a plain <see cref="DataModelSortComparer"/> when not set.
      /// </summary>
      public DataModelSortComparer SortComparer
      {
         get { return (DataModelSortComparer)GetValue( SortComparerProperty ); }
         set { SetValue( SortComparerProperty, value ); }
      }

      /// <summary>
      /// The value editors for particular properties; other properties get an editor for their type.
      /// </summary>
      public Collection<PropertyEditor> PropertyEditors { get; } = new Collection<PropertyEditor>( );

      /// <summary>
      /// Chooses each property row's value editor (from <see cref="PropertyEditors"/> or by the value's type).
      /// </summary>
      public DataTemplateSelector ValueTemplateSelector { get; }

      private static void OnDataObjectChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
      {
         var grid = (PropertyGrid)d;
         grid.mIsRootChanged = true;
         grid.ScheduleRefresh( );
      }

      private static void OnRowsChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
      {
         ( (PropertyGrid)d ).ScheduleRefresh( );
      }

      /// <summary>
      /// The rows are rebuilt once the changes that come together (a new object and its filter) have all arrived.
      /// </summary>
      private void ScheduleRefresh( )
      {
         if ( !mIsRefreshPending )
         {
            mIsRefreshPending = true;
            Dispatcher.BeginInvoke( DispatcherPriority.Background, new Action( Refresh ) );
         }
      }

      /// <summary>
      /// Rebuilds the rows: each category followed, when it is expanded, by its properties. The first row is selected.
      /// </summary>
      public void Refresh( )
      {
         mIsRefreshPending = false;
         foreach ( CategoryModel category in mCategories )
         {
            category.PropertyChanged -= OnCategoryPropertyChanged;
         }

         var request = new DataFactoryRequest( DataObject, DataFilter, SortComparer );
         mCategories = ( DataFactory ?? mDefaultFactory ).CreateCategoryModels( request );

         mRows.Clear( );
         foreach ( CategoryModel category in mCategories )
         {
            mRows.Add( category );
            if ( category.IsExpanded )
            {
               foreach ( IDataModel child in category.Children )
               {
                  mRows.Add( child );
               }
            }
            category.PropertyChanged += OnCategoryPropertyChanged;
         }

         if ( mRows.Count > 0 )
         {
            SelectedIndex = 0;
         }

         if ( mIsRootChanged )
         {
            mIsRootChanged = false;
            RaiseEvent( new RoutedEventArgs( RootItemChangedEvent, this ) );
         }
      }

      private void OnCategoryPropertyChanged( object sender, PropertyChangedEventArgs e )
      {
         if ( e.PropertyName != nameof( ICategoryModel.IsExpanded ) || !( sender is CategoryModel category ) )
         {
            return;
         }

         int index = mRows.IndexOf( category );
         if ( index < 0 )
         {
            return;
         }

         if ( category.IsExpanded )
         {
            for ( int i = 0; i < category.Children.Count; i++ )
            {
               mRows.Insert( index + 1 + i, category.Children[i] );
            }
         }
         else
         {
            foreach ( IDataModel child in category.Children )
            {
               mRows.Remove( child );
            }
         }

         object source = ItemContainerGenerator.ContainerFromItem( category ) ?? this;
         RaiseEvent( new RoutedEventArgs( category.IsExpanded ? ItemExpandedEvent : ItemCollapsedEvent, source ) );
      }

      protected override DependencyObject GetContainerForItemOverride( )
      {
         return new PropertyGridItem( );
      }

      protected override bool IsItemItsOwnContainerOverride( object item )
      {
         return item is PropertyGridItem;
      }

      /// <summary>
      /// A category row's <see cref="PropertyGridItem.IsExpanded"/> follows its category; a property row is shown
      /// and enabled as its model's <c>IsVisible</c>/<c>IsEnabled</c> say, where the model has them.
      /// </summary>
      protected override void PrepareContainerForItemOverride( DependencyObject element, object item )
      {
         base.PrepareContainerForItemOverride( element, item );
         var container = (PropertyGridItem)element;
         if ( item is ICategoryModel )
         {
            container.SetBinding( PropertyGridItem.IsExpandedProperty, new Binding( nameof( ICategoryModel.IsExpanded ) ) { Mode = BindingMode.TwoWay } );
         }
         else
         {
            container.SetBinding( IsEnabledProperty, new Binding( "IsEnabled" ) { FallbackValue = true } );
            container.SetBinding( VisibilityProperty, new Binding( "IsVisible" ) { Converter = new BooleanToVisibilityConverter( ), FallbackValue = Visibility.Visible } );
         }
      }
   }

   /// <summary>
   /// A row of a <see cref="PropertyGrid"/>; its data context is the row's category or property model.
   /// </summary>
   public class PropertyGridItem : ListBoxItem
   {
      public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register( "IsExpanded", typeof( bool ), typeof( PropertyGridItem ),
                                                                                                  new FrameworkPropertyMetadata( false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault ) );

      /// <summary>
      /// Whether the row's category shows its properties.
      /// </summary>
      public bool IsExpanded
      {
         get { return (bool)GetValue( IsExpandedProperty ); }
         set { SetValue( IsExpandedProperty, value ); }
      }
   }
}
