using System.IO;
using BackendLibrary.UtilsFolder;

namespace BackendLibrary.CacheFolder
{
	/// <summary>Keeps downloaded images in the "images" folder under their LPImage.Name.</summary>
	public static class ImagesCache
	{
		private const string Folder = "images";

		public static bool ImageExists(LPImage image)
		{
			return !string.IsNullOrEmpty(image?.Name) && File.Exists(PathOf(image));
		}

		/// <summary>The cached bytes of the image, or null when it is not cached.</summary>
		public static byte[] LoadImage(LPImage image)
		{
			return ImageExists(image) ? File.ReadAllBytes(PathOf(image)) : null;
		}

		public static void SaveImage(LPImage image, byte[] bytes)
		{
			File.WriteAllBytes(PathOf(image), bytes);
		}

		/// <summary>Deletes the cached images whose names start with prefix ("card_", "section_").</summary>
		public static void DeleteImages(string prefix)
		{
			string folder = Path.Combine(CachePaths.Root, Folder);
			if (!Directory.Exists(folder))
			{
				return;
			}
			foreach (string path in Directory.GetFiles(folder, prefix + "*"))
			{
				File.Delete(path);
			}
		}

		private static string PathOf(LPImage image)
		{
			return CachePaths.GetPath(Path.Combine(Folder, Path.GetFileName(image.Name)));
		}
	}
}
