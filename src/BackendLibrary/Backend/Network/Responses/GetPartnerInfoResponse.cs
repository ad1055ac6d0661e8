using BackendLibrary.Backend.ModelFolder;

namespace BackendLibrary.Backend.Network.Responses
{
	/// <summary>
	/// Answer to get-partner-info.
	/// </summary>
	public class GetPartnerInfoResponse : Response
	{
		public PartnerInfo PartnerInfo { get; set; }
	}
}
