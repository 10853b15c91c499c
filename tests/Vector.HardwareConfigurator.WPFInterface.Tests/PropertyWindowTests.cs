using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ActiproSoftware.Windows.Controls.Grids.PropertyData;
using ActiproSoftware.Windows.Data.Filtering;
using Vector.HardwareConfigurator.ConfigurationInterface.AllUserControl;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Model;
using Vector.HardwareConfigurator.ConfigurationInterface.Utils;
using Vector.Networkinterfaces.ConfigData.Uplink;
using Xunit;

namespace Vector.HardwareConfigurator.WPFInterface.Tests
{
    /// <summary>
    /// The property window's grid as the program sets it up: its data factory, its category order and the
    /// selected model's category filter.
    /// </summary>
    public class PropertyWindowTests
    {
        [Fact]
        public void Grid_ShowsTheModelsCategories_GeneralFirst_AndAsksTheModelWhatIsEditable()
        {
            var uplink = new Uplink(new ObservableCollection<Uplink>(), "Uplink1");
            uplink.Connections.ItemSelected = UplinkType.USB;
            List<string> filter = uplink.GetFilterProperty();
            var request = new DataFactoryRequest(uplink, new PredicateFilter(model => model is IPropertyModel property && filter.Contains(property.Category)), new CategoryComparer());

            IList<CategoryModel> categories = new CustomDataFactory().CreateCategoryModels(request);

            Assert.Equal(new[] { "General", "Filter" }, categories.Select(category => category.Name));
            var general = categories[0].Children.Cast<CustomPropertyModel>().ToList();
            Assert.Equal("Name", general[0].Name);
            // A USB uplink is always active: its IsActive is not edited by hand.
            Assert.False(general.Single(property => property.Name == "IsActive").IsEnabled);
            Assert.True(general.Single(property => property.Name == "Name").IsEnabled);
        }
    }
}
