// Stand-in for the third-party Actipro WPF control library (ActiproSoftware.Windows.Controls.Grids), not that library:
// value editors of a property grid's rows and the templates of its rows.
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls.Grids.PropertyData;

namespace ActiproSoftware.Windows.Controls.Grids
{
   /// <summary>
   /// The value editor of the properties with <see cref="PropertyName"/> and/or of <see cref="PropertyType"/>.
   /// </summary>
   public class PropertyEditor
   {
      public string PropertyName { get; set; }

      public Type PropertyType { get; set; }

      public DataTemplate ValueTemplate { get; set; }

      /// <summary>
      /// Chooses the editor; when it chooses none, <see cref="ValueTemplate"/> or the editor for the value's type is used.
      /// </summary>
      public DataTemplateSelector ValueTemplateSelector { get; set; }

      internal bool IsFor( PropertyDescriptorPropertyModel property )
      {
         return ( PropertyName == null || PropertyName == property.Name )
                && ( PropertyType == null || PropertyType.IsAssignableFrom( property.ValueType ) );
      }
   }

   /// <summary>
   /// The templates of the rows and of the default value editors, from PropertyGridTemplates.xaml.
   /// </summary>
   internal static class PropertyGridTemplates
   {
      private static ResourceDictionary sTemplates;

      internal static DataTemplate Get( string key )
      {
         if ( sTemplates == null )
         {
            sTemplates = new ResourceDictionary
            {
               Source = new Uri( "/ActiproSoftware.Ribbon.Wpf;component/Grids/PropertyGridTemplates.xaml", UriKind.Relative )
            };
         }
         return (DataTemplate)sTemplates[key];
      }
   }

   /// <summary>
   /// A category row shows its name with an open/close toggle; a property row its name and value editor.
   /// </summary>
   internal class PropertyGridRowTemplateSelector : DataTemplateSelector
   {
      public override DataTemplate SelectTemplate( object item, DependencyObject container )
      {
         return PropertyGridTemplates.Get( item is ICategoryModel ? "CategoryRowTemplate" : "PropertyRowTemplate" );
      }
   }

   /// <summary>
   /// The value editor of a property row: the first of the grid's <see cref="PropertyGrid.PropertyEditors"/> that is for
   /// the property and gives a template, else a check box for booleans, a combo box for values from a fixed set,
   /// a list for collections and a text box for everything else.
   /// </summary>
   public class PropertyEditorTemplateSelector : DataTemplateSelector
   {
      private readonly PropertyGrid mGrid;

      public PropertyEditorTemplateSelector( PropertyGrid grid )
      {
         mGrid = grid;
      }

      public override DataTemplate SelectTemplate( object item, DependencyObject container )
      {
         if ( !( item is PropertyDescriptorPropertyModel property ) )
         {
            return null;
         }

         foreach ( PropertyEditor editor in mGrid.PropertyEditors.Where( e => e.IsFor( property ) ) )
         {
            DataTemplate template = editor.ValueTemplateSelector?.SelectTemplate( item, container ) ?? editor.ValueTemplate;
            if ( template != null )
            {
               return template;
            }
         }

         Type type = property.ValueType;
         if ( type == typeof( bool ) || type == typeof( bool? ) )
         {
            return PropertyGridTemplates.Get( "BooleanEditorTemplate" );
         }
         if ( property.StandardValues != null )
         {
            return PropertyGridTemplates.Get( "StandardValuesEditorTemplate" );
         }
         if ( typeof( IEnumerable ).IsAssignableFrom( type ) && type != typeof( string ) )
         {
            return PropertyGridTemplates.Get( "CollectionEditorTemplate" );
         }
         return PropertyGridTemplates.Get( "TextEditorTemplate" );
      }
   }
}
