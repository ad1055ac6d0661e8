using System.Text.Json.Serialization;

namespace BackendLibrary.UtilsFolder
{
	/// <summary>
	/// An image of a card or section: Url is relative to the image server ("cards/5.png"), Name is
	/// its cache file name ("card_5.png"), Bytes holds it once loaded into memory.
	/// </summary>
	public class LPImage
	{
		public string Url { get; set; }
		public string Name { get; set; }
		public ImageKind Kind { get; set; }

		[JsonIgnore]
		public byte[] Bytes { get; set; }

		public bool IsLoaded()
		{
			return Bytes != null;
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
