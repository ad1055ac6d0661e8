/*
 * Loads the images the loading screen needs, reading the model under Model.Lock: the bonus card
 * preview, the start present card preview, and the header images of child sections that want one.
 * An image that is already loaded is skipped. A cached image is read from the cache, and any other
 * image is downloaded and kept in RAM.
 */
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.CacheFolder;
using BackendLibrary.UtilsFolder;

namespace BackendLibrary.Backend.TasksFolder
{
	public class LoadImagesOnLoadingScreenTask : AbstractLoadImageTask
	{
		public LoadImagesOnLoadingScreenTask(System.Action successContinuationAction = null,
		                                     System.Action failContinuationAction = null) : base(
			"LoadImagesOnLoadingScreenTask", true, successContinuationAction,
			failContinuationAction)
		{
		}

		public override void ExecuteTask()
		{
			lock (Model.Lock)
			{
				if (Engine.Instance.Model.BonusCard != null)
				{
					LoadImage (Engine.Instance.Model.BonusCard.PreviewImage);
				}
				Card startPresentCard = Engine.Instance.Model.GetCard (Engine.Instance.Model.StartPresentId);
				if (startPresentCard != null)
				{
					LoadImage (startPresentCard.PreviewImage);
				}
				foreach (Section section in Engine.Instance.Model.Sections)
				{
					// Plain sections are skipped. Only a ChildSection with NeedToShowImage set
					// contributes its header image.
					var childSection = section as ChildSection;
					if (childSection != null && childSection.NeedToShowImage)
					{
						LoadImage (section.HeaderImage);
					}
				}
			}
		}

		private void LoadImage(LPImage image)
		{
			if (image.IsLoaded ())
			{
				return;
			}

			if (ImagesCache.ImageExists(image))
			{
				LoadImageFromCache (image);
			}
			else
			{
				DownloadImageFromInet (image, true);
			}
		}
	}
}
