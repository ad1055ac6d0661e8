namespace BackendLibrary.PlatformConfiguration
{
	/// <summary>
	/// Pixel size of an image to ask the image server for.
	/// </summary>
	public class ImageSize
	{
		public ImageSize(int height, int width)
		{
			Height = height;
			Width = width;
		}

		public int Height { get; }

		public int Width { get; }
	}
}
