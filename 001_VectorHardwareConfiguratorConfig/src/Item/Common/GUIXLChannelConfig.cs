/*
 * Pairs an XL device with V3-mode and compatibility flags; SerialNumber and Name read through the
 * Device field every time, so they follow its current value.
 */
using Vector.HardwareConfigurator.ConfigurationCommon;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Item.Common
{
	public class GUIXLChannelConfig
	{
		public XL_DEVICE Device;

		public int SerialNumber
		{
			get
			{
				return this.Device.SerialNumber;
			}
		}

		public bool IsV3Mode { get; set; }
		public bool IsCompatible { get; set; }

		public string Name
		{
			get
			{
				return this.Device.HwType.ToString();
			}
		}
	}
}
