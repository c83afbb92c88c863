/*
 * View model for a self-timer camera page that exposes bindable properties, each setter raising
 * PropertyChanged so bound UI refreshes. Seconds, FlashMode and Sound read and write through an
 * AppSettings instance instead of local fields. The Seconds and FlashMode setters notify their
 * derived text properties (SecondsText, FlashText) rather than themselves, while Sound notifies
 * itself. Pic pairs a loaded image with its file name for the History collection.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SelfTimer
{
	public class MainPageViewModel : INotifyPropertyChanged
	{
		/// <summary>
		/// Backing store for Seconds, FlashMode and Sound, which keep no field of their own in this
		/// class.
		/// </summary>
		AppSettings settings = new AppSettings();

		#region INotifyPropertyChanged Members
		
		public event PropertyChangedEventHandler PropertyChanged;

		public void RaisePropertyChanged(string propertyName)
		{
			// Copying the delegate to a local before the null check keeps a handler removed on
			// another thread between the check and the call from causing a null reference.
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		#endregion

		private double _uiopacity;
		public double UIOpacity
		{
			get { return (_uiopacity); }
			set { _uiopacity = value; RaisePropertyChanged("UIOpacity"); }
		}

		private string _debugtext = "DEBUG";
		public string DebugText
		{
			get { return (_debugtext); }
			set { _debugtext = value; RaisePropertyChanged("DebugText"); }
		}

		private string _countdown = "X";
		public string Countdown
		{
			get { return (_countdown); }
			set { _countdown = value; RaisePropertyChanged("Countdown"); }
		}

		/// <summary>
		/// Secconds to wait
		/// </summary>
		public int Seconds
		{
			get { return (settings.SecondsSetting); }
			// Only SecondsText is notified, so a binding on Seconds itself is not refreshed by
			// this setter.
			set { settings.SecondsSetting = value; RaisePropertyChanged("SecondsText"); }
		}

		/// <summary>
		/// Text to show
		/// </summary>
		public string SecondsText
		{ 
			get { return (Seconds.ToString()); }
		}

		private Visibility _countdownvisibility;
		public Visibility CountdownVisibility
		{
			get { return (_countdownvisibility); }
			set { _countdownvisibility = value; RaisePropertyChanged("CountdownVisibility"); }
		}

		private SolidColorBrush _countdowncolor;
		public SolidColorBrush CountdownColor
		{
			get { return (_countdowncolor); }
			set { _countdowncolor = value; RaisePropertyChanged("CountdownColor"); }
		}

		/// <summary>
		/// Like cam flash
		/// </summary>
		public int FlashMode
		{
			get { return (settings.FlashModeSetting); }
			set { settings.FlashModeSetting = value; RaisePropertyChanged("FlashText"); }
		}

		/// <summary>
		/// Text to show
		/// </summary>
		public string FlashText
		{
			get
			{
				// Maps the stored mode 0, 1 or 2 to a label; for example FlashMode 1 gives "On".
				switch (FlashMode)
				{
					case 0: return ("Auto");
					case 1: return ("On");
					case 2: return ("Off");
				}

				// Any other stored value, such as 3, shows "X".
				return ("X");
			}
		}

		private BitmapImage _lastpicture;
		public BitmapImage LastPicture
		{
			get { return (_lastpicture); }
			set { _lastpicture = value; RaisePropertyChanged("LastPicture"); }
		}

		private Visibility _lastpicturevisibility;
		public Visibility LastPictureVisibility
		{
			get { return (_lastpicturevisibility); }
			set { _lastpicturevisibility = value; RaisePropertyChanged("LastPictureVisibility"); }
		}

		/// <summary>
		/// Replacing the collection raises no notification, so bindings only see changes made to
		/// the contents of the existing ObservableCollection.
		/// </summary>
		public ObservableCollection<Pic> History { get; set; }

		/// <summary>
		/// Sound on/off
		/// </summary>
		public bool Sound 
		{
			get { return(settings.SoundSetting); }
			set { settings.SoundSetting = value; RaisePropertyChanged("Sound"); }
		}
	}

	public enum CamSounds
	{
		Capture, Sec3
	}

	public class Pic
	{
		public BitmapImage BitmapImage { get; set; }
		public string FileName { get; set; }
	}
}
