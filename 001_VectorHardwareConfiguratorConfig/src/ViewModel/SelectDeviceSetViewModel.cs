#region Imports

using Google.Protobuf;
using Vector.HardwareConfigurator.ConfigurationCommon;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Common;
using Vector.HardwareConfigurator.ConfigurationInterface.Services;
using Vector.HardwareConfigurator.Model;
using Vector.HardwareConfigurator.Plugins;
using Vector.HardwareConfigurator.Plugins.Util;
using Vector.HardwareConfigurator.XLApi;
using Vector.Networkinterfaces.ConfigData.Device;
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

#endregion


namespace Vector.HardwareConfigurator.ConfigurationInterface.ViewModel
{
    /// <summary>
    /// ViewModel class for the set selection dialog.
    /// </summary>
    public class SelectDeviceSetViewModel : ViewModelBase
    {
        #region fields

        /// <summary>
        /// The API service to establish the connection between HWC and XL API
        /// </summary>
        private readonly IXlApiService mXlApiService;

        /// <summary>
        /// The FileTransformer to transform a configuration file to gpb configurations
        /// </summary>
        TransformerService TransformerService;

        /// <summary>
        /// The PluginApiService to communicate with plugins
        /// </summary>
        PluginAPIService PluginApiService;

        /// <summary>
        /// The Persistency
        /// </summary>
        PersistencyService PersistencyService;

        /// <summary>
        /// The Dialogservice 
        /// </summary>
        DialogService DialogService;


        #endregion

        #region properties



        public LayoutViewModelBasic LayoutViewModelbasic { get; set; }

        /// <summary>
        /// Set to true if every available xl device is connected to one of the selected files
        /// </summary>
        public bool SetValid
        {
            get { return mSetValid; }
            set { Set(ref mSetValid, value); }
        }
        public bool mSetValid;

        /// <summary>
        /// True --> Check for network conflicts; False --> Don't check for network conflicts
        /// </summary>
        public bool CheckForConflict { private set; get; }

        /// <summary>
        /// The file/device combination, whose config is shown
        /// </summary>
        public MappingFileDevice SelectedMappingFileDevice
        {
            get { return mSelectedMappingFileDevice; }
            set
            {
                Set(ref mSelectedMappingFileDevice, value);
                // The setter dereferences the value with no null check, so assigning null throws.
                SelectedItemName = "File: " + mSelectedMappingFileDevice.FileName;
                if (value.IsFileValid)
                {
                    LayoutViewModelbasic.LoadConfiguration(SelectedMappingFileDevice.FullFileName);
                    // The serial number is padded to six digits, for example 42 becomes "000042".
                    SelectedItemName = SelectedItemName + " (" + mSelectedMappingFileDevice.DeviceName +
                                       (mSelectedMappingFileDevice.IsSerialNumberValid()
                                           ? " - S/N " + mSelectedMappingFileDevice.FileSerialNumber.ToString("000000") + ")"
                                           : ")");
                }
                else
                {
                    LayoutViewModelbasic.Clear();
                }
            }
        }
        private MappingFileDevice mSelectedMappingFileDevice;

        /// <summary>
        /// The element of the network conflict dataview, which is selected; Its configuration is shown
        /// </summary>
        public ConflictNetwork SelectedConflictNetwork
        {
            get { return mSelectedConflictNetwork; }
            set
            {
                Set(ref mSelectedConflictNetwork, value);
                // As with the mapping selection, assigning null here throws.
                LayoutViewModelbasic.LoadConfiguration(mSelectedConflictNetwork.Device);
                SelectedItemName = ("Device: " + mSelectedConflictNetwork.DeviceName);
            }
        }
        private ConflictNetwork mSelectedConflictNetwork;


        /// <summary>
        /// The List with all found file/device combinations
        /// </summary>
        public List<MappingFileDevice> Mapping { get; set; } = new List<MappingFileDevice>();

        /// <summary>
        /// The list with all detected network conflicts. If every conflict is resolved, it is empty
        /// </summary>
        public ObservableCollection<ConflictNetwork> Conflict { get; set; } = new ObservableCollection<ConflictNetwork>();

        /// <summary>
        /// List with all network names of all found files. Used to check for network conflicts
        /// </summary>
        private List<string> AllNetworkInFiles { get; set; } = new List<string>();

        /// <summary>
        /// The label, which shows the name of the selected file and/or device
        /// </summary>
        public string SelectedItemName
        {
            get { return mSelectedItemName; }
            set { Set(ref mSelectedItemName, value); }
        }
        public string mSelectedItemName;

        #endregion

        #region ctor

        public SelectDeviceSetViewModel(List<Tuple<string, string, int, List<Tuple<XL_DEVICE, bool>>>> mappingInfo, DialogService dialogService, IXlApiService xlApiService, bool checkForConflict)
        {
            LayoutViewModelbasic = new LayoutViewModelBasic(xlApiService);
            TransformerService = new TransformerService();
            PluginApiService = new PluginAPIService();
            mXlApiService = xlApiService;
            PersistencyService = new PersistencyService(TransformerService, xlApiService, PluginApiService);

            CheckForConflict = checkForConflict;
            DialogService = dialogService;


            var validator = new ConfigurationVersusVariantValidator(mXlApiService);
            List<Tuple<XL_DEVICE, bool, bool>> mappingFileDevices = null;
            foreach (var m in mappingInfo)
            {
                // This is reset on each iteration so that a failed validation never reuses the
                // previous file's result.
                mappingFileDevices = null;
                bool isFileValid = true;
                string error = string.Empty;
                try
                {
                    // Both catch blocks treat a failure the same way. They keep the message so it
                    // can be shown for the file, and the loop goes on with the next file.
                    mappingFileDevices = validator.Validate(m);
                }
                catch (System.Xml.Schema.XmlSchemaValidationException e)
                {
                    isFileValid = false;
                    error = e.Message;
                }
                catch (Exception e)
                {
                    isFileValid = false;
                    error = e.Message;
                }
                    
                List<GUIXLChannelConfig> channelConfig = new List<GUIXLChannelConfig>();

                // An invalid file gets an empty channel list instead of null.
                if (isFileValid)
                {
                    channelConfig = mappingFileDevices.Select(x => new GUIXLChannelConfig() { Device = x.Item1, IsV3Mode = x.Item2, IsCompatible = x.Item3 }).ToList();
                }


                var mappingFileDevice = new MappingFileDevice(m.Item1, m.Item2, m.Item3, isFileValid, error, channelConfig);
                mappingFileDevice.PropertyChanged += OnPropertyChanged;
                mappingFileDevice.InitselectedDeviceIndex();
                Mapping.Add(mappingFileDevice);
            }
            // Entries without a device name sort first, and the rest sort by name. Each null check
            // comes before CompareTo so that a null name never has the method called on it.
            Mapping.Sort((x, y) => x.DeviceName == null && y.DeviceName == null ? 0 : x.DeviceName == null ? -1 : y.DeviceName == null ? 1 : x.DeviceName.CompareTo(y.DeviceName));


            if (Mapping.Count > 0)
            {
                // Selecting the first entry loads its configuration through the property setter,
                // so the setter's side effects run here as well.
                SelectedMappingFileDevice = Mapping.ElementAt(0);
            }

            foreach (var map in Mapping.Where(x => x.IsFileValid))
            {
                // Union keeps each network name only once across all valid files. Invalid files
                // contribute no networks.
                AllNetworkInFiles = AllNetworkInFiles.Union(LayoutViewModelbasic.GetNetworksFromConfiguration(map.FullFileName)).ToList();
            }

            // The set starts valid and turns invalid if any valid file has no device. Invalid
            // files never block the set.
            SetValid = true;

            foreach(var tmp in Mapping)
            {
                if(tmp.SelectedDevice == null && tmp.IsFileValid)
                {
                    SetValid = false;
                }
            }

            CheckForNetworkConflict();
        }
        #endregion

        #region EventHandler
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is MappingFileDevice caller)
            {
                // Only a change of device selection triggers revalidation. Other property changes
                // are ignored.
                if (e.PropertyName == "SelectedDeviceIndex")
                {
                    SelectionChanged(caller);
                }
            }
        }

        /// <summary>
        /// Is triggered if a device is (de)selected for a file
        /// </summary>
        /// <param name="caller"> The file/device combination, whose selection is changed</param>
        public void SelectionChanged(MappingFileDevice caller)
        {
            if (caller.SelectedDevice == null)
            {
                SetValid = false;
            }
            else
            {
                bool valid = true;
                foreach (var link in Mapping)
                {
                    // Invalid files are skipped, and the caller is skipped so it is not compared
                    // against itself.
                    if (link.IsFileValid && link != caller)
                    {
                        if (link.SelectedDevice == null)
                        {
                            valid = false;
                        }
                        else if (link.SelectedDevice.SerialNumber == caller.SelectedDevice.SerialNumber)
                        {
                            // Only one file can own a device at a time. Choosing a device that
                            // another file already holds deselects it there and makes the set
                            // invalid. The reset raises SelectionChanged for that entry again, and
                            // that call finds its device null.
                            link.SelectedDeviceIndex = -1;
                            valid = false;
                        }
                    }
                }
                SetValid = valid;
            }
            // Networks are re-checked after every selection change, because freeing or taking a
            // device changes which devices count as in conflict.
            CheckForNetworkConflict();
        }

        /// <summary>
        /// Identify with pulsing ports the physical xl device, belonging to the file/device combination
        /// </summary>
        /// <param name="item">The file/device combination, belonging to the physical device</param>
        public void IdentifyDevice(MappingFileDevice item)
        {
            var device = item.SelectedDevice;
            if (device != null)
            {
                IdentifyDevice(device.Device);
            }
        }

        /// <summary>
        /// Identify with pulsing ports a physical xl device
        /// </summary>
        /// <param name="device">The physical device</param>
        public void IdentifyDevice(XL_DEVICE device)
        {
            // Ports are only twinkled on a device that is still connected, so a stale entry does
            // nothing.
            if (mXlApiService.IsDeviceConnected(device.HwType, device.SerialNumber))
            {
                mXlApiService.TwinklePorts(device);
            }
        }
        #endregion

        #region methods


        /// <summary>
        /// Determine all LAN networks, which are used at least twice. Network which are not longer used
        /// are removed. The ConflictNetwork collection contains all network conflicts at the end of the method.
        /// </summary>
        public void CheckForNetworkConflict()
        {
            // With checking disabled, the Conflict collection is never filled or cleared here.
            if (!CheckForConflict) return;

            // Collect each physical device that a mapping selects; they are removed from allDevices below
            List<Tuple<XL_DEVICE, bool>> usedDevices = new List<Tuple<XL_DEVICE, bool>>();
            // Each tuple pairs a device with a flag. The loop further down skips devices whose
            // flag is false.
            List<Tuple<XL_DEVICE, bool>> allDevices = mXlApiService.GetAllV3CapableDevices();
            foreach (var device in allDevices)
            {
                foreach (var link in Mapping)
                {
                    // A device counts as in use when some mapping selects a device with the same
                    // hardware type and serial number.
                    if (link.SelectedDevice != null && link.SelectedDevice.Device.HwType == device.Item1.HwType
                        && link.SelectedDevice.Device.SerialNumber == device.Item1.SerialNumber)
                    {
                        // A device selected by several mappings is added several times. The loop
                        // below removes one copy per pass until the list is empty.
                        usedDevices.Add(device);
                    }
                }
            }

            // Remove each device from Conflict, whose configuration is not longer loaded
            while (usedDevices.Count > 0)
            {
                var item = usedDevices.ElementAt(0);
                // Devices that a mapping will overwrite are taken out of the candidate list and
                // out of any existing conflict, since their current networks no longer matter.
                allDevices.Remove(item);
                usedDevices.Remove(item);
                var identicalConflictNetwork =
                    Conflict.FirstOrDefault(x => x.Device.SerialNumber == item.Item1.SerialNumber
                                                 && x.Device.HwType == item.Item1.HwType);
                if (identicalConflictNetwork != null)
                {
                    Conflict.Remove(identicalConflictNetwork);
                }

            }

            // Each remaining device is unselected. It conflicts when the networks it already holds
            // overlap with networks that the chosen files also use.
            foreach (var item in allDevices)
            {
                // Check only V3 capable devices
                if (!item.Item2) continue;

                var usedNetworks = AllNetworkInFiles.Intersect(LayoutViewModelbasic.GetNetworksFromDevice(item.Item1)).ToList();
                foreach (var usedNetwork in usedNetworks)
                {
                    // Check if current device and usedNetwork are already in conflict
                    var identicalConflictNetwork =
                        Conflict.FirstOrDefault(x => x.Device.SerialNumber == item.Item1.SerialNumber
                                                     && x.Device.HwType == item.Item1.HwType);

                    // No conflict with current device found --> New conflict --> add it
                    if (identicalConflictNetwork == null)
                    {
                        // A device has only one ConflictNetwork entry, and all of its shared
                        // networks go into that entry.
                        identicalConflictNetwork = new ConflictNetwork { Device = item.Item1 };
                        Conflict.Add(identicalConflictNetwork);
                    }

                    // Conflict does not contain network name --> Add it
                    if (!identicalConflictNetwork.Networks.Contains(usedNetwork))
                    {

                        identicalConflictNetwork.Networks.Add(usedNetwork);
                    }
                }
            }
        }

        /// <summary>
        /// Apply the current configuration to file/device combination, which are, currently displayed/used
        /// </summary>
        public void ApplyMapping()
        {
            // Files without a device (the invalid ones, which SetValid ignores) are skipped.
            foreach (var option in Mapping.Where(m => m.SelectedDevice != null))
            {
                // Select current device for communication and check its availability
                mXlApiService.SetHwTypeAndIndex(option.SelectedDevice.SerialNumber);
                if (mXlApiService.IsDeviceConnected())
                {

                    // Make sure the current device is in V3 mode to allow big configurations
                    if (option.SelectedDevice.IsV3Mode != true)
                    {
                        // Switch to V3 Mode
                        mXlApiService.SwitchEthernetVersion(true);
                    }

                    // Prepare variant for validation
                    var config = Serialization.Deserialize(option.FullFileName, false);
                    var gpbConfigs = TransformerService.TransformToGpbConfigurations(config);

                    var rev = new List<Tuple<uint, uint>>();

                    try
                    {
                        // find out hw revision
                        rev = mXlApiService.GetHWRevision();
                    }
                    catch (DeviceNotFoundException)
                    {
                        // do nothing as we should only hit this in a scenario where we connect to particular devices matching the config
                    }

                    // find variant given by name or default variant of product group
                    var variant = PluginApiService.GetHWVariant(option.SelectedDevice.Name, rev)
                                    ?? PluginApiService.GetHWVariants(option.SelectedDevice.Name).FirstOrDefault();

                    // validate GpbConfig against variant
                    var validationErrors = variant.Validate(gpbConfigs.First()).ToList();

                    // report validation errors to user
                    foreach (ValidationError ve in validationErrors)
                    {
                        DialogService.ShowErrorPopUp(ve.GetErrorText());
                    }

                    // only write HW config if no errors were found
                    if (!validationErrors.Any())
                    {
                        // Write current gpbConfig to the desired device
                        mXlApiService.WriteGpbConfiguration(gpbConfigs.First().ToByteArray());

                        // Save config to file
                        PersistencyService.SaveToPublicFolder(config);
                    }
                }
            }
        }

        /// <summary>
        /// Solves all network conflicts, listed in Conflict
        /// </summary>
        public void SolveConflict()
        {
            foreach (var conflict in Conflict)
            {
                switch (conflict.Solve)
                {
                    case Resolve.Clear:
                        try
                        {
                            if (mXlApiService.IsDeviceConnected(conflict.Device.HwType, conflict.Device.SerialNumber))
                            {
                                // Clearing writes an empty hardware configuration. Any failure is
                                // swallowed so that the other conflicts are still handled.
                                PersistencyService.WriteHardwareConfiguration(new Vector.HardwareConfigurator.Model.AbstractDataModel.HardwareConfiguration(), conflict.Device.HwType);
                            }

                        }
                        catch (Exception)
                        {
                        }
                        break;
                    case Resolve.Ignore:
                        break;
                }
            }
        }
        #endregion
    }
}
