// Stands in for the Android support libraries v4 (fragments, dialog fragments) and v7 (AppCompat
// action bar, toolbar) as Xamarin binds them.
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;

namespace Android.Support.V4.App
{
	public class Fragment : Java.Lang.Object
	{
		public Bundle Arguments { get; set; }

		public FragmentActivity Activity { get; private set; }

		public string Tag { get; internal set; }

		public virtual void OnCreate(Bundle savedInstanceState)
		{
		}

		public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			return null;
		}

		internal virtual void Attach(FragmentActivity activity)
		{
			Activity = activity;
			OnCreate(null);
		}
	}

	/// <summary>Shows its view in a dialog over the activity; closing the dialog calls OnDismiss.</summary>
	public class DialogFragment : Fragment
	{
		public const int StyleNoTitle = 1;

		internal int Style { get; private set; }

		public Dialog Dialog { get; private set; }

		/// <summary>
		/// The theme is ignored in this stub; Android applies it to the dialog when it is not zero.
		/// </summary>
		public void SetStyle(int style, int theme)
		{
			Style = style;
		}

		public void Dismiss()
		{
			Dialog?.Dismiss();
		}

		public virtual void OnDismiss(IDialogInterface dialog)
		{
			Activity?.SupportFragmentManager.Remove(this);
		}

		internal override void Attach(FragmentActivity activity)
		{
			base.Attach(activity);
			Dialog = new Dialog(activity);
			Dialog.DismissListener = () => OnDismiss(Dialog);
			Dialog.Content = OnCreateView(LayoutInflater.From(activity), null, null);
			Dialog.Show();
		}
	}

	public class FragmentActivity : Android.App.Activity
	{
		private FragmentManager _fragmentManager;

		public FragmentManager SupportFragmentManager
		{
			get { return _fragmentManager ??= new FragmentManager(this); }
		}
	}

	public class FragmentManager : Java.Lang.Object
	{
		private readonly FragmentActivity _activity;
		private readonly List<Fragment> _fragments = new List<Fragment>();

		internal FragmentManager(FragmentActivity activity)
		{
			_activity = activity;
		}

		public FragmentTransaction BeginTransaction()
		{
			return new FragmentTransaction(this);
		}

		internal void Add(Fragment fragment)
		{
			_fragments.Add(fragment);
			fragment.Attach(_activity);
		}

		internal void Remove(Fragment fragment)
		{
			_fragments.Remove(fragment);
		}
	}

	/// <summary>Adds fragments on the UI thread after the commit; the stand-in draws no animations.</summary>
	public class FragmentTransaction : Java.Lang.Object
	{
		private static int _lastId;
		private readonly FragmentManager _manager;
		private readonly List<Fragment> _added = new List<Fragment>();

		internal FragmentTransaction(FragmentManager manager)
		{
			_manager = manager;
		}

		public FragmentTransaction SetCustomAnimations(int enter, int exit)
		{
			return this;
		}

		public FragmentTransaction Add(Fragment fragment, string tag)
		{
			fragment.Tag = tag;
			_added.Add(fragment);
			return this;
		}

		/// <summary>
		/// Every commit gets a new positive id here, while Android returns a negative number unless
		/// the transaction was added to the back stack.
		/// </summary>
		public int CommitAllowingStateLoss()
		{
			AndroidPlatform.Post(() => _added.ForEach(_manager.Add));
			return ++_lastId;
		}
	}
}

namespace Android.Support.V7.App
{
	public class ActionBar : Java.Lang.Object
	{
		internal bool IsShowing { get; private set; } = true;

		internal bool HomeAsUp { get; private set; }

		public string Title { get; set; }

		public void Hide()
		{
			IsShowing = false;
		}

		public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp)
		{
			HomeAsUp = showHomeAsUp;
		}
	}

	public class AppCompatActivity : Android.Support.V4.App.FragmentActivity
	{
		public ActionBar SupportActionBar { get; } = new ActionBar();
	}
}

namespace Android.Support.V7.Widget
{
	public class Toolbar : ViewGroup
	{
		public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}
	}
}
