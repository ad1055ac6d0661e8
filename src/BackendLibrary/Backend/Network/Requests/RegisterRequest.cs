/*
 * Builds the register request: the base request element plus a device child. That child holds
 * device identifiers and properties from Platform and the keychain id stored in the model.
 */
using System.Xml.Linq;

namespace BackendLibrary.Backend.Network.Requests
{
	/// <summary>
	/// Registers the device; carries its identifiers and properties.
	/// </summary>
	public class RegisterRequest : Request
	{
		public RegisterRequest()
			: base("register")
		{
		}

		protected override XElement Build()
		{
			// The keychain attribute comes from Model.DeviceIdKeychain, while every other
			// attribute comes from Platform.
			var p = Platform;
			return With(base.Build(), new XElement("device",
				Attr("id", p.DeviceId),
				Attr("android-id", p.DeviceIdAndroid),
				Attr("mac", p.AndroidMacAddress),
				Attr("sim", p.AndroidSimId),
				Attr("fingerprint", p.AndroidFingerprint),
				Attr("manufacturer", p.AndroidManufacturer),
				Attr("operator", p.AndroidOperator),
				Attr("os", p.OSName),
				Attr("os-version", p.OSVersion),
				Attr("rooted", p.IsAndroidDeviceRooted),
				Attr("emulator", !p.CheckAndroidEmulator()),
				Attr("screen-width", p.GetScreenWidthPx()),
				Attr("screen-height", p.GetScreenHeightPx()),
				Attr("keychain", Model.DeviceIdKeychain)));
		}
	}
}
