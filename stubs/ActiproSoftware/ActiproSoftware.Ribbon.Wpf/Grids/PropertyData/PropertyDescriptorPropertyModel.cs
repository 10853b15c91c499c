// Stand-in for the third-party Actipro WPF control library (ActiproSoftware.Windows.Controls.Grids.PropertyData), not that library:
// a property model over a System.ComponentModel.PropertyDescriptor. Plain class without WPF types.
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace ActiproSoftware.Windows.Controls.Grids.PropertyData
{
   /// <summary>
   /// One property of <see cref="Target"/>, read and written through its <see cref="PropertyDescriptor"/>.
   /// <see cref="Value"/> and <see cref="ValueAsString"/> report changes of the target's property.
   /// </summary>
   public class PropertyDescriptorPropertyModel : DataModelBase, IPropertyModel
   {
      public PropertyDescriptorPropertyModel( object target, PropertyDescriptor propertyDescriptor )
      {
         Target = target;
         PropertyDescriptor = propertyDescriptor ?? throw new ArgumentNullException( nameof( propertyDescriptor ) );

         if ( target is INotifyPropertyChanged notifier )
         {
            notifier.PropertyChanged += new TargetListener( this, notifier ).OnPropertyChanged;
         }
         else if ( target != null )
         {
            propertyDescriptor.AddValueChanged( target, ( s, e ) => OnValueChanged( ) );
         }
      }

      public object Target { get; }

      public PropertyDescriptor PropertyDescriptor { get; }

      public override string Name => PropertyDescriptor.Name;

      public override string DisplayName => PropertyDescriptor.DisplayName;

      public string Category => PropertyDescriptor.Category;

      public string Description => PropertyDescriptor.Description;

      public bool IsReadOnly => PropertyDescriptor.IsReadOnly;

      public Type ValueType => PropertyDescriptor.PropertyType;

      /// <summary>
      /// The position given by the property's <see cref="DisplayAttribute"/> (Order), or null.
      /// </summary>
      public int? Order => ( PropertyDescriptor.Attributes[typeof( DisplayAttribute )] as DisplayAttribute )?.GetOrder( );

      public object Value
      {
         get { return PropertyDescriptor.GetValue( Target ); }
         set
         {
            PropertyDescriptor.SetValue( Target, value );
            // A target without change notification reports through the descriptor's ValueChanged; a notifying
            // target need not raise for every property, so the change is reported here too.
            if ( Target is INotifyPropertyChanged )
            {
               OnValueChanged( );
            }
         }
      }

      /// <summary>
      /// The value as text through the property's type converter; set parses the text the same way.
      /// </summary>
      public string ValueAsString
      {
         get { return PropertyDescriptor.Converter.ConvertToString( Value ); }
         set { Value = PropertyDescriptor.Converter.ConvertFromString( value ); }
      }

      /// <summary>
      /// The values the property can take (enums, booleans), or null when any value goes.
      /// </summary>
      public ICollection StandardValues
      {
         get
         {
            TypeConverter converter = PropertyDescriptor.Converter;
            return converter.GetStandardValuesSupported( ) ? converter.GetStandardValues( ) : null;
         }
      }

      private void OnTargetPropertyChanged( object sender, PropertyChangedEventArgs e )
      {
         if ( string.IsNullOrEmpty( e.PropertyName ) || e.PropertyName == Name )
         {
            OnValueChanged( );
         }
      }

      /// <summary>
      /// Passes the target's changes on while the model lives; a model the grid has dropped is not kept alive by its target.
      /// </summary>
      private sealed class TargetListener
      {
         private readonly WeakReference<PropertyDescriptorPropertyModel> mModel;
         private readonly INotifyPropertyChanged mTarget;

         public TargetListener( PropertyDescriptorPropertyModel model, INotifyPropertyChanged target )
         {
            mModel = new WeakReference<PropertyDescriptorPropertyModel>( model );
            mTarget = target;
         }

         public void OnPropertyChanged( object sender, PropertyChangedEventArgs e )
         {
            if ( mModel.TryGetTarget( out PropertyDescriptorPropertyModel model ) )
            {
               model.OnTargetPropertyChanged( sender, e );
            }
            else
            {
               mTarget.PropertyChanged -= OnPropertyChanged;
            }
         }
      }

      private void OnValueChanged( )
      {
         NotifyPropertyChanged( nameof( Value ) );
         NotifyPropertyChanged( nameof( ValueAsString ) );
      }
   }
}
