using System;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Util;
using Vector.HardwareConfigurator.ConfigurationInterface.Utils.Event;
using Xunit;

// The dirty flag goes through one process-wide event manager, so tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Vector.HardwareConfigurator.WPFInterface.Tests
{
    /// <summary>
    /// Unsaved changes: a property marked DirtyCfg reports a real change through the event manager
    /// that the main view model listens to.
    /// </summary>
    public class DirtyFlagTests
    {
        [Fact]
        public void DirtyCfgProperty_ReportsOnlyRealChanges()
        {
            var vlan = new VLan("Vlan", 10);
            int reported = 0;
            EventHandler handler = (sender, e) => reported++;
            InternEventManager.Instance.DirtyEvent += handler;
            try
            {
                vlan.Name = "Other";
                vlan.Name = "Other";
                vlan.IsVisible = false;
            }
            finally
            {
                InternEventManager.Instance.DirtyEvent -= handler;
            }

            Assert.Equal(1, reported);
        }
    }
}
