// Stand-in for the third-party Actipro WPF control library (ActiproSoftware.Windows.Data.Filtering), not that library:
// a data filter that asks a predicate.
using System;

namespace ActiproSoftware.Windows.Data.Filtering
{
   /// <summary>
   /// A filter that lets through the items its predicate accepts.
   /// </summary>
   public class PredicateFilter
   {
      private readonly Predicate<object> mPredicate;

      public PredicateFilter( Predicate<object> predicate )
      {
         mPredicate = predicate ?? throw new ArgumentNullException( nameof( predicate ) );
      }

      /// <summary>
      /// Whether <paramref name="item"/> passes the filter.
      /// </summary>
      public bool IsMatch( object item )
      {
         return mPredicate( item );
      }
   }
}
