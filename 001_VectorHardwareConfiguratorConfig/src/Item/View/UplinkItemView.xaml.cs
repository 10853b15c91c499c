/*
 * Code-behind for an uplink item that is shown only on the uplink tab. Its selection focus element
 * is the Border named MainBorder, found by name inside MainContentControl's visual tree.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Common;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.ViewModel;
using Vector.HardwareConfigurator.ConfigurationInterface.Utils;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Item.View
{
    public partial class UplinkItemView : SelectableUserControl
    {
        protected override UIElement GetSelectionFocusElement()
        {
            // First throws if the Border is not yet in the visual tree.
            return MainContentControl.FindVisualChildren<Border>().First(b => b.Name == "MainBorder");
        }

        protected override Func<TabType, bool> IsVisibleInTab()
        {
            return tab => tab == TabType.UPLINK;
        }

        public UplinkItemView()
        {
            InitializeComponent();
        }
    }
}
