// Stand-in for the third-party Actipro WPF control library (ActiproSoftware.Windows.Controls.Grids.PropertyData), not that library:
// builds a property grid's categories and properties from a data object's property descriptors. Plain classes without WPF types.
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ActiproSoftware.Windows.Data.Filtering;

namespace ActiproSoftware.Windows.Controls.Grids.PropertyData
{
   /// <summary>
   /// What a property grid asks its data factory for: the object to show, the filter its items must
   /// pass and the order of the items.
   /// </summary>
   public interface IDataFactoryRequest
   {
      object DataObject { get; }

      PredicateFilter DataFilter { get; }

      DataModelSortComparer SortComparer { get; }
   }

   /// <summary>
   /// A request as a property grid makes it.
   /// </summary>
   public class DataFactoryRequest : IDataFactoryRequest
   {
      public DataFactoryRequest( object dataObject, PredicateFilter dataFilter, DataModelSortComparer sortComparer )
      {
         DataObject = dataObject;
         DataFilter = dataFilter;
         SortComparer = sortComparer ?? new DataModelSortComparer( );
      }

      public object DataObject { get; }

      public PredicateFilter DataFilter { get; }

      public DataModelSortComparer SortComparer { get; }
   }

   /// <summary>
   /// Creates the models of a data object through <see cref="TypeDescriptor"/>: one property model per
   /// browsable property (<see cref="CreatePropertyModel"/>), grouped into one <see cref="CategoryModel"/> per category.
   /// </summary>
   public class TypeDescriptorFactory
   {
      /// <summary>
      /// The categories of the request's data object, sorted by the request's comparer, each holding its
      /// properties that pass the request's filter, sorted the same way. A category none of whose
      /// properties passes is left out; so is everything when there is no data object.
      /// </summary>
      public IList<CategoryModel> CreateCategoryModels( IDataFactoryRequest request )
      {
         var categories = new List<CategoryModel>( );
         object target = request.DataObject;
         if ( target == null )
         {
            return categories;
         }

         IEnumerable<IPropertyModel> properties = TypeDescriptor.GetProperties( target )
                                                                .Cast<PropertyDescriptor>( )
                                                                .Where( descriptor => descriptor.IsBrowsable )
                                                                .Select( descriptor => CreatePropertyModel( target, descriptor, request ) )
                                                                .Where( property => property != null
                                                                                    && ( request.DataFilter == null || request.DataFilter.IsMatch( property ) ) );

         foreach ( IGrouping<string, IPropertyModel> group in properties.GroupBy( property => property.Category ) )
         {
            var category = new CategoryModel( group.Key );
            foreach ( IPropertyModel property in group.OrderBy( property => (IDataModel)property, request.SortComparer ) )
            {
               category.Children.Add( property );
            }
            categories.Add( category );
         }

         return categories.OrderBy( category => (IDataModel)category, request.SortComparer ).ToList( );
      }

      /// <summary>
      /// The model of one property of <paramref name="target"/>; null leaves the property out.
      /// </summary>
      protected virtual IPropertyModel CreatePropertyModel( object target, PropertyDescriptor propertyDescriptor, IDataFactoryRequest request )
      {
         return new PropertyDescriptorPropertyModel( target, propertyDescriptor );
      }
   }

   /// <summary>
   /// The order of a property grid's items: properties by their <c>Display(Order)</c> first, then every
   /// item by its display name.
   /// </summary>
   public class DataModelSortComparer : IComparer<IDataModel>
   {
      public virtual int Compare( IDataModel x, IDataModel y )
      {
         if ( ReferenceEquals( x, y ) )
         {
            return 0;
         }
         if ( x == null || y == null )
         {
            return x == null ? -1 : 1;
         }

         int? xOrder = ( x as PropertyDescriptorPropertyModel )?.Order;
         int? yOrder = ( y as PropertyDescriptorPropertyModel )?.Order;
         if ( xOrder != yOrder )
         {
            // An item with an order comes before one without.
            return ( xOrder ?? int.MaxValue ).CompareTo( yOrder ?? int.MaxValue );
         }

         return string.Compare( x.DisplayName, y.DisplayName, System.StringComparison.CurrentCultureIgnoreCase );
      }
   }
}
