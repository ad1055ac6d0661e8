/*
 * Maps the root of a register answer to a RegisterResponse with the ids, server time,
 * first-install data and language and city settings.
 */
using System.Xml.Linq;
using BackendLibrary.Backend.Network.Responses;

namespace BackendLibrary.Backend.Network.ResponseParsers
{
	/// <summary>
	/// Reads a "register" answer.
	/// </summary>
	public class RegisterResponseParser : ResponseParser
	{
		public RegisterResponseParser(string xml)
			: base(xml)
		{
		}

		/// <summary>
		/// Absent numeric attributes read as 0 and absent flags as false, so language-id and
		/// city-id come out 0 when the server sends none. A non-numeric value throws.
		/// </summary>
		protected override Response Read(XElement root) => new RegisterResponse
		{
			Accepted = root.Bool("accepted"),
			RejectedReason = root.Str("rejected-reason"),
			ClientId = root.Str("client-id"),
			PublicId = root.Long("public-id"),
			CurrentServerTimestamp = root.Long("server-time"),
			FirstInstall = root.Bool("first-install"),
			FirstInstallTimestamp = root.Long("first-install-time"),
			DeviceIdKeychain = root.Str("keychain"),
			MultiLanguage = root.Bool("multi-language"),
			SelectedLanguageId = root.Int("language-id"),
			MultiCity = root.Bool("multi-city"),
			SelectedCityId = root.Int("city-id")
		};
	}
}
