#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Vector.VTP.Control;
using Vector.VTP.ControlPlugin.Properties;
using Vector.VTP.ControlPlugin.Services;
using Vector.VTP.ControlPlugin.Services.Models;
using Vector.VTP.Core.Plugin.AddInViews_V2;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using CommonServiceLocator;
using Microsoft.Win32;
using System.Diagnostics;

#endregion

namespace Vector.VTP.ControlPlugin.ViewModels
{
    public class ChannelMappingViewModel : ViewModelBase
    {
        #region Private fields
        private const uint cChannelMappingViewHelpId = 1006;

        /// <summary>
        /// Contains the elements for the Application DataGrid
        /// </summary>
        private ObservableCollection<Application> mApplicationList;

        /// <summary>
        /// Contains the elements for the Assignment ListView
        /// </summary>
        private ObservableCollection<AssignmentNode> mAssignmentList;

        /// <summary>
        /// Contains the elements for the Nodes (HWs) ListView
        /// </summary>
        private ObservableCollection<HardwareNode> mNodeList = new ObservableCollection<HardwareNode>();

        /// <summary>
        /// Contains the elements for the UnavailableHardware ListView
        /// </summary>
        private ObservableCollection<HardwareNode> mUnavailableHardwareList = new ObservableCollection<HardwareNode>();

        /// <summary>
        /// Contains the selected tree node, if the selection is changed
        /// </summary>
        private TreeNode mSelectedItemTreeView;

        /// <summary>
        /// Contains the selected node in the application view, if the selection is changed
        /// </summary>
        private Application mSelectedItemApplicationView;

        /// <summary>
        /// Contains a list of all selected Application items, if the selection is changed
        /// </summary>
        private List<Application> mSelectedItemsApplicationView;

        /// <summary>
        /// Starts true until GetDriverSync reads the real state.
        /// </summary>
        private bool mDriverSyncIsActive = true;
        /// <summary>
        /// Cleared only when the driver reports the outdated-driver result.
        /// </summary>
        private bool mUsbDriverSyncStateSupported = true;

        public IKernelConnection KernelConnection;

        /// <summary>
        /// Needed to list deleted applications so that they can be deleted in XLAPI Instance
        /// </summary>
        private List<Application> mDeletedApplications = new List<Application>();

        /// <summary>
        /// Set when a row is added by the user, and reset on every refresh from the driver.
        /// </summary>
        public bool NewRowCreated;

        #endregion

        #region public access methods
        /// <summary>
        /// Button width for UI to use
        /// </summary>
        public int ButtonWidth
        {
            // Width comes from the shared locale-resize service, so all buttons match the current
            // language.
            get { return ControlResizeForLocaleService.Instance.ButtonWidth; }
        }

        /// <summary>
        /// Returns the Help File ID for the ChannelMapping View
        /// </summary>
        public uint HelpId
        {
            get { return cChannelMappingViewHelpId; }
        }

        /// <summary>
        /// Shows whether the configuration is different from the one applied in the Kernel
        /// </summary>
        public bool ConfigurationDirty { get; set; }

        public bool DriverSyncIsActive
        {
            get { return mDriverSyncIsActive; }
            set
            {
                mDriverSyncIsActive = value;
                RaisePropertyChanged("DriverSyncIsActive");
            } 
        }

        public bool UsbDriverSyncStateSupported
        {
            get { return mUsbDriverSyncStateSupported; }
            set 
            { 
                mUsbDriverSyncStateSupported = value;
                RaisePropertyChanged("UsbDriverSyncStateSupported");
            }
        }

        /// <summary>
        /// Contains the elements for the Application DataGrid
        /// </summary>
        public ObservableCollection<Application> ApplicationList
        {
            // Created lazily, so callers never see null even before the constructor's setup.
            get { return mApplicationList ?? (mApplicationList = new ObservableCollection<Application>()); }
            set
            {
                mApplicationList = value;
                RaisePropertyChanged("ApplicationList");
            }
        }

        /// <summary>
        /// Contains the elements for the Assignment ListView
        /// </summary>
        public ObservableCollection<AssignmentNode> AssignmentList
        {
            get { return mAssignmentList ?? (mAssignmentList = new ObservableCollection<AssignmentNode>()); }
            set
            {
                mAssignmentList = value;
                RaisePropertyChanged("AssignmentList");
            }
        }

        /// <summary>
        /// Contains the Topics of the details view for the selected item of the common tree view
        /// </summary>
        public ObservableCollection<Topic> SelectedItemDetails
        {
            // The details follow the selected node type. Other or null selections give an empty
            // collection, so the details pane clears.
            get
            {
                var hardwareNode = mSelectedItemTreeView as HardwareNode;
                if (hardwareNode != null)
                    return hardwareNode.Info.TreeNodeDetails;

                var channelNode = mSelectedItemTreeView as ChannelNode;
                if (channelNode != null)
                    return channelNode.Info.TreeNodeDetails;

                var assignmentNode = mSelectedItemTreeView as AssignmentNode;
                if (assignmentNode != null)
                    return assignmentNode.Info.TreeNodeDetails;

                return new ObservableCollection<Topic>();
            }
        }


        /// <summary>
        /// Returns or sets the selected Tree Node information
        /// </summary>
        public TreeNode SelectedItemTreeView
        {
            get { return mSelectedItemTreeView; }
            set
            {
                mSelectedItemTreeView = value;
                RaisePropertyChanged("SelectedItemTreeView");
                // Details are derived from the selection, so they are announced together.
                RaisePropertyChanged("SelectedItemDetails");
            }
        }

        /// <summary>
        /// Returns or sets the selected application for the Application Datagrid
        /// </summary>
        public Application SelectedItemApplicationView
        {
            get { return mSelectedItemApplicationView; }
            set
            {
                mSelectedItemApplicationView = value;
                RaisePropertyChanged("SelectedItemApplicationView");
            }
        }

        /// <summary>
        /// Returns or sets a list of selected application for the ApplicationGrid
        /// </summary>
        public List<Application> SelectedItemsApplicationView
        {
            get { return mSelectedItemsApplicationView; }
            set
            {
                mSelectedItemsApplicationView = value;
                RaisePropertyChanged("SelectedItemsApplicationView");
            }
        }

        /// <summary>
        /// Contains the elements for the Hardware Tree View
        /// This is not files like the other Xml Nodes, because this should be initialized only on startup (not every time the tab is clicked)
        /// </summary>
        public ObservableCollection<HardwareNode> NodeList
        {
            get { return mNodeList; }
        }

        public Color BackgroundColorFocusedTreeItem
        {
            // Tracks the system highlight colour, so focused tree items follow the Windows theme.
            get { return SystemColors.HighlightColor; }
        }

        public IControlServiceClient ControlServiceClient { get; set; }

        /// <summary>
        /// Needed to display correct labels for drivers in quick version
        /// </summary>
        public VHardwareType VectorHwType { get; internal set; }

        #endregion

        #region Constructor of ChannelMappingViewModel

        /// <summary>
        /// Constructor - creates view model for channel mapping
        /// initializes the viewmodel with default xml nodes to generate default applications and assignments
        /// </summary>
        public ChannelMappingViewModel()
        {
            // Defaults must exist before the assignment rows, because rows are generated from the
            // applications' buses.
            SetUpDefaultApplications();
            ConstructDefaultAssignmentList();
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets the Application Configuration from the XL API and generates the corresponding data for the tree, list and a detailed view
        /// If this functions finishes successfully, the old data sets will be overwritten. Otherwise the old data will be used.
        /// </summary>
        public void GetApplicationConfig()
        {
            using (new WaitCursorService())
            {
                NewRowCreated = false;
                // Everything is cleared and rebuilt from defaults first. Any early return below
                // therefore leaves a default-only view, not the previous data.
                NodeList.Clear();
                AssignmentList.Clear();

                // Exceptions from clearing the application list are swallowed, so the refresh
                // continues with whatever the list still holds.
                try
                {
                    ApplicationList.Clear();
                }
                catch (Exception)
                { }
                SetUpDefaultApplications();
                ConstructDefaultAssignmentList();

                if (ControlServiceClient == null)
                {
                    SendStatusMessage(0, Resources.ErrorLevelError, Resources.ChannelMappingErrorControlServiceClient);
                    return;
                }

                // Each driver query stops the refresh at its first failure and reports that step's
                // own error message.
                IVectorDriverConfiguration driverConfig;
                if (!ControlServiceClient.GetVectorDriverConfiguration(out driverConfig).Succeeded)
                {
                    SendStatusMessage(0, Resources.ErrorLevelError, Resources.ChannelMappingErrorDriverConfiguration);
                    return;
                }

                CommonDrvStruct cmnDrvConfig = new CommonDrvStruct();
                if (!driverConfig.GetXlCommonDriverConfig(out cmnDrvConfig).Succeeded)
                {
                    SendStatusMessage(0, Resources.ErrorLevelError, Resources.ChannelMappingErrorXLAPICommonDrvConfig);
                    return;
                }

                // deviceCount 0 ends the refresh after the lists were reset to defaults. The view
                // then shows only default applications and unassigned rows.
                int deviceCount = (int)cmnDrvConfig.deviceCount;        // number of drivers (0 = i.e CANoe/Analyzer or CAPL2Embedded user application)
                int channelCount = (int)cmnDrvConfig.channelCount;
                int deviceCfgSizeDll = (int)cmnDrvConfig.deviceCfgSizeDll;
                int channelCfgSizeDll = (int)cmnDrvConfig.channelCfgSizeDll;
                var deviceCfg = new DeviceDrvStruct[deviceCount];
                var channelCfg = new ChannelDrvStruct[channelCount];

                // The arrays are sized from the common config before this check. The two calls
                // below may replace them and update the counts through ref.
                if (deviceCount == 0)
                    return;

                if (!driverConfig.GetXlDeviceDriverConfig(out deviceCfg, ref deviceCfgSizeDll, ref deviceCount).Succeeded)
                {
                    SendStatusMessage(0, Resources.ErrorLevelError, Resources.ChannelMappingErrorDeviceDrvConfig);
                    return;
                }

                if (!driverConfig.GetXlChannelDriverConfig(out channelCfg, ref channelCfgSizeDll, ref channelCount).Succeeded)
                {
                    SendStatusMessage(0, Resources.ErrorLevelError, Resources.ChannelMappingErrorChannelDrvConfig);
                    return;
                }

                // Reapply new configuration based on XLAPI driver configuration
                CreateTreeViewAndApplicationData(ref driverConfig, ref deviceCfg, ref channelCfg);

                // Create items and structure for the hardware tree view element that is not available and is not displayed in the regular tree view as unavailable
                CreateTreeViewForUnavailableHardware(deviceCfg);
               
            }
        }

        /// <summary>
        /// The caller must have set ControlServiceClient; it is used here without a check.
        /// </summary>
        public void CreateTreeViewForUnavailableHardware(DeviceDrvStruct[] devDrvStruct)
        {
            // Rebuilt on every refresh. The nodes are created again, so stale unavailable devices
            // do not accumulate.
            mUnavailableHardwareList.Clear();
            VtpAppChannelAssignmentList appChAssignments;
            // Uses the full assignment list from the service, not per channel. This is how it
            // finds assignments whose hardware is not in the device array.
            if (ControlServiceClient.GetAppChannelAssignments(out appChAssignments).Succeeded)
            {
                foreach (VAppChannelAssignment val in appChAssignments)
                {
                    ApplicationType itemAppType = Application.ParseApplicationTypeFromAppName(val.AppName);
                    var assignment = TreeNodeFactory.CreateAssignmentNode(val.AppName + " " + val.BusType, val.AppName, val.BusType,
                                                itemAppType, new ObservableCollection<Topic>(), null, null, val.AppChannelIdx + 1);


                    // update ApplicationList so that it contains all application changes also if no device or channel is present
                    if (!ApplicationList.Any(x => x.ApplicationName.Equals(assignment.ApplicationName)))
                            ApplicationList.Add(new Application(assignment.ApplicationName));

                    // Add application channel assignment that was found for two special cases, special case 1..'vdrv device'
                    if (val.HwType.Equals(VXlHwType.Vector_Driver))
                        continue;
                    if (val.HwType.Equals(VXlHwType.Virtual_Eth_Phy))
                        continue;
                    if (val.HwType.Equals(VXlHwType.Virtual_Ctrl))
                        continue;
                    // Assignments on these special hardware types never get an
                    // unavailable-hardware node. They still keep the application entry added
                    // above.
                    if (val.HwType == VXlHwType.Application_Configuration) // Special hardware type, which is used for configuring application's CAN 3 ... CAN 64
                        continue;

                    // General hardware is not connected or in it's own project and will be added to the  unavailable hardware list
                    if (!devDrvStruct.Any(x => x.hwType.Equals((uint)val.HwType)))
                    {
                        // save parent items for this assignment, in case the hardware is not actually connected (Only saved in mUnavailabletHardwarelist)
                        ObservableCollection<Topic> hwTopics = new ObservableCollection<Topic>();
                        ObservableCollection<object> hwChildren = new ObservableCollection<object>();
                        HardwareNode parentHw;
                        // One placeholder node per missing hardware type. Later assignments of the
                        // same type reuse it and add channels under it.
                        if (!mUnavailableHardwareList.Any(x => x.HwType.Equals(val.HwType)))
                        {
                            string hwName;
                            if (!ControlAPI.GetXlHardwareName(VectorHwType, val.HwType, out hwName).Succeeded)
                                hwName = string.Format(Resources.ChannelMappingUnknownHwLabel, (uint)val.HwType);

                            parentHw = TreeNodeFactory.CreateHardwareNode(hwName + " " + Resources.ChannelMappingTabUnavailableHardwareHint, 0, val.HwType, 0,
                                                                      0, "", "", false, hwTopics, hwChildren);

                            mUnavailableHardwareList.Add(parentHw);
                        }
                        else
                        {
                            parentHw = mUnavailableHardwareList.First(x => x.HwType.Equals(val.HwType));
                        }

                        #region Create items and structure for the hardware tree view element that is not available

                        #region Add next level of tree list
                        if (parentHw == null) return; // no parent item, something went wrong

                        assignment.ParentHardware = parentHw;
                        var parentChannel = new ObservableCollection<ChannelNode>();
                        // Children of a hardware node are always channel nodes here, so the cast
                        // holds for nodes built in this method.
                        foreach (var child in parentHw.TreeNodeChildren)
                            parentChannel.Add((ChannelNode)child);

                        // Reuses an existing placeholder channel with the same index. Otherwise it
                        // creates one labelled with the 1-based number, e.g. HwChannel 0 gives
                        // "Channel 1".
                        if (parentChannel.Any(x => x.Index.Equals(val.HwChannel)))
                        {
                            assignment.ParentChannel = parentChannel.First(x => x.Index.Equals(val.HwChannel));
                            var parentCh = parentChannel.First(x => x.Index.Equals(val.HwChannel));
                            parentCh.TreeNodeChildren.Add(assignment);
                            CreateDetailsForChannelNode(ref parentCh);
                        }
                        else
                        {
                            var channel = TreeNodeFactory.CreateChannelNode("Channel " + (val.HwChannel + 1), val.BusType, val.HwChannel, "", 0, 0, false, new ObservableCollection<Topic>(), new ObservableCollection<object>());
                            channel.TreeNodeParent = parentHw;
                            assignment.ParentChannel = channel;
                            channel.TreeNodeChildren.Add(assignment);
                            parentHw.TreeNodeChildren.Add(channel);
                            CreateDetailsForChannelNode(ref channel);
                        }
                        #endregion

                        #region Add corresponding details
                        // Prefers the node already in AssignmentList, usually a default row, and
                        // points it at the placeholder hardware. This avoids adding a duplicate
                        // row. The newly built node still sits under the channel in the tree.
                        var assignmentNode = AssignmentList.FirstOrDefault(x => x.AssignmentNumber.Equals(assignment.AssignmentNumber)
                                                                        && x.BusType.Equals(assignment.BusType) && x.ApplicationType.Equals(assignment.ApplicationType)
                                                                        && x.ApplicationName.Equals(assignment.ApplicationName));
                        if (assignmentNode != null)
                        {
                            assignmentNode.ParentChannel = assignment.ParentChannel;
                            assignmentNode.ParentHardware = assignment.ParentHardware;
                            CreateDetailsForAssignmentNode(ref assignmentNode);
                        }
                        else
                        {
                            AssignmentList.Add(assignment);
                            CreateDetailsForAssignmentNode(ref assignment);
                            UpdateMaxNumberChannelsForNewAssignment(assignment);
                        }

                        CreateDetailsForHardwareNode(ref parentHw);
                        #endregion


                        #endregion
                    }
                    else // general hardware is connected, application node is in assignment list, no detail required
                    {
                        // For connected hardware the node was already placed by
                        // CreateTreeViewAndApplicationData. Here it is only added if missing, and
                        // the channel maximum is updated.
                        var existingAssignment = AssignmentList.FirstOrDefault(x => x.AssignmentNumber.Equals(assignment.AssignmentNumber)
                                                                        && x.BusType.Equals(assignment.BusType) && x.ApplicationType.Equals(assignment.ApplicationType)
                                                                        && x.ApplicationName.Equals(assignment.ApplicationName));
                        if(existingAssignment == null)
                            AssignmentList.Add(assignment);
                        else
                        {
                            // The maximum check below then runs against the existing node, which
                            // has the same number and bus anyway.
                            assignment = existingAssignment;
                        }
                        UpdateMaxNumberChannelsForNewAssignment(assignment);
                    }
                }

                // The unavailable nodes are appended after the connected devices, so they are
                // always listed last.
                foreach (var hardwareNode in mUnavailableHardwareList)
                    NodeList.Add(hardwareNode);
            }
        }

        public void CreateTreeViewAndApplicationData(ref IVectorDriverConfiguration driverConfig, ref DeviceDrvStruct[] devDrvStruct, ref ChannelDrvStruct[] chDrvStruct)
        {
            if(driverConfig == null)
                return;

            // All hardware nodes share this one topic collection. Each node's details are replaced
            // later by CreateDetailsForHardwareNode.
            ObservableCollection<Topic> parentTopic = new ObservableCollection<Topic>();

            // fill nodes, channels and assignments as found in the driver configuration (known from XLAPI control API)      
            foreach (var devDrvRow in devDrvStruct)
            {
                // cut 'general' hardware from list of hwNodes, because we do not want 'vdrv', 'vTScanner' 'virtual' or 'user' devices in this list
                if (devDrvRow.hwType == (uint)VXlHwType.Vector_Driver ||
                    devDrvRow.hwType == (uint)VXlHwType.Virtual_Eth_Phy ||
                    devDrvRow.hwType == (uint)VXlHwType.Virtual_Ctrl)
                    continue;

                ObservableCollection<object> parentTreeNode = new ObservableCollection<object>();

                string drvVersion = "";
                // Version fields stay empty when the driver does not report a version.
                if (devDrvRow.driverVersion != null)
                    drvVersion = devDrvRow.driverVersion.Major + "." + devDrvRow.driverVersion.Minor + "." + devDrvRow.driverVersion.Build;
                string fwVersion = "";
                if (devDrvRow.fwVersion != null)
                    fwVersion = devDrvRow.fwVersion.Major + "." + devDrvRow.fwVersion.Minor + "." + devDrvRow.fwVersion.Build;

                // The serial number is zero-padded to six digits. For example, 1234 becomes
                // "001234".
                var hw = TreeNodeFactory.CreateHardwareNode(devDrvRow.name + " (" + string.Format("{0:D6}", devDrvRow.serialNumber) + ")",
                                            devDrvRow.hwIndex,
                                            (VXlHwType)devDrvRow.hwType,
                                            devDrvRow.articleNumber,
                                            devDrvRow.serialNumber,
                                            drvVersion,
                                            fwVersion,
                                            true,
                                            parentTopic,
                                            parentTreeNode);

                // Walks the device's slice of the flat channel array: indices run from
                // channelStartIndex up to channelStartIndex + channelCount - 1. For example, a
                // device with start index 4 and 2 channels reads chDrvStruct[4] and
                // chDrvStruct[5]. The array must therefore be at least that long for every device
                // row.
                for (uint i = devDrvRow.channelStartIndex; i < devDrvRow.channelCount + devDrvRow.channelStartIndex; i++)
                {
                    var channel = TreeNodeFactory.CreateChannelNode(
                                                    chDrvStruct[i].trxName,
                                                    (VXlBusType)chDrvStruct[i].busType,
                                                    (chDrvStruct[i].channelIndex - devDrvRow.channelStartIndex),
                                                    chDrvStruct[i].trxName,
                                                    chDrvStruct[i].channelCapabilities,
                                                    chDrvStruct[i].channelBusActiveCapabilities,
                                                    true,
                                                    new ObservableCollection<Topic>(),
                                                    new ObservableCollection<object>());

                    channel.TreeNodeParent = hw;
                    parentTreeNode.Add(channel);

                    VtpAppChannelAssignmentList appChService;
                    if (driverConfig.GetAppChannelAssignments(chDrvStruct[i].channelIndex, out appChService).Succeeded)
                    {
                        #region assignments
                        foreach (var item in appChService)
                        {
                            var itemAppType = Application.ParseApplicationTypeFromAppName(item.AppName);
                            // An assignment is identified by application name, bus type,
                            // application type and 1-based assignment number. The driver's
                            // AppChannelIdx is 0-based, so driver index 0 matches assignment
                            // number 1.
                            var assignment = AssignmentList.FirstOrDefault(x => x.ApplicationName.Equals(item.AppName)
                                                                                && x.BusType.Equals(item.BusType) && x.ApplicationType.Equals(itemAppType)
                                                                                && x.AssignmentNumber.Equals(item.AppChannelIdx + 1));
                            // If no default or earlier assignment matches, a new node is created
                            // and attached to this channel. Its application is added to
                            // ApplicationList when the driver knows the name but the defaults do
                            // not.
                            if (assignment == null)
                            {
                                assignment = TreeNodeFactory.CreateAssignmentNode(item.AppName + " " + item.BusType, item.AppName,
                                                                                  item.BusType, itemAppType, new ObservableCollection<Topic>(), null, null, item.AppChannelIdx + 1);

                                assignment.ParentChannel = channel;
                                assignment.ParentHardware = hw;
                                AssignmentList.Add(assignment);

                                if (!ApplicationList.Any(x => x.ApplicationName.Equals(assignment.ApplicationName))) //add app to list if known by xlapi, but not default -> continue in for
                                    ApplicationList.Add(new Application(assignment.ApplicationName));
                            }
                            else
                            {
                                // remove old channel node
                                if(assignment.ParentChannel != null && assignment.ParentHardware != null)
                                    assignment.ParentChannel.TreeNodeChildren.Remove(assignment);

                                assignment.ParentChannel = channel;
                                assignment.ParentHardware = hw;
                            }

                            CreateDetailsForAssignmentNode(ref assignment);
                            // This keeps the application's per-bus MaxNumberOfChannels at least as
                            // large as the highest assignment number the driver reports. Any
                            // missing lower-numbered assignment rows are filled in.
                            UpdateMaxNumberChannelsForNewAssignment(assignment);

                            channel.TreeNodeChildren.Add(assignment);
                        }
                        #endregion
                    }

                    CreateDetailsForChannelNode(ref channel);
                }

                CreateDetailsForHardwareNode(ref hw);
                mNodeList.Add(hw);
            }

            // The tree and lists now mirror the driver, so nothing is pending to apply.
            ConfigurationDirty = false;
        }

        public void UpdateMaxNumberChannelsForNewAssignment(AssignmentNode assignment)
        {
            var parentApp = ApplicationList.FirstOrDefault(x => x.ApplicationName.Equals(assignment.ApplicationName));
            // Returns when the application is unknown, or when the bus already allows at least
            // this assignment number. Only a larger number grows the list.
            if (parentApp == null || !(parentApp.GetBusByType(assignment.BusType).MaxNumberOfChannels < assignment.AssignmentNumber))
                return; // no parent app or do not need to update Max Number of Channels

            // Create entries that are not yet in list
            for (uint assignmentNumber = parentApp.GetBusByType(assignment.BusType).MaxNumberOfChannels + 1; assignmentNumber < assignment.AssignmentNumber; assignmentNumber++)
            {
                var bus = parentApp.GetBusByType(assignment.BusType);
                var assignmentBeforeNewAssignment = TreeNodeFactory.CreateAssignmentNode(assignment.ApplicationName + " " + bus.BusName, assignment.ApplicationName,
                                                    bus.BusType, bus.ApplicationType, new ObservableCollection<Topic>(), null, null, assignmentNumber);
                AssignmentList.Add(assignmentBeforeNewAssignment);
            }

            // Set last, because the loop bound reads the old maximum on every pass.
            parentApp.GetBusByType(assignment.BusType).MaxNumberOfChannels = assignment.AssignmentNumber;
        }

        /// <summary>
        /// This function creates the Detail Informations for a channel (corresponding hw and assignments)
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        public void CreateDetailsForChannelNode(ref ChannelNode channel)
        {
            #region CreateItemsForDetailViewInformation
            var infoTopicCollection = new ObservableCollection<Topic>();

            #region ChannelInfo
            // Requires TreeNodeParent to be set. Both creation paths assign it before calling
            // this.
            string channelTopicHeader = Resources.ChannelMappingDetailViewDeviceNameLabel + " (" + channel.TreeNodeParent.Name + ")";
            var channelTopicDetails = new ObservableCollection<Detail>();

            var ChannelInx = new Detail { Name = Resources.ChannelMappingDetailViewChannelLabel, Value = (channel.Index + 1).ToString() };
            var ChannelTrx = new Detail { Name = Resources.ChannelMappingDetailViewTransceiverLabel, Value = channel.TrxName };

            channelTopicDetails.Add(ChannelInx);
            channelTopicDetails.Add(ChannelTrx);

            var channelTopic = new Topic(channelTopicHeader, channel.TreeNodeParent.TreeNodeImage, ref channelTopicDetails);

            infoTopicCollection.Add(channelTopic);
            #endregion

            // get all assignments that are available in the channel (if any)
            if (channel.TreeNodeChildren.Any())
            {
                #region AssignmentInfo
                var assignedAppsTopicDetails = new ObservableCollection<Detail>();
                // Every child of a channel is an assignment node here, so the typed foreach cast
                // holds.
                foreach (AssignmentNode child in channel.TreeNodeChildren)
                {
                    var item = new Detail { Name = child.DisplayedName, DetailImage = child.TreeNodeImage };
                    assignedAppsTopicDetails.Add(item);
                }

                var assignedAppsTopic = new Topic(Resources.ChannelMappingDetailViewAssignedAppsLabel,
                        new BitmapImage(new Uri("pack://application:,,,/Vector.VTP.ControlPlugin;component/Resources/detailedViewAssigned_16.png")),
                        ref assignedAppsTopicDetails);

                infoTopicCollection.Add(assignedAppsTopic);
                #endregion
            }
            #endregion

            // Replaces the channel's details so that they reflect the assignments currently
            // attached.
            channel.Info.TreeNodeDetails = infoTopicCollection;
        }

        /// <summary>
        /// This function creates the Detail Informations
        /// </summary>
        /// <param name="assignment"></param>
        /// <returns></returns>
        public void CreateDetailsForAssignmentNode(ref AssignmentNode assignment)
        {
            var assignedTopicDetails = new ObservableCollection<Detail>();

            var assignmentInx = new Detail { Name = Resources.ChannelMappingDetailViewChannelLabel, Value = (assignment.AssignmentNumber).ToString() };
            var busType = new Detail { Name = Resources.ChannelMappingDetailViewBusTypeLabel, Value = assignment.BusType.ToString() };
            // The assignment must have a parent channel. Callers only build details after setting
            // ParentChannel.
            var parentChannel = new Detail { Name = Resources.ChannelMappingDetailViewAssignedToLabel, Value = assignment.ParentChannel.Name, DetailImage = assignment.ParentChannel.TreeNodeImage };

            assignedTopicDetails.Add(assignmentInx);
            assignedTopicDetails.Add(busType);
            assignedTopicDetails.Add(parentChannel);
            var assignedTopic = new Topic(Resources.ChannelMappingApplicationGridNameColumn + " (" + assignment.ApplicationName + ")", assignment.TreeNodeImage, ref assignedTopicDetails);


            var assignmentTopicCollection = new ObservableCollection<Topic>();
            assignmentTopicCollection.Add(assignedTopic);

            // Called again after each reassignment so the "assigned to" detail shows the new
            // channel.
            assignment.Info.TreeNodeDetails = assignmentTopicCollection;
        }
        
        /// <summary>
        /// This function creates the Detail Informations for a hardware node (channels)
        /// </summary>
        /// <param name="hw"></param>
        /// <returns></returns>
        public void CreateDetailsForHardwareNode(ref HardwareNode hw)
        {
            #region CreateItemsForDetailViewInformation
            var infoTopicCollection = new ObservableCollection<Topic>();

            #region HwInfo
            var articleNumber = new Detail { Name = Resources.ChannelMappingDetailViewArticleNumberLabel, Value = hw.ArticleNumber };
            var serialNumber = new Detail { Name = Resources.ChannelMappingDetailViewSerialNumberLabel, Value = hw.SerialNumber };
            var drvVersion = new Detail { Name = Resources.ChannelMappingDetailViewDriverVersionLabel, Value = hw.DriverVersion };
            var fwVersion = new Detail { Name = Resources.ChannelMappingDetailViewFirmwareVersionLabel, Value = hw.FirmwareVersion };

            var hwDetails = new ObservableCollection<Detail>();
            hwDetails.Add(articleNumber);
            hwDetails.Add(serialNumber);
            hwDetails.Add(drvVersion);
            hwDetails.Add(fwVersion);

            var hwDetailTopic = new Topic(Resources.ChannelMappingDetailViewDeviceNameLabel + " (" + hw.Name + ")", hw.TreeNodeImage, ref hwDetails);

            infoTopicCollection.Add(hwDetailTopic);
            #endregion

            #region add links to configuration dialogs if Ethernet or time sync channels are available
            // Configuration-dialog links are only shown for non-remote kernels. The launch methods
            // themselves only warn on a remote kernel and still continue.
            if (!(KernelConnection is IRemoteCoreConnection)) // block configuration dialogs for remote kernel, because we don't know, whether it's local or remote
            {
                bool EditETH = false;
                bool EditTS = false;
                foreach (ChannelNode ch in hw.TreeNodeChildren)
                {
                    // Bit 36 of the channel capabilities is used here as the Ethernet flag and bit
                    // 37 as the time sync flag. The 1UL shift keeps the mask 64-bit; an int shift
                    // by 36 would wrap to bit 4.
                    if (!EditETH && ((ch.ChannelCapabilities & (1UL << 36)) > 0))
                        EditETH = true;
                    
                    if (!EditTS && ((ch.ChannelCapabilities & (1UL << 37)) > 0))
                        EditTS = true;

                    // Stops scanning once both flags are found, since nothing more can change.
                    if (EditETH && EditTS)
                        break;
                }

                if (EditETH || EditTS) // edit not necessary if no channels with Automotive Ethernet/ TS available
                {
                    var detailEntriesForHw = new ObservableCollection<Detail>();
                    // add entry for editor dialog if ethernet channel is avaliable
                    if (EditETH)
                    {
                        var ethDetail = new Detail
                        {
                            Name = Resources.ChannelMappingTabDetailedViewEthLabel,
                            Value = Resources.ChannelMappingTabDetailedViewOpenButtonLabel,
                            Clickable = true
                        };
                        detailEntriesForHw.Add(ethDetail);
                    }
                    // add entry for editor dialog if time sync channel is avaliable
                    if (EditTS)
                    {
                        var TSDetail = new Detail
                        {
                            Name = Resources.ChannelMappingTabDetailedViewTSLabel,
                            Value = Resources.ChannelMappingTabDetailedViewOpenButtonLabel,
                            Clickable = true
                        };
                        detailEntriesForHw.Add(TSDetail);
                    }

                    var editDialogTopic = new Topic(Resources.ChannelMappingTabDetailedViewConfigurationDialogHeader,
                            new BitmapImage(new Uri("pack://application:,,,/Vector.VTP.ControlPlugin;component/Resources/ScriptConfigurator_16.png")),
                            ref detailEntriesForHw);

                    infoTopicCollection.Add(editDialogTopic);
                }
            }
            #endregion
            #endregion

            // Replaces all detail topics at once, so a second call does not duplicate entries.
            hw.Info.TreeNodeDetails = infoTopicCollection;
        }
        /// <summary>
        /// This function applies the assignments to the XL API instance
        /// </summary>
        public void SetApplicationConfig()
        {
            using (new WaitCursorService())
            {
                // Assignments with both parents are sent with their channel and hardware. Ones
                // with neither parent are sent with Undef hardware, which clears them in the
                // driver. A node with only one parent is in neither set and is not sent.
                var validAssignmentList = AssignmentList.Where(x => x.ParentChannel != null && x.ParentHardware != null);
                var newAssignmentList = AssignmentList.Where(x => x.ParentChannel == null && x.ParentHardware == null); // nodes not used

                foreach (AssignmentNode node in validAssignmentList)
                {
                    var val = new VAppChannelAssignment
                                  {
                                      AppName = node.ApplicationName,
                                      AppChannelIdx = node.AssignmentNumber - 1,
                                      BusType = node.BusType,
                                      HwChannel = (node.ParentChannel == null) ? 0 : node.ParentChannel.Index,
                                      HwIndex = (node.ParentHardware == null) ? 0 : node.ParentHardware.Info.TreeNodeIndex,
                                      HwType = (node.ParentHardware == null) ? VXlHwType.Undef : node.ParentHardware.HwType
                                  };

                    if (!ControlServiceClient.SetAppChannelAssignment(val).Succeeded)
                        SendStatusMessage(0, Resources.ErrorLevelError, string.Format(Resources.ChannelMappingErrorSetAssignment,
                                                            node.Name, node.ParentChannel == null ? string.Empty : node.ParentChannel.Name));
                }

                foreach (AssignmentNode node in newAssignmentList) // remove not used assignments from XLAPI
                {
                    var val = new VAppChannelAssignment
                                  {
                                      AppName = node.ApplicationName,
                                      AppChannelIdx = node.AssignmentNumber - 1,
                                      BusType = node.BusType,
                                      HwChannel = 0,
                                      HwIndex = 0,
                                      HwType = VXlHwType.Undef,
                                  };

                    if (!ControlServiceClient.SetAppChannelAssignment(val).Succeeded)
                        SendStatusMessage(0, Resources.ErrorLevelError, string.Format(Resources.ChannelMappingErrorRemoveAssignment,
                                                            node.Name, node.ParentChannel == null ? string.Empty : node.ParentChannel.Name));
                }

                // Pushes every application's per-bus channel count. Per the existing note, this
                // also creates applications the driver does not have yet.
                foreach (var app in ApplicationList)
                {
                    foreach (var bus in app.GetAllBusObjects())
                    {
                        // if app not already exists in XL API this function adds app -> thus it adds all maximum assignment nodes, which already exist in the applicationlist
                        ControlServiceClient.SetMaxNumberApplicationChannel(app.ApplicationName, bus.BusName, bus.MaxNumberOfChannels);
                    }
                }

                // removed deleted applications from XLAPI
                foreach (var app in mDeletedApplications)
                {
                    foreach (var bus in app.GetAllBusObjects())
                    {
                        ControlServiceClient.SetMaxNumberApplicationChannel(app.ApplicationName, bus.BusName, 0);
                    }
                }
                mDeletedApplications.Clear();

                // by refetching the software driver data, the channel nodes are updated to reflect the current software driver configuration
                GetApplicationConfig();
            }
        }

        /// <summary>
        /// This function imports an application configuration from a selected JSON file.
        /// </summary>
        public void ImportApplicationConfigFromJSON()
        {
            var dlg = new OpenFileDialog
            {
                DefaultExt = Resources.ChannelMappingExtensionDefault,  // Translators: Default extension when exporting a JSON file
                Filter = Resources.ChannelMappingImportFilter       // Translators: Filter for openeing any JSON file
            };

            bool? result = dlg.ShowDialog();

            // A null result (dialog closed) counts as cancel, like false.
            if (result != true) return;

            using (StreamReader fileContents = new StreamReader(dlg.FileName))
            {
                string jsonConfig = fileContents.ReadToEnd();
                // Import the assignments into JSON format
                ControlServiceClient.ImportAppChannelAssignments(jsonConfig);
            }

            // Reflect changes in the GUI
            GetApplicationConfig();
        }

        /// <summary>
        /// This function exports the application configuration into a selected JSON file.
        /// </summary>
        public void ExportApplicationConfig()
        {
            // Unapplied edits would be missing from the export, which reads from the service.
            // Answering yes applies them first. Answering no exports the driver's current state.
            if (ConfigurationDirty)
            {
                var val = ServiceLocator.Current.GetInstance<IWindowService>()
                                        .ShowMessage(Resources.ChannelMappingWarningTitleUnsynchronizedConfiguration,
                                                        Resources.ChannelMappingWarningUnsynchronizedConfiguration,
                                                        MessageBoxButton.YesNo,
                                                        MessageBoxImage.Exclamation);
                if (val == true)
                {
                    SetApplicationConfig();
                    ConfigurationDirty = false;
                }
            }

            // Stringify the assignments into JSON format
            string jsonConfig;
            // Export happens before the save dialog, so the service is queried even when the user
            // cancels.
            ControlServiceClient.ExportAppChannelAssignments(out jsonConfig);

            var dlg = new SaveFileDialog
            {
                FileName = Resources.ChannelMappingDefaultFileName,                // Translators: Default file name when exporting a JSON file
                DefaultExt = Resources.ChannelMappingExtensionDefault,              // Translators: Default extension when exporting a JSON file
                Filter = Resources.ChannelMappingExportFilter                      // Translators: Filter for exported JSON files
            };

            bool? result = dlg.ShowDialog();

            // The block after the early return only runs when the dialog was confirmed. The braces
            // are just scoping.
            if (result != true) return;
            {
                // CreateText overwrites an existing file of the same name.
                using (TextWriter tw = File.CreateText(dlg.FileName)) // Create a file to write to.
                {
                    tw.WriteLine(jsonConfig); // Write to file
                    tw.Close();
                }
            }
        }

        /// <summary>
        /// This function updates the assignment list of the ChannelMappingViewModel if the user deletes, adds or modifies
        /// applications from the application view -> In the quick execution mode, no adding/removing/editing of applications
        /// is allowed. This function still remains in the file for furture use.
        /// </summary>
        /// <param name="gridRow"></param>
        public void UpdateAssignmentListForSingleApp(object gridRow)
        {
            // Per bus, rows above the new maximum are removed from the tree and list, and rows up
            // to the maximum are added.
            if (!(gridRow is Application)) return;
            var rowItem = (Application)gridRow;

            foreach (var bus in rowItem.GetAllBusObjects())
            {
                var assignmentNodesToRemove = new List<AssignmentNode>();
                var assignmentNodesToAdd = new List<AssignmentNode>();
                FindAssignmentsToRemove(rowItem, bus, ref assignmentNodesToRemove);
                FindAssignmentsToAdd(rowItem, bus, ref assignmentNodesToAdd);

                // Remove faulty lines from assignment list
                foreach (var item in assignmentNodesToRemove)
                {
                    if (item.ParentChannel != null &&
                        item.ParentChannel.TreeNodeChildren.Contains(item))
                    {
                        item.ParentChannel.TreeNodeChildren.Remove(item);
                    }
                    AssignmentList.Remove(item);
                }

                // Add valid lines to assignment list
                foreach (AssignmentNode item in assignmentNodesToAdd)
                {
                    AssignmentList.Add(item);
                }
                // Marked dirty once per bus, even when nothing was removed or added.
                ConfigurationDirty = true;
            }
        }

        /// <summary>
        /// This function finds all lines to remove in the list view (assignments) (used for UpdateAssignmentListForSingleApp)
        /// </summary>
        /// <param name="rowItem"></param>
        private void FindAssignmentsToRemove(Application rowItem, Bus bus, ref List<AssignmentNode> toRemove)
        {
            // Rows whose number exceeds the bus maximum are collected, so shrinking the maximum
            // from 4 to 2 removes rows 3 and 4.
            foreach (var item in AssignmentList.Where(x => x.ApplicationType == rowItem.Type
                                                            && x.ApplicationName == rowItem.ApplicationName
                                                            && x.BusType == bus.BusType
                                                            && x.AssignmentNumber > bus.MaxNumberOfChannels))
                toRemove.Add(item);
        }

        /// <summary>
        /// This function finds the lines to add in the list view (assignments) (used for UpdateAssignmentListForSingleApp)
        /// </summary>
        /// <param name="rowItem"></param>
        private void FindAssignmentsToAdd(Application rowItem, Bus bus, ref List<AssignmentNode> toAdd)
        {
            var assignmentsOfSpecificApp = AssignmentList.Where(x => x.ApplicationType == rowItem.Type
                                                                    && x.ApplicationName == rowItem.ApplicationName
                                                                    && x.BusType == bus.BusType);
            uint highestAssignmentNumber = 0;
            var itemsOfAppAndBus = assignmentsOfSpecificApp.ToList();

            if (itemsOfAppAndBus.Any())
                foreach (var item in itemsOfAppAndBus)
                {
                    if (item.AssignmentNumber > highestAssignmentNumber)  // find highest assignment number
                        highestAssignmentNumber = item.AssignmentNumber;
                }

            // Starts after the highest existing number. With rows 1 and 2 present and a maximum of
            // 4, rows 3 and 4 are added.
            if (highestAssignmentNumber < bus.MaxNumberOfChannels)
                for (uint assignmentNumber = (highestAssignmentNumber + 1); assignmentNumber <= bus.MaxNumberOfChannels; assignmentNumber++)
                {
                    var assignmentBeforeNewAssignment = TreeNodeFactory.CreateAssignmentNode(rowItem.ApplicationName + " " + bus.BusName, rowItem.ApplicationName,
                                                        bus.BusType, bus.ApplicationType, new ObservableCollection<Topic>(), null, null, assignmentNumber);
                    toAdd.Add(assignmentBeforeNewAssignment);
                }
        }
		#region ContextMenu	
        public ContextMenu GetContextMenuChannelNode()
        {
            var ctxtMnu = new ContextMenu();
            // Clears every assignment under the selected channel node.
            var clearAllAssignments_Item = new MenuItem { Header = "Delete all", Name = "DeleteAssignments" };
            clearAllAssignments_Item.Click += DeleteAllAppChannelEntries_Click;
            ctxtMnu.Items.Add(clearAllAssignments_Item);

            ctxtMnu.Items.Add(new Separator());

            // Editable rows are skipped, so only applications not in edit mode offer channels. One
            // submenu item is offered per bus channel number from 1 to the maximum.
            foreach (Application appRow in mApplicationList)
	        {
                if(appRow.IsEditable)
                    continue;

		        var ctxtMnu_App = new MenuItem { Header = appRow.ApplicationName };

                // Generate context menu
                foreach (var bus in appRow.GetAllBusObjects())
                {
                    for (uint num = 1; num <= bus.MaxNumberOfChannels; num++)
                    {
                        var appChan_Item = new MenuItemFacade { Header = bus.BusName + " " + num, Name = bus.BusName, BusType = bus.BusType,
                                                                ParentApplicationName = appRow.ApplicationName, 
                                                                ParentApplicationType = bus.ApplicationType, AssignmentNumber = num };
                        appChan_Item.Click += AppChannelEntry_Click;
                        ctxtMnu_App.Items.Add(appChan_Item);
                    }
                }
                ctxtMnu.Items.Add(ctxtMnu_App);
	        }
            return ctxtMnu;
        }

        public ContextMenu GetContextMenuAssignmentNode()
        {
            var ctxtMnu = new ContextMenu();
            // Deletes only the currently selected assignment node.
            var clearAssignment_Item = new MenuItem { Header = "Delete", Name = "DeleteAssignment" };
            clearAssignment_Item.Click += DeleteSingleAppChannelEntry_Click;
            ctxtMnu.Items.Add(clearAssignment_Item);

            return ctxtMnu;
        }

        public ContextMenu GetContextMenuHardwareNode(bool EthDialogSupported, bool TimeSyncSupported)
        {
            // Returns null when no dialog applies, so the caller shows no menu.
            if (!EthDialogSupported && !TimeSyncSupported)
                return null;
            
            var ctxtMnu = new ContextMenu();
            if (EthDialogSupported)
            {
                var editDialog = new MenuItem { Header = Resources.ChannelMappingTabContextMenuEthCfgDialog, Name="OpenEthConfigDialog" };
                // Opens the Ethernet configuration tool for the selected hardware node.
                editDialog.Click += OpenEthConfigDialog_Click;
                ctxtMnu.Items.Add(editDialog);
            }
            if (TimeSyncSupported)
            {
                var editDialog = new MenuItem { Header = Resources.ChannelMappingTabContextMenuTSCfgDialog, Name = "OpenEthConfigDialog" };
                // Both hardware menu items share the same Name. Only the Click handler tells them
                // apart.
                editDialog.Click += OpenTSConfigDialog_Click;
                ctxtMnu.Items.Add(editDialog);
            }
            return ctxtMnu;            
        }

        public ContextMenu GetContextMenuApplicationNode(bool userDefined)
        {
            var ctxtMnu = new ContextMenu();
            if (userDefined)
            {
                var deleteApp = new MenuItem { Header = "Delete application", Name = "DeleteApplication" };
                deleteApp.Click += DeleteApplication_onClick;
                ctxtMnu.Items.Add(deleteApp);

                ctxtMnu.Items.Add(new Separator());
            }
            // Adding is offered for every application row. Delete is offered only for user-defined
            // rows.
            var addApp = new MenuItem { Header = "Add application", Name = "AddApplication" };
            addApp.Click += AddApplication_onClick;
            ctxtMnu.Items.Add(addApp);
            
            return ctxtMnu;
        }


        public void DeleteApplication_onClick(object sender, RoutedEventArgs e)
        {
            // Only user-defined entries among the selected rows are deleted. Others are ignored.
            if (SelectedItemsApplicationView == null)
                return;

            foreach (var item in SelectedItemsApplicationView)
            {
                if (item.Type.Equals(ApplicationType.UserDefined))
                    DeleteApplicationGridEntry(item);
            }
        }

        /// <summary>
        /// This function handles the deletion of 'User Defined' applications from the Application View
        /// </summary>
        /// <param name="applicationEntry"></param>
        public void DeleteApplicationGridEntry(Application applicationEntry)
        {
            if (applicationEntry == null)
                return;

            // Default applications cannot be removed.
            if (!applicationEntry.Type.Equals(ApplicationType.UserDefined))
                return; // only remove user defined apps

            // Remembered so SetApplicationConfig can zero its channel counts in the driver. Only
            // user-defined applications reach this point.
            mDeletedApplications.Add(applicationEntry);
            // ToList copies the matches first, because items are removed from AssignmentList
            // inside the loop.
            foreach (AssignmentNode item in AssignmentList.Where(x => x.ApplicationType == applicationEntry.Type
                                                                        && x.ApplicationName == applicationEntry.ApplicationName).ToList())
            {
                // Remove faulty lines from assignment list
                if (item.ParentHardware != null && item.ParentChannel != null)
                {
                    item.ParentChannel.TreeNodeChildren.Remove(item);
                    // Only tree removals mark the configuration dirty. Unassigned rows of the
                    // deleted application change nothing in the tree.
                    ConfigurationDirty = true;
                }

                AssignmentList.Remove(item);
            }
            // The application is removed after its rows, so the lookup above still matches its
            // name and type.
            ApplicationList.Remove(applicationEntry);
        }

        /// <summary>
        /// This function adds a 'New_Application' (or 'New_Application_' + number to it) to both ApplicationList and AssignmentList
        /// It sets default values and an unique name for the App
        /// </summary>
        /// <returns></returns>
        public void AddApplication_onClick(object sender, RoutedEventArgs e)
        {
            // Counter 1 means the plain name. Otherwise the first free suffix from 2 upward is
            // used. For example, with "New_Application" and "New_Application_2" taken, the new
            // name is "New_Application_3".
            uint newAppCounter = 1;
            Application appItem = ApplicationList.FirstOrDefault(x => x.ApplicationName.Equals("New_Application"));
            while (appItem != null)
            {
                appItem = ApplicationList.FirstOrDefault(x => x.ApplicationName.Equals("New_Application_" + ++newAppCounter));
            }

            // Tells the grid that the last row was added by the user.
            NewRowCreated = true;
            ApplicationList.Add(newAppCounter > 1 
                                ? new Application("New_Application_" + newAppCounter)
                                : new Application("New_Application"));

            // The new row is always last because Add appends. It is marked so the grid can start
            // editing it.
            SelectedItemApplicationView = ApplicationList.Last();
            SelectedItemApplicationView.LastCreatedByUser = true;
        }

        public void DeleteAllAppChannelEntries_Click(object sender, RoutedEventArgs e)
        {
            // Parents of each assignment under the selected channel are cleared. The matching
            // AssignmentList node loses its parents, and SetApplicationConfig sends those as
            // removals.
            foreach (var currentNode in SelectedItemTreeView.TreeNodeChildren)
            {
                var clickedItem = currentNode as AssignmentNode;
                if (clickedItem == null)
                    return;

                // update configuration and disable data in assignment list
                var assignNode = AssignmentList.FirstOrDefault(x => x.ApplicationName == clickedItem.ApplicationName
                                                                     && x.BusType == clickedItem.BusType
                                                                     && x.AssignmentNumber == clickedItem.AssignmentNumber);
                // A missing row stops the loop, so later children are not processed before the
                // tree is cleared.
                if (assignNode == null)
                    return;

                assignNode.ParentChannel = null;
                assignNode.ParentHardware = null;
            }
            // The children are cleared after the loop, because removing them inside the foreach
            // would invalidate the enumeration.
            SelectedItemTreeView.TreeNodeChildren.Clear();

            ConfigurationDirty = true;
        }
        
        public void DeleteSingleAppChannelEntry_Click(object sender, RoutedEventArgs e)
        {
            // Works only when an assignment node is selected.
            var clickedItem = SelectedItemTreeView as AssignmentNode;
            if (clickedItem == null)
                return;

            // update configuration and disable data in assignment list
            var assignNode = AssignmentList.FirstOrDefault(x => x.ApplicationName == clickedItem.ApplicationName
                                                                 && x.BusType == clickedItem.BusType
                                                                 && x.AssignmentNumber == clickedItem.AssignmentNumber);
            if (assignNode == null)
                return;

            // Removes the tree child before clearing the parents, since the parent reference is
            // needed to find the collection.
            assignNode.ParentChannel.TreeNodeChildren.Remove(clickedItem);
            assignNode.ParentChannel = null;
            assignNode.ParentHardware = null;
            ConfigurationDirty = true;
        }

        public void AppChannelEntry_Click(object sender, RoutedEventArgs e)
        {
            // Only menu items built by GetContextMenuChannelNode carry the assignment key, so
            // other senders are ignored.
            var menuItem = sender as MenuItemFacade;
            if (menuItem == null)
                return;

            // All four key fields must match, so the menu item and the list row refer to the same
            // assignment.
            AssignmentNode node = AssignmentList.FirstOrDefault(x => x.ApplicationName == menuItem.ParentApplicationName
                                                                   && x.AssignmentNumber == menuItem.AssignmentNumber
                                                                   && x.BusType == menuItem.BusType
                                                                   && x.ApplicationType == menuItem.ParentApplicationType);
            if (node == null)
                return;

            // The target is the channel selected when the menu was opened. Nothing happens when a
            // non-channel is selected.
            var selectedChannelNode = SelectedItemTreeView as ChannelNode;
            if (selectedChannelNode == null)
                return;

            UpdateAssignment(selectedChannelNode, node);
        }

        private void OpenTSConfigDialog_Click(object sender, RoutedEventArgs e)
        {
            LaunchTSConfig();
        }

        private void OpenEthConfigDialog_Click(object sender, RoutedEventArgs e)
        {
            LaunchEthernetConfig();
        }

        private bool GetExecutables()
        {
            if (ControlServiceClient == null)
            {
                SendStatusMessage(0, Resources.ErrorLevelError, Resources.ChannelMappingErrorControlServiceClient);
                return false;
            }
            
            // Tools live in a subfolder next to this assembly. CreateDirectory does nothing if the
            // folder exists.
            string ConfigToolsPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                                                                        Resources.ChannelMappingV3HwConfigToolsFolder);
            
            try
            {
                // Create folder, if it doesn't already exist
                Directory.CreateDirectory(ConfigToolsPath);
            }
            catch
            {
                // Any failure to create the folder is reported the same way, without the exception
                // detail.
                SendStatusMessage(0, Resources.ErrorLevelError, Resources.ChannelMappingV3HwConfigCreateDirError);
                return false;
            }
            
            if (!ControlServiceClient.DownloadV3HWConfigTools(ConfigToolsPath).Succeeded)
            {
                // A failed download stops the launch. The launch methods then try no other
                // location.
                SendStatusMessage(0, Resources.ErrorLevelError, Resources.ChannelMappingErrorDownloadEthConfigTools);
                return false;
            }

            return true;
        }

        public void LaunchEthernetConfig()
        {
            using (new WaitCursorService())
            {
                // block configuration dialogs for remote kernel, because we don't know, whether it's local or remote
                if (KernelConnection is IRemoteCoreConnection)
                    SendStatusMessage(0, Resources.ErrorLevelWarning, Resources.ChannelMappingErrorCfgDialogsNotSupported);

                string CfgExePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                               Resources.ChannelMappingV3HwConfigToolsFolder, Resources.ChannelMappingV3HwConfigEthFolderName,
                               Resources.ChannelMappingV3HwConfigEthExeName);
                
                // Tools are downloaded only when the expected exe is missing. A failed download,
                // or a missing client, ends the launch with a status message.
                if (!File.Exists(CfgExePath) && !GetExecutables())
                    return;

                // When the exe is still not at the expected path, the first match anywhere under
                // the plug-in folder is used instead.
                if (!File.Exists(CfgExePath)) // updateV3Config.exe download will place exe to the right place, but this is not checked, as we lack an update file here
                {
                    var result = Directory.GetFiles(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), Resources.ChannelMappingV3HwConfigEthExeName, SearchOption.AllDirectories);
                   if(result.Length == 0)
                    {
                        // Reported as an error, and nothing is launched.
                        SendStatusMessage(0, Resources.ErrorLevelError, Resources.ChannelMappingErrorCfgDialogExeNotFound);
                        return;
                    }
                    else
                    {
                        CfgExePath = result[0];
                    }
                }

                // Launching needs a selected hardware node for the device name and index.
                // Otherwise nothing starts, even after a download.
                var hardwareNode = mSelectedItemTreeView as HardwareNode;
                if (hardwareNode == null)
                    return;

                // A TCP kernel passes its IP address. Any other connection is cast to
                // IUsbConnection and passes hardware type and index. The Ethernet tool takes a
                // single dash and a space-separated pair.
                string RemoteServerParameter = ((KernelConnection is ITcpConnection)) ? // kernel is local
                                               string.Format("-ipv4RemoteAddress {0}", ((ITcpConnection)KernelConnection).IpAddress) :
                                               string.Format("-usbRemoteTypeAndIndex {0} {1}", ((IUsbConnection)KernelConnection).HwType,
                                                                                               ((IUsbConnection)KernelConnection).HwIndex);
                string HwName;
                // Falls back to the enum name when no hardware name is known, so the tool always
                // receives a device string.
                if (!ControlAPI.GetXlHardwareName(VectorHwType, hardwareNode.HwType, out HwName).Succeeded)
                    HwName = hardwareNode.HwType.ToString();

                var processStartInfo = new ProcessStartInfo
                {
                    FileName = CfgExePath,
                    Arguments = string.Format("-vobjectidentifier /device:\"{0}\"/hwIndex:{1}", HwName,
                        hardwareNode.Info.TreeNodeIndex) + string.Format(" -caller vCanConf {0}", RemoteServerParameter)
                };

                // The tool runs through the window service as a dialog, while the wait cursor
                // stays active.
                ServiceLocator.Current.GetInstance<IWindowService>().ShowDialog(new ProcessWindowService(processStartInfo));
            }
        }

        public void LaunchTSConfig()
        {
            using (new WaitCursorService())
            {
                // block configuration dialogs for remote kernel, because we don't know, whether it's local or remote
                if (KernelConnection is IRemoteCoreConnection)
                    SendStatusMessage(0, Resources.ErrorLevelWarning, Resources.ChannelMappingErrorCfgDialogsNotSupported);

                string CfgExePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                               Resources.ChannelMappingV3HwConfigToolsFolder, Resources.ChannelMappingV3HwConfigTsFolderName,
                               Resources.ChannelMappingV3HwConfigTsExeName);
                
                if (!File.Exists(CfgExePath) && !GetExecutables())
                    return;

                if (!File.Exists(CfgExePath)) // updateV3Config.exe download will place exe to the right place, but this is not checked, as we lack an update file here
                {
                    var result = Directory.GetFiles(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), Resources.ChannelMappingV3HwConfigTsExeName, SearchOption.AllDirectories);
                    // Directory search covers all subfolders and can take time on large installs.
                    // The wait cursor covers it.
                    if (result.Length == 0)
                    {
                        // Reported as an error when no copy of the tool is found anywhere under
                        // the plug-in folder.
                        SendStatusMessage(0, Resources.ErrorLevelError, Resources.ChannelMappingErrorCfgDialogExeNotFound);
                        return;
                    }
                    else
                    {
                        CfgExePath = result[0];
                    }
                }

                // Needs a selected hardware node to pass its name and index to the tool.
                var hardwareNode = mSelectedItemTreeView as HardwareNode;
                if (hardwareNode == null)
                    return;

                // The time sync tool uses double-dash options and joins type and index with a
                // colon, unlike the Ethernet tool.
                string RemoteServerParameter = ((KernelConnection is ITcpConnection)) ? // kernel is local
                                               string.Format("--ipv4RemoteAddress {0}", ((ITcpConnection)KernelConnection).IpAddress) :
                                               string.Format("--usbRemoteTypeAndIndex {0}:{1}", ((IUsbConnection)KernelConnection).HwType,
                                                                                               ((IUsbConnection)KernelConnection).HwIndex);
                string HwName;
                if (!ControlAPI.GetXlHardwareName(VectorHwType, hardwareNode.HwType, out HwName).Succeeded)
                    HwName = hardwareNode.HwType.ToString();

                var processStartInfo = new ProcessStartInfo
                {
                    FileName = CfgExePath,
                    Arguments = string.Format("/device:\"{0}\"/hwIndex:{1} {2}", HwName,
                        hardwareNode.Info.TreeNodeIndex, RemoteServerParameter)
                };

                ServiceLocator.Current.GetInstance<IWindowService>().ShowDialog(new ProcessWindowService(processStartInfo));
            }
        }

        /// <summary>
        /// This function updates app channel entry for given application node (AssignmentNode)
        /// </summary>
        /// <param name="selectedChannelNode"></param>
        /// <param name="assignmentNode"></param>
        public void AppChannelEntryUpdate(ChannelNode selectedChannelNode, AssignmentNode assignmentNode)
        {
            // The given node may be a copy. The matching node in AssignmentList is the one that
            // gets updated.
            if (selectedChannelNode == null || assignmentNode == null)
                return;

            // Matches on name, number, bus type and application type, as the menu handler does.
            AssignmentNode node = AssignmentList.FirstOrDefault(x => x.ApplicationName == assignmentNode.ApplicationName
                                                                   && x.AssignmentNumber == assignmentNode.AssignmentNumber
                                                                   && x.BusType == assignmentNode.BusType
                                                                   && x.ApplicationType == assignmentNode.ApplicationType);
            if (node == null)
                return;

            UpdateAssignment(selectedChannelNode, node);
        }

        private void UpdateAssignment(ChannelNode selectedChannelNode, AssignmentNode assignmentNode)
        {
            if (selectedChannelNode == null || assignmentNode == null)
                return;

            // DriverSync is not enabled, so method might not apply assignment channel mapping which has valid bustype according 
            // to channel bus active capabilities
            if (((long)assignmentNode.BusType & (long)selectedChannelNode.BusActiveCapabilities) == 0)
            {
                var mismatchTypesMessage = string.Format(Resources.ChannelMappingWarningMessageMismatchBusType,
                                                         assignmentNode.BusType, assignmentNode.Name,
                                                         assignmentNode.AssignmentNumber);
                var val = ServiceLocator.Current.GetInstance<IWindowService>()
                                                 .ShowMessage(Resources.ChannelMappingWarningTitleMismatchBusType,
                                                                 mismatchTypesMessage,
                                                                 MessageBoxButton.YesNo,
                                                                 MessageBoxImage.Exclamation);
                if (val != true)
                    return; // Do not remove assignment from Channel and do not update tree and GUI

            }

            // remove old channel in parent node if it is not null
            if (assignmentNode.ParentHardware != null && assignmentNode.ParentChannel != null)
            {
                assignmentNode.ParentChannel.TreeNodeChildren.Remove(assignmentNode);
            }

            // Update assignment information
            assignmentNode.ParentChannel = selectedChannelNode;
            // Channel nodes are always parented by a hardware node in this view model, so the cast
            // holds for nodes built here.
            assignmentNode.ParentHardware = (HardwareNode)selectedChannelNode.TreeNodeParent;
            CreateDetailsForAssignmentNode(ref assignmentNode);

            // Update tree infrastructure
            selectedChannelNode.TreeNodeChildren.Add(assignmentNode);
            // The change exists only in the view until SetApplicationConfig sends it to the
            // driver.
            ConfigurationDirty = true;
        }

		#endregion
        /// <summary>
        /// Create drop-down list with three entries
        /// </summary>
        private void SetUpDefaultApplications()
        {
            // Added in this order, so the defaults always appear first in the grid.
            ApplicationList.Add(new Application(Resources.ChannelMappingDefaultAppNameCANoe));
            ApplicationList.Add(new Application(Resources.ChannelMappingDefaultAppNameCANalyzer));
            ApplicationList.Add(new Application(Resources.ChannelMappingDefaultAppNameCANape));
        }

        /// <summary>
        /// This functions generates application nodes that are not already in the ApplicationList
        /// These applications are the default values that are predefined in the QuickXML: CANoe, CANalyzer and CANape
        /// </summary>
        public void ConstructDefaultAssignmentList()
        {
            // Builds rows numbered 1 to MaxNumberOfChannels for every bus of every listed
            // application. Contains relies on AssignmentNode equality, so duplicates are only
            // skipped if that type defines equality.
            foreach (var appRow in mApplicationList)
            {
                foreach (Bus bus in appRow.GetAllBusObjects())
                {
                    for (uint num = 1; num <= bus.MaxNumberOfChannels; num++)
                    {
                        var assignmentBeforeNewAssignment = TreeNodeFactory.CreateAssignmentNode(appRow.ApplicationName + " " + bus.BusName, appRow.ApplicationName,
                                                            bus.BusType, bus.ApplicationType, new ObservableCollection<Topic>(), null, null, num);
                        // Skips rows already in the list, so repeated calls do not add them twice.
                        if (!AssignmentList.Contains(assignmentBeforeNewAssignment))
                            AssignmentList.Add(assignmentBeforeNewAssignment);
                    }
                }
            }
        }

        /// <summary>
        /// Checks if there is an application name conflict (after editing on entry in the ApplicationList in the GUI)... in this case save is prohibited
        /// </summary>
        /// <param name="gridRow"></param>
        /// <returns></returns>
        public bool CheckAppNameAlreadyExists(object gridRow)
        {
            // Non-application rows count as a conflict, so saving them is refused.
            if (!(gridRow is Application)) return true;
            var rowItem = (Application)gridRow; // row edited in Application View
            // The edited row is in the list itself, so more than one match means another row has
            // the same name.
            if (ApplicationList.Where(x => x.ApplicationName == rowItem.ApplicationName).ToList().Count > 1)
            {
                return true;
            }
            return false;
        }

        public void GetDriverSync()
        {
            bool syncActive;
            var returnVal = ControlServiceClient.GetDriverSyncState(out syncActive);
            if (returnVal.Succeeded) // GetDriverSync
            {
                UsbDriverSyncStateSupported = true;
                // Reaching the driver means sync is supported, so the flag is restored even after
                // an earlier outdated-driver result.
                DriverSyncIsActive = syncActive;
            }
            else if (returnVal.HRESULT == 2147500033) // Driver is outdated and not compatible
            {
                UsbDriverSyncStateSupported = false;
                return;
            }
            else // other error
            {
                // Other failures leave both flags unchanged and notify subscribers.
                DriverSyncErrorMessage(DriverFunctions.DriverStateGetter, returnVal);
            }
        }

        /// <summary>
        /// Defines an Event Handler that can be subscribed to which handles Noticiation
        /// errors upon calling SetDriverSync or GetDriverSync
        /// </summary>
        public event EventHandler<DriverSyncEventArgs> DriverSyncErrorHandler;

        /// <summary>
        /// This function handles the error handling for setting the Device Driver Synchronization state in the Common Drivers from the UI
        /// </summary>
        /// <param name="functionType">bool for Setter or Getter</param>
        /// <param name="result">Getter or Setter succeeded or not</param>
        private void DriverSyncErrorMessage(DriverFunctions functionType, VtpResult result)
        {
            // Copied to a local so that an unsubscribe between the check and the call cannot make
            // it null.
            var handler = DriverSyncErrorHandler;
            if (handler != null)
                handler(null, new DriverSyncEventArgs(functionType, result));
        }
            
        /// <summary>
        /// Generic error handling for Channel mapping view, also calls status bar with messages that HW might not be able to not be connected
        /// </summary>
        public event EventHandler<ChannelMappingErrorHandlerEventArgs> ChannelMappingErrorHandler;

        private void ChannelMappingErrorMessage(string msg, string errorLevel)
        {
            var handler = ChannelMappingErrorHandler;
            if (handler != null)
                handler(null, new ChannelMappingErrorHandlerEventArgs(msg, errorLevel));
        }

        private GalaSoft.MvvmLight.Command.RelayCommand mActivateDeactivateSyncInDriverCommand;

        /// <summary>
        /// Enable Device Driver Synchronization in the Common Drivers
        /// </summary>
        public RelayCommand ActivateDeactivateSyncInDriverCommand
        {
            get
            {
                // Created once and cached. It can always execute.
                return mActivateDeactivateSyncInDriverCommand
                       ?? (mActivateDeactivateSyncInDriverCommand = new RelayCommand(ActivateDeactivateSyncInDriver,
                                                                                     () => true
                                                                                     ));
            }
        }

        /// <summary>
        /// This function enables/disables synchronization via the driver
        /// </summary>
        private void ActivateDeactivateSyncInDriver()
        {
            VtpResult result;
            // Requests the opposite of the current state, then re-reads it. The checkbox shows the
            // driver's real state even when the set failed.
            if (DriverSyncIsActive.Equals(true))
            {
                result = ControlServiceClient.SetDriverSyncState(false);
            }
            else
            {
                result = ControlServiceClient.SetDriverSyncState(true);
            }

            if (!result.Succeeded)
            {
                DriverSyncErrorMessage(DriverFunctions.DriverStateSetter, result);
            }

            // Update Drive Sync Status check box
            GetDriverSync();
        }

        /// <summary>
        /// The status argument is not used. Only the level and message reach subscribers.
        /// </summary>
        public void SendStatusMessage(int status, string errorLevel, string message)
        {
            ChannelMappingErrorMessage(message, errorLevel);
        }

        /// <summary>
        /// Carries which driver call failed and its result to DriverSyncErrorHandler subscribers.
        /// </summary>
        public class DriverSyncEventArgs : EventArgs
        {
            /// <summary>
            /// Returns or sets result StatusCode of GetDeviceDriverSyncState or SetDeviceDriveSyncState function call
            /// </summary>
            public VtpResult Result { get; set; }

            public DriverFunctions FunctionType { get; set; }
            /// <summary>
            /// Constructor of DriverSyncEventArgs
            /// </summary>
            /// <param name="functionType">Function that failed: Get or Set device driver sync state</param>
            /// <param name="result">Error code of function which failed</param>
            public DriverSyncEventArgs(DriverFunctions functionType, VtpResult result)
            {
                Result = result;
                FunctionType = functionType;
            }
        }

        /// <summary>
        /// Carries the message text and level to ChannelMappingErrorHandler subscribers.
        /// </summary>
        public class ChannelMappingErrorHandlerEventArgs : EventArgs
        {
            public string ErrorMessage { get; set; }

            public string ErrorLevel { get; set; }
            /// <summary>
            /// Constructor of ChannelMappingErrorHandlerEventArgs
            /// </summary>
            /// <param name="msg">Error message to display</param>
            /// <param name="errorLevel">Level of the error</param>
            public ChannelMappingErrorHandlerEventArgs(string msg, string errorLevel)
            {
                ErrorMessage = msg;
                ErrorLevel = errorLevel;
            }
        }
        #endregion
    }
}
