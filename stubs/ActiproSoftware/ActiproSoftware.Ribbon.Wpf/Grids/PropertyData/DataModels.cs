// Stand-in for the third-party Actipro WPF control library (ActiproSoftware.Windows.Controls.Grids.PropertyData), not that library:
// the data models a property grid shows (categories and properties). Plain classes without WPF types.
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace ActiproSoftware.Windows.Controls.Grids.PropertyData
{
   /// <summary>
   /// An item that a property grid shows: a category or a property.
   /// </summary>
   public interface IDataModel : INotifyPropertyChanged
   {
      /// <summary>
      /// The name that identifies the item (a property's name, a category's name).
      /// </summary>
      string Name { get; }

      /// <summary>
      /// The text the grid shows for the item.
      /// </summary>
      string DisplayName { get; }
   }

   /// <summary>
   /// A category that groups properties.
   /// </summary>
   public interface ICategoryModel : IDataModel
   {
      bool IsExpanded { get; set; }

      ObservableCollection<IDataModel> Children { get; }
   }

   /// <summary>
   /// A property of the grid's data object.
   /// </summary>
   public interface IPropertyModel : IDataModel
   {
      /// <summary>
      /// The name of the category the property belongs to.
      /// </summary>
      string Category { get; }

      object Target { get; }

      object Value { get; set; }
   }

   /// <summary>
   /// Base of the data models: change notification.
   /// </summary>
   public abstract class DataModelBase : IDataModel
   {
      public event PropertyChangedEventHandler PropertyChanged;

      public abstract string Name { get; }

      public virtual string DisplayName => Name;

      /// <summary>
      /// Raises <see cref="PropertyChanged"/>.
      /// </summary>
      protected virtual void OnPropertyChanged( PropertyChangedEventArgs e )
      {
         PropertyChanged?.Invoke( this, e );
      }

      /// <summary>
      /// Raises <see cref="PropertyChanged"/> for <paramref name="propertyName"/>.
      /// </summary>
      protected void NotifyPropertyChanged( string propertyName )
      {
         OnPropertyChanged( new PropertyChangedEventArgs( propertyName ) );
      }

      public override string ToString( )
      {
         return DisplayName;
      }
   }

   /// <summary>
   /// A category of properties; it starts expanded.
   /// </summary>
   public class CategoryModel : DataModelBase, ICategoryModel
   {
      private readonly string mName;
      private bool mIsExpanded = true;

      public CategoryModel( string name )
      {
         mName = name;
      }

      public override string Name => mName;

      public bool IsExpanded
      {
         get { return mIsExpanded; }
         set
         {
            if ( mIsExpanded != value )
            {
               mIsExpanded = value;
               NotifyPropertyChanged( nameof( IsExpanded ) );
            }
         }
      }

      /// <summary>
      /// The category's properties, in display order.
      /// </summary>
      public ObservableCollection<IDataModel> Children { get; } = new ObservableCollection<IDataModel>();
   }

   /// <summary>
   /// An editor that edits a whole category at once; <see cref="Parent"/> is that category.
   /// </summary>
   public class CategoryEditorModel : DataModelBase
   {
      public CategoryEditorModel( ICategoryModel parent )
      {
         Parent = parent;
      }

      public ICategoryModel Parent { get; }

      public override string Name => Parent.Name;
   }
}
