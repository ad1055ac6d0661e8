/*
 * Downloads one image from the network through the base image loader, optionally keeping it in
 * RAM. If no success action is given, it substitutes its own ContinuationAction. That action runs
 * the shared after-load step only if the image actually loaded.
 */
using System;
using BackendLibrary.UtilsFolder;

namespace BackendLibrary.Backend.TasksFolder
{
	public class DownloadImageFromInetTask : AbstractLoadImageTask
	{
		private readonly LPImage _image;
		private readonly bool _keepInRam;

		public DownloadImageFromInetTask(LPImage image, bool keepInRAM = false, Action successContinuationAction = null,
		                                 Action failContinuationAction = null)
			: base("DownloadImageFromInetTask for image " + image, false,
				   successContinuationAction, failContinuationAction)
		{
			_image = image;
			_keepInRam = keepInRAM;

			if (successContinuationAction == null)
			{
				SuccessContinuationAction = ContinuationAction;
			}
		}

		public override void ExecuteTask()
		{
			DownloadImageFromInet (_image, _keepInRam);
		}

		public void ContinuationAction()
		{
			if (_image.IsLoaded())
			{
				ActionAfterImageLoaded (_image);
			}
		}
	}
}
