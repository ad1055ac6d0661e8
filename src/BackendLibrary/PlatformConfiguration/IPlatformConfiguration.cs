/*
 * Declares what the backend asks of the host platform: device ids and traits, OS and build facts,
 * server and partner settings, network state, screen size and the pixel sizes wanted for each kind
 * of image. Members with setters can be written by the caller; the rest are read-only to it.
 */
using System.Collections.Generic;

namespace BackendLibrary.PlatformConfiguration
{
	/// <summary>
	/// The device, the app build and the network as the platform reports them.
	/// </summary>
	public interface IPlatformConfiguration
	{
		string DeviceId { get; }
		bool CheckAndroidEmulator();
		bool IsAndroidDeviceRooted { get; }
		string AndroidMacAddress { get; }
		string AndroidSimId { get; }
		string DeviceIdAndroid { get; }
		/// <summary>
		/// The iPhone ids and the ad-tracking flag have setters, unlike the Android ids above.
		/// </summary>
		string DeviceIdIphone6 { get; set; }
		string DeviceIdIphoneForVendor { get; set; }
		string DeviceIdIphoneAdvertising { get; set; }
		bool IphoneAdTrackingEnabled { get; set; }
		List<string> ImeiList { get; set; }
		bool IsConnectedViaProxy();
		string AndroidFingerprint { get; }
		string AndroidManufacturer { get; }
		string AndroidOperator { get; }
		string OSName { get; }
		string OSVersion { get; }
		int PlatformNumber { get; }
		string ApplicationVersion { get; }
		int BuildVersion { get; }
		int PartnerId { get; set; }
		bool IsDebugConfiguration { get; }
		string ProtocolVersion { get; }
		string ServerUrl { get; set; }
		int DefaultLanguageId { get; set; }
		bool IsCellularDataEnabled();
		bool IsWiFiEnabled();
		bool IsConnectedViaWiFi();
		/// <summary>
		/// Takes no handler, so an implementation decides itself where network changes are
		/// reported.
		/// </summary>
		void SetNetworkChangesHandler();
		int GetScreenWidthPx();
		int GetScreenHeightPx();
		int GetScreenDepthPx();
		ImageSize GetPreviewIconSize();
		ImageSize GetSpecialCardImageSize();
		ImageSize GetStartPresentPreviewIconSize();
		ImageSize GetLoyalyCardPreviewIconSize();
		ImageSize GetCardImageSize();
		ImageSize GetParentSectionHeaderImageSize();
		ImageSize GetChildSectionHeaderImageSize();
		ImageSize GetChildSectionArrowImageSize();
		ImageSize GetMenuCategoryImageSize();
		ImageSize GetMenuItemPreviewImage();
		ImageSize GetMenuItemBigImageSize();
		bool IsAndroidInstalledOnSdCard { get; }
	}
}
