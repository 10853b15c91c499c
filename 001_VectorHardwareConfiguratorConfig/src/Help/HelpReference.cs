/*
 * Opens the application's CHM help file, which sits in a Help folder next to the executing
 * assembly. Main opens the file itself; any other page opens by topic id. Failures are caught and
 * only written to debug output.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Help
{
	public static class HelpReference
	{
		/// <summary>
		/// The integer value of each member is sent as the topic id; for example, LayoutView opens
		/// topic "5".
		/// </summary>
		public enum URL
		{
			Main = -1,
			SegmentsDictionary = 0,
			PortsDictionary = 1,
			PropertyWindow = 2,
			LayoutView = 5,
			UplinkView = 6

		}
		/// <summary>
		/// A hidden form that serves only as the parent control that Help.ShowHelp requires.
		/// </summary>
		private static Form mFrmDummyHost = new Form();
		public static void ShowHelp(URL pageToOpen = URL.Main)
		{
			try
			{
				if (pageToOpen == URL.Main)
				{
					System.Windows.Forms.Help.ShowHelp(mFrmDummyHost, Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Help\\VectorEthernetDeviceConfig.chm");
				}
				else
				{
					System.Windows.Forms.Help.ShowHelp(mFrmDummyHost, Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\Help\VectorEthernetDeviceConfig.chm", HelpNavigator.TopicId, ((int)pageToOpen).ToString());
				}
			}
			catch (Exception)
			{
				Debug.WriteLine("Can't open url Help");
			}
		}
	}
}
