using ActiproSoftware.Windows.Controls.Grids.PropertyData;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Utils
{
    /// <summary>
    /// Puts "General" first and "Passive Bypass Relay State" second. All other categories keep the
    /// base sort order.
    /// </summary>
    public class CategoryComparer : DataModelSortComparer
    {
        const string FIRST_CATEGORY = "General";
        const string SECOND_CATEGORY = "Passive Bypass Relay State";

        public override int Compare(IDataModel x, IDataModel y)
        {

            // A General x comes before anything but another General, which counts as equal.
            if (x is ICategoryModel d1 && d1.Name == FIRST_CATEGORY)
            {
                if (y is ICategoryModel d2 && d2.Name == FIRST_CATEGORY)
                {
                    return 0;// 0 means at same position
                }
                return -1;// more only upto first position
            }
            // The second category sorts after General and before every other item.
            if (x is ICategoryModel d3 && d3.Name == SECOND_CATEGORY)
            {
                if (y is ICategoryModel)
                {
                    if (((ICategoryModel)y).Name == FIRST_CATEGORY)
                        return 1;// less means push down
                    if (((ICategoryModel)y).Name == SECOND_CATEGORY)
                        return 0;


                }
                return -1;

            }
            // Any ordinary x sorts after a General y or a second-category y.
            if (y is ICategoryModel)
            {
                if (((ICategoryModel)y).Name == FIRST_CATEGORY)
                    return 1;// less means push down
                if (((ICategoryModel)y).Name == SECOND_CATEGORY)
                    return 1;



            }

            // if Name is not General, then sort comparison is done by default behaviour.
            return base.Compare(x, y);

        }
    }
}
