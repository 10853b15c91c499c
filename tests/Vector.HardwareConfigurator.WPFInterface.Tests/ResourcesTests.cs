using Vector.HardwareConfigurator.ConfigurationInterface.Item.Util;
using Vector.HardwareConfigurator.ConfigurationInterface.Properties;
using Vector.HardwareConfigurator.ConfigurationInterface.Resource.Template;
using Vector.HardwareConfigurator.ConfigurationInterface.View;
using Xunit;

namespace Vector.HardwareConfigurator.WPFInterface.Tests
{
    /// <summary>
    /// The program's texts: each strongly-typed resource class finds its .resx under the manifest
    /// name it asks for.
    /// </summary>
    public class ResourcesTests
    {
        [Fact]
        public void EachResourceClass_ReadsItsTexts()
        {
            Assert.Equal("Are you sure you want to exit?", Resources.AreYouSure);
            Assert.Equal("Cancel", ResourceView.Cancel);
            Assert.Equal("Select", ViewResources.Select);
            Assert.Equal("＋ Add bridge port", TemplateResources.Add);
            Assert.Equal("All Filters Selected", FilterResource.AllFiltersSelected);
            Assert.Equal("All VLANs selected", HardwareConfigurator.ConfigurationInterface.Obsolete.GUIDataModel.Resource.AllVLANSelected);
        }
    }
}
