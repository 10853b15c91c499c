/*
 * Hosts the device-mapping dialog. The constructor builds a SelectDeviceSetViewModel from the
 * mapping tuples and the XL API service and makes it the DataContext, so the XAML bindings and the
 * handlers below all work on that one view model. Selection changes push the chosen
 * MappingFileDevice or ConflictNetwork into the view model, and row buttons select their own row
 * before asking the view model to identify a device. OK or Cancel records the choice in Answer,
 * and only OK then applies the mapping and resolves conflicts.
 */
using ActiproSoftware.Windows.Controls.Ribbon;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Vector.HardwareConfigurator.ConfigurationCommon;
using Vector.HardwareConfigurator.ConfigurationInterface;
using Vector.HardwareConfigurator.ConfigurationInterface.Dialog;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Common;
using Vector.HardwareConfigurator.ConfigurationInterface.Properties;
using Vector.HardwareConfigurator.ConfigurationInterface.Services;
using Vector.HardwareConfigurator.ConfigurationInterface.Utils;
using Vector.HardwareConfigurator.ConfigurationInterface.View;
using Vector.HardwareConfigurator.ConfigurationInterface.ViewModel;
using CloseOptions = Vector.HardwareConfigurator.ConfigurationInterface.Dialog.CloseOptions;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Dialog
{
    /// <summary>
    /// Das Fenster, in dem die Konfiguration auf das Device gemappt wird.
    /// </summary>
    public partial class SelectDevice: RibbonWindow
    {
        /// <summary>
        /// Possible buttons for the SelectDevice dialog
        /// </summary>
        public enum CloseOptions
        {
            /// <summary>
            /// Cancel
            /// </summary>
            kCancel,
            /// <summary>
            /// OK
            /// </summary>
            kOK

        };
        /// <summary>
        /// Anwser
        /// </summary>
        public CloseOptions Answer
        {
            // Only the button handlers set this, so if the window closes any other way it reads
            // kCancel, the enum's zero value.
            get;
            private set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectDevice" /> class.
        /// </summary>
        /// <param name="mappingInfo">The mapping information.</param>
        /// <param name="xlApiService">The xl API service.</param>
        /// <param name="checkForConflict">The check for conflict.</param>
        public SelectDevice(List<Tuple<string, string, int, List<Tuple<XL_DEVICE, bool>>>> mappingInfo, IXlApiService xlApiService, bool checkForConflict = true)
        {
            // CurrentTheme is a static, application-wide Actipro setting; it is switched to Luna
            // before InitializeComponent so that this window's controls are built under that
            // theme.
            if(ActiproSoftware.Windows.Themes.ThemeManager.CurrentTheme != ActiproSoftware.Windows.Themes.ThemeName.Luna.ToString())
            {
                ActiproSoftware.Windows.Themes.ThemeManager.CurrentTheme = ActiproSoftware.Windows.Themes.ThemeName.Luna.ToString();
                ActiproSoftware.Windows.Themes.ThemeManager.AreNativeThemesEnabled = true;
            }
            this.InitializeComponent();
            // The DialogService gets a delegate that returns this window, so the service the view
            // model uses can reach this dialog.
            this.SelectDeviceSetViewModel = new SelectDeviceSetViewModel(mappingInfo, new DialogService(() => { return this; }), xlApiService,checkForConflict);
            this.DataContext = this.SelectDeviceSetViewModel;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // Topmost and Activate bring the dialog in front of other windows when it opens.
            this.Topmost = true;
            this.Activate();
        }
        /// <summary>
        /// The view model of the dialog.
        /// </summary>
        public SelectDeviceSetViewModel SelectDeviceSetViewModel { get; set; }

        /// <summary>
        /// Liste die die Device zu den Netzen zuordnet
        /// </summary>
        public List<MappingFileDevice> Mapping
        {
            // Reads through to the view model, so it reflects ApplyMapping only after OK has run.
            get
            {
                return this.SelectDeviceSetViewModel.Mapping;
            }
        }

        /// <summary>
        /// Click Method of the OK button
        /// </summary>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Answer is set before DialogResult because assigning DialogResult closes a modal
            // window. Cancel also sets DialogResult to true, so callers must check Answer to tell
            // the two buttons apart.
            this.Answer = CloseOptions.kOK;
            this.DialogResult = true;
            this.Close();

            // Close does not end this handler, so the mapping is applied and conflicts are
            // resolved after the window has closed, through the view model that is still held in
            // SelectDeviceSetViewModel.
            this.SelectDeviceSetViewModel.ApplyMapping();
            this.SelectDeviceSetViewModel.SolveConflict();
        }

        /// <summary>
        /// Click Method of the Cancel button
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Answer = CloseOptions.kCancel;
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// A selected MappingFileDevice goes to SelectedMappingFileDevice. Any other selected item
        /// is cast to ConflictNetwork, giving null if it is not one, and this also shows
        /// LayoutConfigLight and hides LayoutErrorMessage. A non-ListBox sender or an empty
        /// selection changes nothing.
        /// </summary>
        private void Refresh_Layout(object sender, RoutedEventArgs e)
        {
            var listBox = sender as ListBox;
            if(listBox != null && listBox.SelectedItem != null)
            {
                if(listBox.SelectedItem is MappingFileDevice)
                {
                    this.SelectDeviceSetViewModel.SelectedMappingFileDevice = listBox.SelectedItem as MappingFileDevice;
                }
                else
                {
                    this.LayoutConfigLight.Visibility = Visibility.Visible;
                    this.LayoutErrorMessage.Visibility = Visibility.Collapsed;
                    this.SelectDeviceSetViewModel.SelectedConflictNetwork = listBox.SelectedItem as ConflictNetwork;
                }
            }
        }

        #region Help
        /// <summary>
        /// Selects the ListBoxItem that contains the given control, so using a button or combo box
        /// inside a row makes that row current. If no enclosing ListBoxItem is found, the selection
        /// is left as it is.
        /// </summary>
        private void AutoSelect(DependencyObject cb)
        {
            ListBoxItem lbitem = Search.FindParent<ListBoxItem>(cb);

            if (lbitem != null)
            {
                lbitem.IsSelected = true;
            }
        }

        private void Button_Click(object sender, ExecuteRoutedEventArgs e)
        {
            ActiproSoftware.Windows.Controls.Ribbon.Controls.Button control = sender as ActiproSoftware.Windows.Controls.Ribbon.Controls.Button;
            if (control != null)
            {
                // The row must be selected first, because the next line identifies whatever
                // lbMapping then has selected.
                this.AutoSelect(control);
                this.SelectDeviceSetViewModel.IdentifyDevice(this.lbMapping.SelectedItem as MappingFileDevice);
            }

        }

        private void cb_DropDownOpened(object sender, EventArgs e)
        {
            ActiproSoftware.Windows.Controls.Ribbon.Controls.ComboBox control = sender as ActiproSoftware.Windows.Controls.Ribbon.Controls.ComboBox;
            if (control != null)
            {
                // Opening a row's drop-down selects that row, in the same way the identify button
                // does.
                this.AutoSelect(control);
            }
        } 

        private void Button_TwinkleConflict(object sender, ExecuteRoutedEventArgs e)
        {
            ActiproSoftware.Windows.Controls.Ribbon.Controls.Button control = sender as ActiproSoftware.Windows.Controls.Ribbon.Controls.Button;
            if(control != null)
            {
                // The device comes from the ConflictNetwork that the button is bound to, not from
                // a list selection.
                this.SelectDeviceSetViewModel.IdentifyDevice((control.DataContext as ConflictNetwork).Device);
            }
                
        }
        /// <summary>
        /// This has the same effect as Button_TwinkleConflict and identifies the Device of the
        /// bound ConflictNetwork.
        /// </summary>
        private void Twinkle_Device(object sender, ExecuteRoutedEventArgs e)
        {
            ActiproSoftware.Windows.Controls.Ribbon.Controls.Button control = sender as ActiproSoftware.Windows.Controls.Ribbon.Controls.Button;
            if (control != null)
            {
                ConflictNetwork c = control.DataContext as ConflictNetwork;
                this.SelectDeviceSetViewModel.IdentifyDevice(c.Device);
            }
        }

        private void Button_ShowConfigurationSetHelp(object sender, ExecuteRoutedEventArgs e)
        {
            // Each help button creates its own DialogService bound to this window and shows
            // localized text that it looks up through the STRResourceManager singleton.
            new DialogService(() => { return this; }).ShowInfoPopUp(Singleton<STRResourceManager>.Instance.GetString(ResourceView.ConfigurationSetHelp));
        }

        private void Button_ShowConflictingConfigurationsHelp(object sender, ExecuteRoutedEventArgs e)
        {
            new DialogService(() => { return this; }).ShowInfoPopUp(Singleton<STRResourceManager>.Instance.GetString(ResourceView.ConflictingConfigurationsHelp));
        }

        #endregion
    }
}
