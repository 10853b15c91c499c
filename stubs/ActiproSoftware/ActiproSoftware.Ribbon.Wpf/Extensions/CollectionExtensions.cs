// Stand-in for the third-party Actipro WPF control library (ActiproSoftware.Windows.Extensions), not that library:
// the collection extension part 001 calls.
using System.Collections.Generic;

namespace ActiproSoftware.Windows.Extensions
{
   public static class CollectionExtensions
   {
      /// <summary>
      /// Adds every item of <paramref name="items"/> to <paramref name="collection"/>, in order.
      /// </summary>
      public static void AddRange<T>( this ICollection<T> collection, IEnumerable<T> items )
      {
         foreach ( T item in items )
         {
            collection.Add( item );
         }
      }
   }
}
