using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.TasksFolder;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.CacheFolder;
using BackendLibrary.LogFolder;
using BackendLibrary.Utils.i18n;
using BackendLibrary.UtilsFolder;
using Task = BackendLibrary.Backend.TasksFolder.Task;

namespace BackendLibrary.Backend.EngineFolder
{
	/// <summary>
	/// Runs the backend's tasks in order on one worker thread and drives the launch: cached model
	/// -> texts, crash logs, sync, images; no model -> register, language, city, first-launch tasks.
	/// </summary>
	public class Engine
	{
		/// <summary>
		/// Cached launch: LoadModelFromCache, LoadI18N, Sync, LoadImagesOnLoadingScreen, EngineLoadingFinished.
		/// </summary>
		private const int CachedLaunchNecessaryTasks = 5;

		/// <summary>
		/// First launch after the model load: Register and the six first-launch tasks.
		/// </summary>
		private const int FirstLaunchNecessaryTasks = 7;

		/// <summary>
		/// Generation of the launch a worker thread serves; 0 on other threads.
		/// </summary>
		[ThreadStatic]
		private static int _workerGeneration;

		private readonly object _queueLock = new object();
		private readonly LinkedList<Task> _queue = new LinkedList<Task>();
		private int _generation;
		private bool _running;
		private bool _loading;
		private bool _firstLaunch;
		private bool _wiped;
		private int _necessaryDone;
		private int _necessaryScheduled;
		private int _necessaryExpected;
		private int _progress;
		private string _updateAsked;

		public static Engine Instance { get; } = new Engine();

		public static NetworkState NetworkState { get; set; }

		public static bool DoNotAskUserAboutPromoCodeAnymore { get; set; }

		public static ImageServer CurrentImageServer { get; set; }

		public Model Model { get; set; } = new Model();

		public MessageCenter MessageCenter { get; private set; } = new MessageCenter();

		public PersistenceFields PersistenceFields { get; private set; } = new PersistenceFields();

		internal bool IsRunning
		{
			get
			{
				lock (_queueLock)
				{
					return _running;
				}
			}
		}

		/// <summary>
		/// True from the first-launch path (register) until the launch ends.
		/// </summary>
		internal bool IsFirstLaunch
		{
			get
			{
				lock (_queueLock)
				{
					return _firstLaunch || string.IsNullOrEmpty(Model.ClientId);
				}
			}
		}

		internal bool IsLoading
		{
			get
			{
				lock (_queueLock)
				{
					return _loading;
				}
			}
		}

		/// <summary>
		/// Starts the worker and the launch with a fresh model, message centre and settings.
		/// </summary>
		internal void Start()
		{
			lock (_queueLock)
			{
				_generation++;
				_queue.Clear();
				_running = true;
				_loading = true;
				_firstLaunch = false;
				_wiped = false;
				_necessaryDone = 0;
				_necessaryScheduled = 0;
				_necessaryExpected = CachedLaunchNecessaryTasks;
				_progress = 0;
				_updateAsked = null;
				Model = new Model();
				MessageCenter = new MessageCenter();
				PersistenceFields = PersistenceFields.Load();
				NetworkState = NetworkState.NormalConnection;
				DoNotAskUserAboutPromoCodeAnymore = false;
				CurrentImageServer = null;
				int generation = _generation;
				new Thread(() => Work(generation)) { IsBackground = true, Name = "LpEngine" }.Start();
				AddLocked(new LoadModelFromCacheTask(OnModelLoaded, OnCachedModelUnusable), false);
			}
		}

		/// <summary>
		/// Drops the queue and ends the worker after its current task; with save, a loaded model
		/// is written first.
		/// </summary>
		internal void Stop(bool save)
		{
			lock (_queueLock)
			{
				save = save && _running && !_loading && !_wiped;
				_running = false;
				_generation++;
				_queue.Clear();
				Monitor.PulseAll(_queueLock);
			}
			if (save && Monitor.TryEnter(Model.Lock, 3000))
			{
				try
				{
					new SaveModelToCacheTask().ExecuteTask();
				}
				catch (Exception e)
				{
					LpLogger.LOG_E("Could not save the model on close", e);
				}
				finally
				{
					Monitor.Exit(Model.Lock);
				}
			}
		}

		/// <summary>
		/// Drops the queue and starts the launch again on the loading screen (nothing is saved).
		/// </summary>
		public void Restart()
		{
			Stop(false);
			LpBackend.Instance.Frontend.RestartApplication();
			Start();
		}

		/// <summary>
		/// End of the launch: the ask-restore-points message on a first install, else the promo code
		/// question or the main screen.
		/// </summary>
		public void OnLoadingCompleted()
		{
			bool askRestorePoints;
			lock (_queueLock)
			{
				_loading = false;
				askRestorePoints = _firstLaunch && Model.IsFirstLaunchFromServer;
			}
			LpBackend.Instance.Frontend.OnLoadingProgressChanged(100);
			ScheduleDownloadAllMissingImagesInBackground();
			if (askRestorePoints)
			{
				ApplicationMessage.CreateAskRestorePointsAtFirstInstallMessage();
			}
			else
			{
				ContinueLoadingCompletedMethod();
			}
		}

		/// <summary>
		/// Asks for a promo code while promo codes are on and the user has not answered, else
		/// shows the main screen.
		/// </summary>
		public static void ContinueLoadingCompletedMethod()
		{
			Model model = Instance.Model;
			if (model.PromoCodeEnabled && !DoNotAskUserAboutPromoCodeAnymore && !model.DoNotAskUserAboutPromoCodeAnymore)
			{
				ApplicationMessage.CreateAskPromoCodeMessage(model.TextToAskPromoCode, () =>
				{
					DoNotAskUserAboutPromoCodeAnymore = true;
					Instance.Model.DoNotAskUserAboutPromoCodeAnymore = true;
					ScheduleSaveModelImmediately();
					EngineUtils.NavigateFromLoadingScreen();
				});
			}
			else
			{
				EngineUtils.NavigateFromLoadingScreen();
			}
		}

		public static void ScheduleTask(Task task)
		{
			Instance.Enqueue(task, false);
		}

		public static void ScheduleTaskImmediately(Task task)
		{
			Instance.Enqueue(task, true);
		}

		public static void ScheduleDownloadAvailableLanguagesTaskFirstLaunch()
		{
			ScheduleTask(new DownloadAvailableLanguagesTask());
		}

		public static void ScheduleDownloadAvailableCitiesTaskFirstLaunch()
		{
			ScheduleTask(new DownloadAvailableCitiesTask());
		}

		public static void ScheduleFirstLaunchNecessaryTasks()
		{
			ScheduleTask(new GetPartnerInfoTask(true));
			ScheduleTask(new GetI18NTask(true));
			ScheduleTask(new SyncTask(true, OnSyncApplied));
			ScheduleTask(new SaveModelToCacheTask());
			ScheduleTask(new LoadImagesOnLoadingScreenTask());
			ScheduleTask(new EngineLoadingFinishedTask());
		}

		/// <summary>
		/// Saves the model before anything else queued. Skipped while the first launch runs (its
		/// own save comes after the sync), after a wipe, and while a save is already first.
		/// </summary>
		public static void ScheduleSaveModelImmediately()
		{
			Engine engine = Instance;
			lock (engine._queueLock)
			{
				if (engine._wiped || (engine._loading && engine._firstLaunch) || string.IsNullOrEmpty(engine.Model.ClientId)
				    || engine._queue.First?.Value is SaveModelToCacheTask)
				{
					return;
				}
			}
			ScheduleTaskImmediately(new SaveModelToCacheTask());
		}

		public static void ScheduleSendLowLevelLogs()
		{
			ScheduleTask(new SendLowLevelLogsTask());
		}

		/// <summary>
		/// A sync and then the menu sync.
		/// </summary>
		public static void ScheduleUberSync()
		{
			ScheduleSync();
			ScheduleTask(new SyncMenuTask(false));
		}

		public static void ScheduleUpdateTexts()
		{
			ScheduleTask(new GetI18NTask());
		}

		public static void ScheduleUpdatePartnerInfo()
		{
			ScheduleTask(new GetPartnerInfoTask());
		}

		/// <summary>
		/// A sync, unless one is already waiting in the queue (it will send the latest state).
		/// </summary>
		public static void ScheduleSync()
		{
			if (!Instance.IsQueued("SyncTask"))
			{
				ScheduleTask(new SyncTask(false, OnSyncApplied));
			}
		}

		public static void ScheduleLoadMainScreenImages()
		{
			ScheduleTask(new LoadImagesOnLoadingScreenTask());
		}

		/// <summary>
		/// Downloads every card preview and section header image that is not cached yet; previews
		/// are kept in memory so their cards are redrawn.
		/// </summary>
		public static void ScheduleDownloadAllMissingImagesInBackground()
		{
			var images = new List<Tuple<LPImage, bool>>();
			lock (Model.Lock)
			{
				Model model = Instance.Model;
				images.AddRange(model.AllCards.Select(card => Tuple.Create(card.PreviewImage, true)));
				images.AddRange(model.Sections.Select(section => Tuple.Create(section.HeaderImage, false)));
			}
			foreach (var image in images)
			{
				if (image.Item1 == null || string.IsNullOrEmpty(image.Item1.Url) || ImagesCache.ImageExists(image.Item1))
				{
					continue;
				}
				var task = new DownloadImageFromInetTask(image.Item1, image.Item2);
				if (!Instance.IsQueued(task.Name))
				{
					ScheduleTask(task);
				}
			}
		}

		/// <summary>
		/// Shows the force or polite update message, once per launch for each version.
		/// </summary>
		public static void OnPoliteUpdateCame(UpdateInfo updateInfo)
		{
			string key = updateInfo.Version + "/" + updateInfo.Force;
			lock (Instance._queueLock)
			{
				if (key == Instance._updateAsked)
				{
					return;
				}
				Instance._updateAsked = key;
			}
			if (updateInfo.Force)
			{
				ApplicationMessage.CreateForceUpdateMessage(updateInfo);
			}
			else
			{
				ApplicationMessage.CreatePoliteUpdateMessage(updateInfo);
			}
		}

		/// <summary>
		/// After a wipe nothing is saved until the restart.
		/// </summary>
		internal void OnWiped()
		{
			lock (_queueLock)
			{
				_wiped = true;
			}
		}

		/// <summary>
		/// Applied sync: asks to rate the app and for feedback after a bonus card validation.
		/// </summary>
		private static void OnSyncApplied()
		{
			Engine engine = Instance;
			Model model = engine.Model;
			if (model.AskToLeaveMarketFeedback && !engine.PersistenceFields.NeverAskToRateApp
			    && !engine.MessageCenter.Contains(MessageLogicType.AskToRateApplicationOnMarket))
			{
				ApplicationMessage.CreateAskToRateAppOnMarketMessage();
			}
			if (model.UserValidatedBonusCard && model.NeedToAskFeedbackAfterBonuscardValidation
			    && !engine.MessageCenter.Contains(MessageLogicType.LeaveFeedbackAfterBonusCardValidation))
			{
				ApplicationMessage.CreateLeaveFeedbackAfterBonusCardValidationMessage(I18N.LEAVE_FEEDBACK_AFTER_BONUSCARD_VALIDATION);
			}
		}

		/// <summary>
		/// Success of the model load: a cached model goes on with the cached launch, none with
		/// registration.
		/// </summary>
		private void OnModelLoaded()
		{
			if (!string.IsNullOrEmpty(Model.ClientId) && Model.PublicId != 0)
			{
				ScheduleTask(new LoadI18NTask());
				ScheduleTask(new SendCrashLogsTask());
				ScheduleTask(new SyncTask(true, OnSyncApplied));
				ScheduleTask(new LoadImagesOnLoadingScreenTask());
				ScheduleTask(new EngineLoadingFinishedTask());
				return;
			}
			lock (_queueLock)
			{
				_firstLaunch = true;
				_necessaryExpected = _necessaryDone + FirstLaunchNecessaryTasks;
			}
			ScheduleTask(new RegisterTask());
		}

		/// <summary>
		/// A cached model that cannot be used is deleted, so the next launch registers anew.
		/// </summary>
		private static void OnCachedModelUnusable()
		{
			FailEventsHandler.DeleteFilesInCache(true, false, false, false, false, false, false);
		}

		private void Enqueue(Task task, bool first)
		{
			lock (_queueLock)
			{
				if (!_running || (_workerGeneration != 0 && _workerGeneration != _generation))
				{
					LpLogger.LOG_W("Engine is stopped; task dropped: " + task.Name);
					return;
				}
				AddLocked(task, first);
			}
		}

		private void AddLocked(Task task, bool first)
		{
			if (first)
			{
				_queue.AddFirst(task);
			}
			else
			{
				_queue.AddLast(task);
			}
			if (task.IsNecessaryTask && _loading)
			{
				_necessaryScheduled++;
			}
			Monitor.PulseAll(_queueLock);
		}

		private bool IsQueued(string taskName)
		{
			lock (_queueLock)
			{
				return _queue.Any(queued => queued.Name == taskName);
			}
		}

		private bool IsCurrent(int generation)
		{
			lock (_queueLock)
			{
				return _running && generation == _generation;
			}
		}

		private void Work(int generation)
		{
			_workerGeneration = generation;
			while (true)
			{
				Task task;
				lock (_queueLock)
				{
					while (_running && generation == _generation && _queue.Count == 0)
					{
						Monitor.Wait(_queueLock);
					}
					if (!_running || generation != _generation)
					{
						return;
					}
					task = _queue.First.Value;
					_queue.RemoveFirst();
				}
				Run(task, generation);
			}
		}

		private void Run(Task task, int generation)
		{
			FailEventsHandler.InternalErrorCame = false;
			try
			{
				task.ExecuteTask();
			}
			catch (Exception exception)
			{
				OnTaskFailed(task, Unwrap(exception), generation);
				return;
			}
			if (!IsCurrent(generation))
			{
				return;
			}
			Invoke(task.SuccessContinuationAction, task);
			if (task.IsNecessaryTask)
			{
				OnNecessaryTaskEnded();
			}
		}

		/// <summary>
		/// Runs the fail action; a necessary task of the launch also shows the message for the
		/// exception and stops a first launch (a cached launch goes on with the cached model).
		/// </summary>
		private void OnTaskFailed(Task task, Exception exception, int generation)
		{
			LpLogger.LOG_E("Task " + task.Name + " failed", exception);
			if (exception is LpNoResponseException)
			{
				NetworkState = NetworkState.NoInternetConnection;
			}
			if (!IsCurrent(generation))
			{
				return;
			}
			bool launchTaskFailed;
			bool firstLaunch = IsFirstLaunch;
			lock (_queueLock)
			{
				launchTaskFailed = task.IsNecessaryTask && _loading;
				if (launchTaskFailed && firstLaunch)
				{
					_queue.Clear();
				}
			}
			Invoke(task.FailContinuationAction, task);
			if (launchTaskFailed)
			{
				FailEventsHandler.OnNecessaryTaskFailed(exception, firstLaunch);
			}
		}

		private void OnNecessaryTaskEnded()
		{
			int progress;
			lock (_queueLock)
			{
				if (!_loading)
				{
					return;
				}
				_necessaryDone++;
				progress = Math.Min(99, _necessaryDone * 100 / Math.Max(1, Math.Max(_necessaryScheduled, _necessaryExpected)));
				if (progress <= _progress)
				{
					return;
				}
				_progress = progress;
			}
			LpBackend.Instance.Frontend.OnLoadingProgressChanged(progress);
		}

		private static void Invoke(Action action, Task task)
		{
			try
			{
				action?.Invoke();
			}
			catch (Exception exception)
			{
				LpLogger.LOG_E("Continuation of " + task.Name + " failed", exception);
			}
		}

		private static Exception Unwrap(Exception exception)
		{
			while ((exception is AggregateException || exception is TargetInvocationException) && exception.InnerException != null)
			{
				exception = exception.InnerException;
			}
			return exception;
		}
	}
}
