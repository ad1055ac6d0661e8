using System;
using System.Linq;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.CacheFolder;
using BackendLibrary.LogFolder;
using BackendLibrary.PlatformConfiguration;
using BackendLibrary.UtilsFolder;

namespace BackendLibrary.Backend.TasksFolder
{
	/// <summary>
	/// Base of the image tasks: loads an image from the cache, or downloads it from the current
	/// image server in the size the platform wants and caches it.
	/// </summary>
	public abstract class AbstractLoadImageTask : Task
	{
		protected AbstractLoadImageTask(string name, bool isNecessaryTask, Action successContinuationAction, Action failContinuationAction)
			: base(name, isNecessaryTask, successContinuationAction, failContinuationAction)
		{
		}

		/// <summary>
		/// Takes a cached copy when there is one, else downloads and caches the image; with
		/// keepInRam the bytes stay on the image. Bytes that are no image are dropped.
		/// </summary>
		protected void DownloadImageFromInet(LPImage image, bool keepInRam)
		{
			if (ImagesCache.ImageExists(image))
			{
				if (keepInRam)
				{
					LoadImageFromCache(image);
				}
				return;
			}
			ImageServer server = Engine.CurrentImageServer;
			if (server == null || string.IsNullOrEmpty(image.Url))
			{
				LpLogger.LOG_W("No image server or url for image " + image);
				return;
			}
			ImageSize size = GetSize(image.Kind);
			string url = server.Url.TrimEnd('/') + "/" + image.Url.TrimStart('/') + "?width=" + size.Width + "&height=" + size.Height;
			byte[] bytes = ServerRequester.SendGetForOtherSite(url).Result;
			if (!ServerRequester.ImageBytesCorrect(bytes))
			{
				LpLogger.LOG_W("Image " + image + " was not downloaded from " + url);
				return;
			}
			ImagesCache.SaveImage(image, bytes);
			if (keepInRam)
			{
				image.Bytes = bytes;
			}
		}

		protected void LoadImageFromCache(LPImage image)
		{
			image.Bytes = ImagesCache.LoadImage(image);
		}

		/// <summary>
		/// Redraws the card whose preview this image is.
		/// </summary>
		protected void ActionAfterImageLoaded(LPImage image)
		{
			Card card;
			lock (Model.Lock)
			{
				card = Engine.Instance.Model.AllCards.FirstOrDefault(c => c.PreviewImage != null && c.PreviewImage.Name == image.Name);
				if (card != null && !card.PreviewImage.IsLoaded())
				{
					card.PreviewImage.Bytes = image.Bytes;
				}
			}
			if (card != null)
			{
				Engine.ScheduleTask(new UpdatePreviewImageTask(card));
			}
		}

		private static ImageSize GetSize(ImageKind kind)
		{
			IPlatformConfiguration platform = LpBackend.Instance.PlatformConfiguration;
			switch (kind)
			{
				case ImageKind.SpecialCard:
					return platform.GetSpecialCardImageSize();
				case ImageKind.StartPresentPreview:
					return platform.GetStartPresentPreviewIconSize();
				case ImageKind.LoyaltyCardPreview:
					return platform.GetLoyalyCardPreviewIconSize();
				case ImageKind.Card:
					return platform.GetCardImageSize();
				case ImageKind.ParentSectionHeader:
					return platform.GetParentSectionHeaderImageSize();
				case ImageKind.ChildSectionHeader:
					return platform.GetChildSectionHeaderImageSize();
				case ImageKind.ChildSectionArrow:
					return platform.GetChildSectionArrowImageSize();
				case ImageKind.MenuCategory:
					return platform.GetMenuCategoryImageSize();
				case ImageKind.MenuItemPreview:
					return platform.GetMenuItemPreviewImage();
				case ImageKind.MenuItemBig:
					return platform.GetMenuItemBigImageSize();
				default:
					return platform.GetPreviewIconSize();
			}
		}
	}
}
