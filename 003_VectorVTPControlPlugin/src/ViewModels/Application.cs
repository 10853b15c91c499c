using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using Vector.VTP.Control;
using Vector.VTP.ControlPlugin.Services.Models;
using VTPModule;
using System.Windows.Media.Imaging;

namespace Vector.VTP.ControlPlugin.ViewModels
{
    /// <summary>
    /// This class is a Baseobject-representation of an Application.
    /// It manages the instances for each assignable Busses
    /// </summary>
    public class Application : ViewModelBase
    {
        /// <summary>
        /// Backingfield of the ApplicationName-Property
        /// </summary>
        private string mApplicationName = string.Empty;
        /// <summary>
        /// Backingfield of the Type-Property.
        /// </summary>
        private ApplicationType mType;

        /// <summary>
        /// Backingfield of the BusCAN-Property.
        /// </summary>
        private Bus mBusCAN;
        /// <summary>
        /// Backingfield of the IsEditable-Property
        /// </summary>
        private bool mIsEditable;
        /// <summary>
        /// Backingfield of the BusLIN-Property.
        /// </summary>
        private Bus mBusLIN;
        /// <summary>
        /// Backingfield of the BusFlexRay-Property.
        /// </summary>
        private Bus mBusFlexRay;
        /// <summary>
        /// Backingfield of the BusMost-Property.
        /// </summary>
        private Bus mBusMost;
        /// <summary>
        /// Backingfield of the BusJ1708-Property.
        /// </summary>
        private Bus mBusJ1708;
        /// <summary>
        /// Backingfield of the BusKLine-Property.
        /// </summary>
        private Bus mBusKLine;
        /// <summary>
        /// Backingfield of the BusAfdx-Property.
        /// </summary>
        private Bus mBusAfdx;
        /// <summary>
        /// Backingfield of the BusEthernet-Property.
        /// </summary>
        private Bus mBusEthernet;
        /// <summary>
        /// Backingfield of the BusDAIO-Property.
        /// </summary>
        private Bus mBusDAIO;
        /// <summary>
        /// Backingfield of the BusA429-Property.
        /// </summary>
        private Bus mBusA429;
        /// <summary>
        /// Backingfield of the BusW11p-Property.
        /// </summary>
        private Bus mBusW11P;
        /// <summary>
        /// Backingfield of the BusGnss-Property.
        /// </summary>
        private Bus mBusGNSS;
        /// <summary>
        /// Backingfield of the BusSent-Property.
        /// </summary>
        private Bus mBusSENT;

        /// <summary>
        /// Creates an application from its name, derives the type and image
        /// and passes the type on to all bus objects.
        /// </summary>
        /// <param name="name"></param>
        public Application(string name)
        {
            // The type must be set before the image is chosen and before the buses are created,
            // because the buses copy it.
            ApplicationName = name;
            // Any name that is not an exact ApplicationType member name becomes UserDefined; for
            // example, "CANoe" maps to CANoe, while "canoe" falls back.
            Type = ParseApplicationTypeFromAppName(name);
            ApplicationImage = GetImageFromType(mType);
            // Calling GetAllBusObjects here creates all thirteen buses, so after construction none
            // of the backing fields is null anymore.
            foreach (Bus bus in GetAllBusObjects())
            {
                // The buses already receive mType when they are created; this loop keeps them in
                // line with Type either way.
                bus.ApplicationType = Type;
            }
        }

        /// <summary>
        /// Getter and Setter of the BusCAN-Property.
        /// If the Backingfield is null a new instance of the Bus-class will be created and returned.
        /// </summary>
        public Bus BusCAN
        {
            // The bus is created on first access and then cached; a later change to Type does not
            // reach buses that already exist.
            get { return mBusCAN ?? (mBusCAN = new Bus { BusType = VXlBusType.XlBusTypeCan, ApplicationType = mType }); }
            // Setting null is allowed, and the next read creates a fresh default bus.
            set { mBusCAN = value; }
        }

        /// <summary>
        /// Getter and Setter of the BusLIN-Property.
        /// If the Backingfield is null a new instance of the Bus-class will be created and returned.
        /// </summary>
        public Bus BusLIN
        {
            get { return mBusLIN ?? (mBusLIN = new Bus { BusType = VXlBusType.XlBusTypeLin, ApplicationType = mType }); }
            set { mBusLIN = value; }
        }

        /// <summary>
        /// Getter and Setter of the BusFlexRay-Property.
        /// If the Backingfield is null a new instance of the Bus-class will be created and returned.
        /// </summary>
        public Bus BusFlexRay
        {
            get { return mBusFlexRay ?? (mBusFlexRay = new Bus { BusType = VXlBusType.XlBusTypeFlexray, ApplicationType = mType }); }
            set { mBusFlexRay = value; }
        }

        /// <summary>
        /// Getter and Setter of the BusMost-Property.
        /// If the Backingfield is null a new instance of the Bus-class will be created and returned.
        /// </summary>
        public Bus BusMost
        {
            get { return mBusMost ?? (mBusMost = new Bus { BusType = VXlBusType.XlBusTypeMost, ApplicationType = mType }); }
            set { mBusMost = value; }
        }

        /// <summary>
        /// Getter and Setter of the BusJ1708-Property.
        /// If the Backingfield is null a new instance of the Bus-class will be created and returned.
        /// </summary>
        public Bus BusJ1708
        {
            get { return mBusJ1708 ?? (mBusJ1708 = new Bus { BusType = VXlBusType.XlBusTypeJ1708, ApplicationType = mType }); }
            set { mBusJ1708 = value; }
        }

        /// <summary>
        /// Getter and Setter of the BusKLine-Property.
        /// If the Backingfield is null a new instance of the Bus-class will be created and returned.
        /// </summary>
        public Bus BusKLine
        {
            get { return mBusKLine ?? (mBusKLine = new Bus { BusType = VXlBusType.XlBusTypeKline, ApplicationType = mType }); }
            set { mBusKLine = value; }
        }

        /// <summary>
        /// Getter and Setter of the BusAfdx-Property.
        /// If the Backingfield is null a new instance of the Bus-class will be created and returned.
        /// </summary>
        public Bus BusAfdx
        {
            get { return mBusAfdx ?? (mBusAfdx = new Bus { BusType = VXlBusType.XlBusTypeAfdx, ApplicationType = mType }); }
            set { mBusAfdx = value; }
        }

        /// <summary>
        /// Getter and Setter of the BusEthernet-Property.
        /// If the Backingfield is null a new instance of the Bus-class will be created and returned.
        /// </summary>
        public Bus BusEthernet
        {
            get { return mBusEthernet ?? (mBusEthernet = new Bus { BusType = VXlBusType.XlBusTypeEthernet, ApplicationType = mType }); }
            set { mBusEthernet = value; }
        }

        /// <summary>
        /// Getter and Setter of the BusDAIO-Property.
        /// If the Backingfield is null a new instance of the Bus-class will be created and returned.
        /// </summary>
        public Bus BusDAIO
        {
            get { return mBusDAIO ?? (mBusDAIO = new Bus { BusType = VXlBusType.XlBusTypeIo, ApplicationType = mType }); }
            set { mBusDAIO = value; }
        }

        /// <summary>
        /// Getter and Setter of the BusA429-Property.
        /// If the Backingfield is null a new instance of the Bus-class will be created and returned.
        /// </summary>
        public Bus BusA429
        {
            get { return mBusA429 ?? (mBusA429 = new Bus { BusType = VXlBusType.XlBusTypeA429, ApplicationType = mType }); }
            set { mBusA429 = value; }
        }

        /// <summary>
        /// Getter and Setter of the BusW11P-Property.
        /// If the Backingfield is null a new instance of the Bus-class will be created and returned.
        /// </summary>
        public Bus BusW11P
        {
            get { return mBusW11P ?? (mBusW11P = new Bus { BusType = VXlBusType.XlBusTypeW11P, ApplicationType = mType }); }
            set { mBusW11P = value; }
        }

        /// <summary>
        /// Getter and Setter of the BusGNSS-Property.
        /// If the Backingfield is null a new instance of the Bus-class will be created and returned.
        /// </summary>
        public Bus BusGNSS
        {
            get { return mBusGNSS ?? (mBusGNSS = new Bus { BusType = VXlBusType.XlBusTypeGnss, ApplicationType = mType }); }
            set { mBusGNSS = value; }
        }

        /// <summary>
        /// Getter and Setter of the BusSENT-Property.
        /// If the Backingfield is null a new instance of the Bus-class will be created and returned.
        /// </summary>
        public Bus BusSENT
        {
            get { return mBusSENT ?? (mBusSENT = new Bus { BusType = VXlBusType.XlBusTypeSent, ApplicationType = mType }); }
            set { mBusSENT = value; }
        }

        /// <summary>
        /// Retrives a List of all valid Bus-objects.
        /// </summary>
        /// <returns></returns>
        public List<Bus> GetAllBusObjects()
        {
            // Reading each property here also creates any missing bus, so the list never contains
            // a null entry.
            return new List<Bus>
            {
                BusCAN,
                BusLIN,
                BusFlexRay,
                BusMost,
                BusJ1708,
                BusKLine,
                BusAfdx,
                BusEthernet,
                BusDAIO,
                BusA429,
                BusGNSS,
                BusW11P,
                BusSENT
            };
        }

        /// <summary>
        /// Retrives the corresponding Bus-object to the given VXlBusType.
        /// If there is no valid argument it returns null.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public Bus GetBusByType(VXlBusType type)
        {
            // Every bus type covered by GetAllBusObjects is mapped here; any other VXlBusType
            // returns null, so callers must check for it.
            switch (type)
            {
                case VXlBusType.XlBusTypeCan:
                    return BusCAN;
                case VXlBusType.XlBusTypeLin:
                    return BusLIN;
                case VXlBusType.XlBusTypeFlexray:
                    return BusFlexRay;
                case VXlBusType.XlBusTypeMost:
                    return BusMost;
                case VXlBusType.XlBusTypeJ1708:
                    return BusJ1708;
                case VXlBusType.XlBusTypeKline:
                    return BusKLine;
                case VXlBusType.XlBusTypeAfdx:
                    return BusAfdx;
                case VXlBusType.XlBusTypeEthernet:
                    return BusEthernet;
                case VXlBusType.XlBusTypeIo:
                    // The IO bus type is held by the DAIO property.
                    return BusDAIO;
                case VXlBusType.XlBusTypeA429:
                    return BusA429;
                case VXlBusType.XlBusTypeGnss:
                    return BusGNSS;
                case VXlBusType.XlBusTypeW11P:
                    return BusW11P;
                case VXlBusType.XlBusTypeSent:
                    return BusSENT;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Getter and setter of the Type-Property. 
        /// Every time a value is set, the RaisePropertyChanged-method will be called to invoke the update.
        /// </summary>
        public ApplicationType Type
        {
            get { return mType; }
            set
            {
                mType = value;
                RaisePropertyChanged("Type");
            }
        }

        public string ApplicationName
        {
            get { return mApplicationName; }
            set
            {
                mApplicationName = value;
                RaisePropertyChanged("ApplicationName");
            }
        }

        public bool IsEditable
        {
            get { return mIsEditable; }
            set
            {
                mIsEditable = value;
                RaisePropertyChanged("IsEditable");
            }
        }

        public bool LastCreatedByUser { get; set; }

        /// <summary>
        /// Gets the matching image from the Type
        /// </summary>
        public BitmapImage ApplicationImage { get; }

        /// <summary>
        /// Gets the corresponding image to the ApplicationType.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static BitmapImage GetImageFromType(ApplicationType type)
        {
            switch (type)
            {
                case ApplicationType.CANoe:
                    // A new BitmapImage is created on every call from the assembly's pack
                    // resources; the resource names must match the embedded files.
                    return new BitmapImage(new Uri("pack://application:,,,/Vector.VTP.ControlPlugin;component/Resources/AssignmentCANoe_16.png"));
                case ApplicationType.CANalyzer:
                    return new BitmapImage(new Uri("pack://application:,,,/Vector.VTP.ControlPlugin;component/Resources/AssignmentCANalyzer_16.png"));
                case ApplicationType.CANape:
                    return new BitmapImage(new Uri("pack://application:,,,/Vector.VTP.ControlPlugin;component/Resources/AssignmentCANape_16.png"));
                case ApplicationType.vMeasure:
                    return new BitmapImage(new Uri("pack://application:,,,/Vector.VTP.ControlPlugin;component/Resources/Assignment_vMeasure.ico"));
                default:
                    // UserDefined and any other type without its own icon get the default icon.
                    return new BitmapImage(new Uri("pack://application:,,,/Vector.VTP.ControlPlugin;component/Resources/AssignmentDefault.ico"));
            }
        }

        /// <summary>
        /// Retrive the matching application type of a string.
        /// </summary>
        /// <param name="appName"></param>
        /// <returns></returns>
        public static ApplicationType ParseApplicationTypeFromAppName(string appName)
        {
            try
            {
                // Enum.Parse is case-sensitive here and also accepts numeric strings, so a name
                // like "2" maps to a member value.
                return (ApplicationType)Enum.Parse(typeof(ApplicationType), appName);
            }
            catch
            {
                // A null, empty or unknown name throws inside Enum.Parse, and that exception ends
                // up as UserDefined.
                return ApplicationType.UserDefined;
            }
        }
    }
}
