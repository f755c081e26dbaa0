using ManagedInterfaces;

namespace ZenroRa
{
	/// <summary>
	/// Singleton for sharing capture video settings
	/// </summary>
	public sealed class CaptureVideoSettings : BindableObject
	{
		/// <summary>
		/// Instance of CaptureVideoSettings
		/// </summary>
		public static CaptureVideoSettings Instance { get; }

		/// <summary>
		/// The instance is created in the static constructor, so it exists before any member of the
		/// class is first used and is never replaced.
		/// </summary>
		static CaptureVideoSettings()
		{
			Instance = new CaptureVideoSettings();
		}

		/// <summary>
		/// The private constructor keeps Instance as the only object of this type.
		/// </summary>
		private CaptureVideoSettings()
		{
		}

		private bool showWebAddressForWebView2;

		/// <summary>
		/// Property of CaptureVideoSettings
		/// </summary>
		public bool ShowWebAddressForWebView2
		{
			get
			{
				return showWebAddressForWebView2;
			}
			set
			{
				// SetAndNotify receives the property name as a literal string, so renaming the
				// property without changing this string breaks change notification.
				SetAndNotify(ref showWebAddressForWebView2, value, "ShowWebAddressForWebView2");
			}
		}
	}
}
