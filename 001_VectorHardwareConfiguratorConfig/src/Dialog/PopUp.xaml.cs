/*
 * Shows a message dialog and reports which button the user pressed. The constructor switches the
 * application theme if needed, stores the help topic and message text, and attaches the dialog to
 * its owner. It binds the dialog to itself, then shows the buttons, icon, title, image and help
 * button that the arguments ask for. Each button handler records a CloseOptions value in Answer
 * and closes the window, and OnClose fills in Cancel when no button was pressed. DialogResult is
 * true for every button, so callers must read Answer to learn the choice.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using Vector.HardwareConfigurator.ConfigurationInterface.View;
using Vector.HardwareConfigurator.ConfigurationInterface.Help;
using ActiproSoftware.Windows.Controls.Docking;
using System.Windows.Media;
using System.Windows.Controls;
using Vector.HardwareConfigurator.ConfigurationCommon;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Dialog
{
	/// <summary>
	/// Interaction logic for PopUp.xaml
	/// </summary>
	public partial class PopUp : ActiproSoftware.Windows.Controls.Ribbon.RibbonWindow
	{
		#region Constructor
		/// <summary>
		/// Stays null when no help topic is given; the help button is then hidden and btnHelp_Click
		/// does nothing.
		/// </summary>
		private readonly HelpReference.URL? mHelpURL = null;

		/// <summary>
		/// The user's answer
		/// </summary>
		public CloseOptions Answer { get; private set; }
		/// <summary>
		/// Exposed for binding, since the DataContext is this instance.
		/// </summary>
		public string Output { get; private set; }


		internal PopUp(string output, ButtonOptions btnOption, Window owner, string title, string symbolName, HelpReference.URL? helpURL)
		{
			#region PopUp initialisation
			//============================

			// Set the window style to match the theme
			if (ActiproSoftware.Windows.Themes.ThemeManager.CurrentTheme != ActiproSoftware.Windows.Themes.ThemeName.VS2019Light.ToString())
			{
				// ThemeManager is static, so this switch applies to the whole application, not
				// only to this dialog.
				ActiproSoftware.Windows.Themes.ThemeManager.CurrentTheme = ActiproSoftware.Windows.Themes.ThemeName.VS2019Light.ToString();
				ActiproSoftware.Windows.Themes.ThemeManager.AreNativeThemesEnabled = true;
			}
			// END Set the window style to match the theme
			mHelpURL = helpURL;
			Output = output;


			// If WPF rejects the owner window, the dialog opens centred on screen instead.
			try
			{
				// Set the owner window
				this.Owner = owner;
			}
			catch (Exception)
			{
				this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
			}

			// Set the data context to this instance
			this.DataContext = this;

			// Must run before the button and image fields below are used, because it creates the
			// named XAML elements.
			InitializeComponent();

			// Runs on every close path, including the title-bar close button.
			this.Closed += new EventHandler(OnClose);
			#endregion

			#region Set component's behavior
			//=================================
			if (btnOption == ButtonOptions.OK)
			{
				// OK mode shows only the OK button and uses the info icon.
				this.btnOk.Visibility = System.Windows.Visibility.Visible;
				this.btnOk.Focus();
				this.Icon = new System.Windows.Media.ImageSourceConverter().ConvertFromString(@"pack://application:,,,/Vector.HardwareConfigurator.WPFInterface;component/Resource/Images/Ico/info.ico") as ImageSource;
			}

			// YesNo and OKCancel share the same two buttons; for OKCancel only the labels and
			// handlers change, so Answer becomes OK or Cancel instead of Yes or No.
			if ((btnOption == ButtonOptions.YesNo) || (btnOption == ButtonOptions.OKCancel))
			{
				this.btnYes.Visibility = System.Windows.Visibility.Visible;
				if (btnOption == ButtonOptions.OKCancel)
				{
					btnYes.Content = ResourceView.OK;
					btnNo.Content = ResourceView.Cancel;
					// Detaching Yes_Click and No_Click, if they are attached, leaves only the OK
					// and Cancel handlers to set Answer.
					btnYes.Click -= Yes_Click;
					btnYes.Click += OK_Click;
					btnNo.Click -= No_Click;
					btnNo.Click += Cancel_Click;
				}
				this.btnYes.Focus();
				this.btnNo.Visibility = System.Windows.Visibility.Visible;
				string iconString = @"pack://application:,,,/Vector.HardwareConfigurator.WPFInterface;component/Resource/Images/Ico/Question.ico";
				this.Icon = new System.Windows.Media.ImageSourceConverter().ConvertFromString(iconString) as ImageSource;
			}

			// A null or empty title keeps the title the window already has.
			if (!String.IsNullOrEmpty(title))
			{
				this.Title = title;
			}

			if (symbolName != null)
			{
				// symbolName is a file name inside the PNG resource folder.
				string imgSourceString = @"pack://application:,,,/Vector.HardwareConfigurator.WPFInterface;component/Resource/Images/PNG/" + symbolName;
				ImageSource imgSource = new System.Windows.Media.ImageSourceConverter().ConvertFromString(imgSourceString) as ImageSource;
				// The image stays hidden unless the string converts to an ImageSource.
				if (imgSource != null)
				{
					this.ImageInfo.Source = imgSource;
					this.ImageInfo.Visibility = System.Windows.Visibility.Visible;
				}
			}

			// An `is` test on a nullable enum is true exactly when it holds a value.
			if (helpURL is HelpReference.URL)
			{
				btnHelp.Visibility = System.Windows.Visibility.Visible;
			}
			#endregion
		}
		#endregion

		#region Callback on button press
		//================================
		private void OnClose(object sender, EventArgs e)
		{
			// Default 'close option' will be "Cancel"
			// if the user close the dialog by the close button in the title bar.
			if (this.Answer == CloseOptions.NotSet)
				this.Answer = CloseOptions.Cancel;
		}
		/// <summary>
		/// Answer is set before Close so that OnClose sees it is no longer NotSet and leaves it
		/// alone.
		/// </summary>
		private void Yes_Click(object sender, RoutedEventArgs e)
		{
			this.Answer = CloseOptions.Yes;
			this.DialogResult = true;
			this.Close();
		}

		private void No_Click(object sender, RoutedEventArgs e)
		{
			this.Answer = CloseOptions.No;
			DialogResult = true;
			this.Close();
		}

		private void OK_Click(object sender, RoutedEventArgs e)
		{
			this.Answer = CloseOptions.OK;
			DialogResult = true;
			this.Close();
		}
		private void Cancel_Click(object sender, EventArgs e)
		{
			this.Answer = CloseOptions.Cancel;
			DialogResult = true;
			this.Close();
		}
		private void btnHelp_Click(object sender, RoutedEventArgs e)
		{
			if (mHelpURL is HelpReference.URL)
			{
				// The is-check above guarantees that Value is present.
				HelpReference.ShowHelp(mHelpURL.Value);
			}
		}
		#endregion
	}
}
