// Stands in for Android.App of Mono.Android: activities with their lifecycle (driven by
// AndroidPlatform), the application object, dialogs and AlertDialog, and the manifest attributes.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
	public class Activity : ContextThemeWrapper
	{
		private enum State
		{
			Initial,
			Created,
			Started,
			Resumed,
			Paused,
			Stopped,
			Destroyed
		}

		private State _state;
		private bool _superCalled;

		public Intent Intent { get; set; }

		public Window Window { get; } = new Window();

		public IWindowManager WindowManager { get; } = new DisplayManager();

		public bool IsFinishing { get; private set; }

		internal View ContentView { get; private set; }

		internal bool IsDestroyed
		{
			get { return _state == State.Destroyed; }
		}

		public virtual void SetContentView(int layoutResID)
		{
			ContentView = LayoutInflater.From(this).Inflate(layoutResID, null);
		}

		public View FindViewById(int id)
		{
			return ContentView?.FindViewById(id);
		}

		public T FindViewById<T>(int id) where T : View
		{
			return (T)FindViewById(id);
		}

		/// <summary>Runs the action now on the UI thread, else posts it there.</summary>
		public void RunOnUiThread(Action action)
		{
			if (AndroidPlatform.IsUiThread)
			{
				action();
			}
			else
			{
				AndroidPlatform.Post(action);
			}
		}

		/// <summary>Marks the activity finishing; the device then removes it and resumes the one below.</summary>
		public void Finish()
		{
			if (!IsFinishing)
			{
				IsFinishing = true;
				AndroidPlatform.Post(() => AndroidPlatform.Remove(this));
			}
		}

		protected virtual void OnCreate(Bundle savedInstanceState)
		{
			_superCalled = true;
		}

		protected virtual void OnStart()
		{
			_superCalled = true;
		}

		protected virtual void OnResume()
		{
			_superCalled = true;
		}

		protected virtual void OnPause()
		{
			_superCalled = true;
		}

		protected virtual void OnDestroy()
		{
			_superCalled = true;
		}

		protected virtual void OnNewIntent(Intent intent)
		{
		}

		protected virtual void OnUserLeaveHint()
		{
		}

		public virtual void OnBackPressed()
		{
			Finish();
		}

		public virtual bool OnCreateOptionsMenu(IMenu menu)
		{
			return true;
		}

		public virtual bool OnOptionsItemSelected(IMenuItem item)
		{
			return false;
		}

		internal void PerformCreate()
		{
			// Always passes a null bundle, so OnCreate never gets saved state here; Android passes
			// the saved bundle when it re-creates an activity.
			Step(State.Created, () => OnCreate(null), "OnCreate");
			PerformResume();
		}

		/// <summary>OnStart (unless only paused) and OnResume, while not finishing.</summary>
		internal void PerformResume()
		{
			if (_state == State.Resumed)
			{
				return;
			}
			// After a stop this goes straight to OnStart; Android calls OnRestart first, which
			// this stub does not declare.
			if (_state != State.Paused && !IsFinishing)
			{
				Step(State.Started, OnStart, "OnStart");
			}
			if (!IsFinishing)
			{
				Step(State.Resumed, OnResume, "OnResume");
			}
		}

		internal void PerformPause(bool stop)
		{
			if (_state == State.Resumed)
			{
				Step(State.Paused, OnPause, "OnPause");
			}
			// Stopping only changes the state: no OnStop callback runs, unlike Android, which
			// calls onStop.
			if (stop && _state != State.Destroyed)
			{
				_state = State.Stopped;
			}
		}

		internal void PerformNewIntent(Intent intent)
		{
			OnNewIntent(intent);
		}

		internal void PerformUserLeaveHint()
		{
			OnUserLeaveHint();
		}

		internal void PerformDestroy()
		{
			PerformPause(true);
			IsFinishing = true;
			Step(State.Destroyed, OnDestroy, "OnDestroy");
		}

		private void Step(State state, Action callback, string name)
		{
			_state = state;
			_superCalled = false;
			callback();
			if (!_superCalled)
			{
				// Android throws SuperNotCalledException here; this stub throws
				// InvalidOperationException carrying that name in its text.
				throw new InvalidOperationException("SuperNotCalledException: " + GetType().FullName + " did not call through to base." + name + "()");
			}
		}

		private sealed class DisplayManager : Java.Lang.Object, IWindowManager
		{
			public Display DefaultDisplay { get; } = new Display();
		}
	}

	public class Application : ContextWrapper
	{
		protected Application(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
		{
			AndroidPlatform.Application = this;
			AndroidPlatform.AppAssembly = GetType().Assembly;
		}

		/// <summary>The application object of the running app.</summary>
		public static Context Context
		{
			get { return AndroidPlatform.Application; }
		}

		public virtual void OnCreate()
		{
		}
	}

	/// <summary>A window over its activity; the device shows the dialogs of the top activity.</summary>
	public class Dialog : Java.Lang.Object, IDialogInterface
	{
		public Dialog(Context context)
		{
			Owner = context as Activity;
		}

		internal Activity Owner { get; }

		public Window Window { get; } = new Window();

		internal View Content { get; set; }

		internal bool Cancelable { get; set; } = true;

		internal Action DismissListener { get; set; }

		public void Show()
		{
			AndroidPlatform.ShowDialog(this);
		}

		/// <summary>Closes a shown dialog and calls its dismiss listener.</summary>
		public void Dismiss()
		{
			if (AndroidPlatform.RemoveDialog(this))
			{
				DismissListener?.Invoke();
			}
		}

		/// <summary>
		/// Only dismisses; Android's cancel also notifies a cancel listener, which this stub has
		/// none of.
		/// </summary>
		public void Cancel()
		{
			Dismiss();
		}
	}

	public class AlertDialog : Dialog
	{
		private AlertDialog(Context context) : base(context)
		{
		}

		internal string Title { get; private set; }

		internal string Message { get; private set; }

		internal string[] Items { get; private set; }

		internal int CheckedItem { get; private set; } = -1;

		internal List<(string Text, int Which, EventHandler<DialogClickEventArgs> Handler)> Buttons { get; } = new List<(string, int, EventHandler<DialogClickEventArgs>)>();

		private EventHandler<DialogClickEventArgs> _itemHandler;

		/// <summary>Runs the button's handler, then closes the dialog.</summary>
		internal void Click(int index)
		{
			Buttons[index].Handler?.Invoke(this, new DialogClickEventArgs(Buttons[index].Which));
			Dismiss();
		}

		internal void Select(int index)
		{
			CheckedItem = index;
			_itemHandler?.Invoke(this, new DialogClickEventArgs(index));
		}

		public class Builder : Java.Lang.Object
		{
			private readonly AlertDialog _dialog;

			public Builder(Context context)
			{
				_dialog = new AlertDialog(context);
			}

			public Builder SetTitle(string title)
			{
				_dialog.Title = title;
				return this;
			}

			public Builder SetMessage(string message)
			{
				_dialog.Message = message;
				return this;
			}

			public Builder SetView(View view)
			{
				_dialog.Content = view;
				return this;
			}

			public Builder SetCancelable(bool cancelable)
			{
				_dialog.Cancelable = cancelable;
				return this;
			}

			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
			{
				// Each call adds a button, so setting the positive button twice gives two;
				// Android's builder keeps only the last one.
				_dialog.Buttons.Add((text, -1, handler));
				return this;
			}

			public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
			{
				_dialog.Buttons.Add((text, -2, handler));
				return this;
			}

			public Builder SetSingleChoiceItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler)
			{
				_dialog.Items = items;
				_dialog.CheckedItem = checkedItem;
				_dialog._itemHandler = handler;
				return this;
			}

			public AlertDialog Create()
			{
				// Returns the same dialog on every call; Android's Create builds a new AlertDialog
				// each time.
				return _dialog;
			}

			public AlertDialog Show()
			{
				_dialog.Show();
				return _dialog;
			}
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public bool MainLauncher { get; set; }
		public string Theme { get; set; }
		public bool NoHistory { get; set; }
		public ScreenOrientation ScreenOrientation { get; set; }
		public LaunchMode LaunchMode { get; set; }
		public Type ParentActivity { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ApplicationAttribute : Attribute
	{
		public string Name { get; set; }
		public bool Debuggable { get; set; }
		public string Icon { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class MetaDataAttribute : Attribute
	{
		public MetaDataAttribute(string name)
		{
			Name = name;
		}

		public string Name { get; }
		public string Value { get; set; }
	}
}
