// Stands in for Android.Views and Android.Views.Animations of Mono.Android: a view tree without
// drawing (ids, visibility, clicks), layout inflation from the app's Resources/layout XML, windows,
// the display of the stand-in device and timed animations.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Util;

namespace Android.Views
{
	public class ContextThemeWrapper : ContextWrapper
	{
	}

	public enum ViewStates
	{
		Visible = 0,
		Invisible = 4,
		Gone = 8
	}

	public class View : Java.Lang.Object
	{
		private IOnClickListener _listener;

		public View(Context context)
		{
			Context = context;
		}

		public View(Context context, IAttributeSet attrs) : this(context)
		{
			string id = attrs?.GetAttributeValue(ResourceTable.AndroidNs, "id");
			if (id != null)
			{
				Id = ResourceTable.Id("Id", id.Substring(id.IndexOf('/') + 1));
			}
			string visibility = attrs?.GetAttributeValue(ResourceTable.AndroidNs, "visibility");
			if (visibility != null)
			{
				Visibility = (ViewStates)Enum.Parse(typeof(ViewStates), visibility, true);
			}
		}

		public interface IOnClickListener : Android.Runtime.IJavaObject
		{
			void OnClick(View v);
		}

		public Context Context { get; }

		public int Id { get; set; }

		public ViewStates Visibility { get; set; }

		public event EventHandler Click;

		internal int BackgroundResource { get; private set; }

		internal virtual bool IsClickable
		{
			get { return _listener != null || Click != null; }
		}

		internal virtual IEnumerable<View> Children
		{
			get { return Enumerable.Empty<View>(); }
		}

		public void SetOnClickListener(IOnClickListener l)
		{
			_listener = l;
		}

		/// <summary>Runs the click listener and the Click handlers; false when there are none.</summary>
		public virtual bool PerformClick()
		{
			_listener?.OnClick(this);
			Click?.Invoke(this, EventArgs.Empty);
			return IsClickable;
		}

		public void SetBackgroundResource(int resid)
		{
			BackgroundResource = resid;
		}

		/// <summary>Runs the animation; its AnimationEnd comes on the UI thread when it has run.</summary>
		public void StartAnimation(Animations.Animation animation)
		{
			// Only AnimationEnd is raised here and nothing moves on screen; Android also raises
			// AnimationStart and AnimationRepeat.
			AndroidPlatform.PostDelayed(animation.End, animation.Duration);
		}

		public View FindViewById(int id)
		{
			return Id == id && id != 0 ? this : Children.Select(child => child.FindViewById(id)).FirstOrDefault(view => view != null);
		}

		public T FindViewById<T>(int id) where T : View
		{
			return (T)FindViewById(id);
		}
	}

	public class ViewGroup : View
	{
		private readonly List<View> _children = new List<View>();

		public ViewGroup(Context context) : base(context)
		{
		}

		public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		internal override IEnumerable<View> Children
		{
			get { return _children; }
		}

		public void AddView(View child)
		{
			_children.Add(child);
		}

		public void RemoveAllViews()
		{
			_children.Clear();
		}
	}

	/// <summary>Builds views from the app's layout XML.</summary>
	public class LayoutInflater : Java.Lang.Object
	{
		private readonly Context _context;

		private LayoutInflater(Context context)
		{
			_context = context;
		}

		public static LayoutInflater From(Context context)
		{
			return new LayoutInflater(context);
		}

		/// <summary>The inflated view, or root with the view added to it.</summary>
		public View Inflate(int resource, ViewGroup root)
		{
			View view = Create(XDocument.Load(ResourceTable.File("layout", "Layout", resource, ".xml")).Root);
			root?.AddView(view);
			return root ?? view;
		}

		private View Create(XElement element)
		{
			View view = (View)Activator.CreateInstance(ViewType(element), _context, new XmlAttributeSet(element));
			foreach (XElement child in element.Elements())
			{
				((ViewGroup)view).AddView(Create(child));
			}
			return view;
		}

		/// <summary>
		/// A platform view by simple name, a custom view by full class name (any case); an unknown
		/// element is a plain ViewGroup or View.
		/// </summary>
		private static Type ViewType(XElement element)
		{
			string name = element.Name.LocalName;
			Type type = name.Contains('.')
				? AppDomain.CurrentDomain.GetAssemblies().Select(assembly => assembly.GetType(name, false, true)).FirstOrDefault(found => found != null)
				: new[] { "Android.Widget.", "Android.Views." }.Select(ns => typeof(View).Assembly.GetType(ns + name)).FirstOrDefault(found => found != null);
			// An element that names no view class becomes a plain ViewGroup or View in this stub,
			// where Android throws InflateException.
			if (type == null || !typeof(View).IsAssignableFrom(type))
			{
				type = element.HasElements ? typeof(ViewGroup) : typeof(View);
			}
			return type;
		}

		private sealed class XmlAttributeSet : IAttributeSet
		{
			private readonly XElement _element;

			public XmlAttributeSet(XElement element)
			{
				_element = element;
			}

			public string GetAttributeValue(string namespaceUri, string attribute)
			{
				string value = _element.Attribute(XName.Get(attribute, namespaceUri ?? ""))?.Value;
				return value != null && !value.StartsWith("@+") && !value.StartsWith("@id/") ? ResourceTable.Resolve(value) : value;
			}
		}
	}

	public interface IMenu
	{
	}

	public interface IMenuItem
	{
		int ItemId { get; }
	}

	[Flags]
	public enum WindowManagerFlags
	{
		KeepScreenOn = 0x80,
		Fullscreen = 0x400
	}

	public class Window : Java.Lang.Object
	{
		internal WindowManagerFlags Flags { get; private set; }

		internal Android.Graphics.Drawables.Drawable Background { get; private set; }

		public void AddFlags(WindowManagerFlags flags)
		{
			Flags |= flags;
		}

		public void SetBackgroundDrawable(Android.Graphics.Drawables.Drawable drawable)
		{
			Background = drawable;
		}
	}

	public interface IWindowManager
	{
		Display DefaultDisplay { get; }
	}

	/// <summary>The stand-in device's screen.</summary>
	public class Display : Java.Lang.Object
	{
		public int Width
		{
			get { return AndroidPlatform.ScreenWidth; }
		}

		public int Height
		{
			get { return AndroidPlatform.ScreenHeight; }
		}
	}
}

namespace Android.Views.Animations
{
	public class Animation : Java.Lang.Object
	{
		internal Animation(int duration)
		{
			Duration = duration;
		}

		/// <summary>Milliseconds from the start to the end of the longest part.</summary>
		internal int Duration { get; }

		public event EventHandler<AnimationEndEventArgs> AnimationEnd;

		internal void End()
		{
			AnimationEnd?.Invoke(this, new AnimationEndEventArgs(this));
		}

		public class AnimationEndEventArgs : EventArgs
		{
			public AnimationEndEventArgs(Animation animation)
			{
				Animation = animation;
			}

			public Animation Animation { get; }
		}
	}

	public static class AnimationUtils
	{
		/// <summary>Reads Resources/anim/NAME.xml; the duration is the latest startOffset + duration.</summary>
		public static Animation LoadAnimation(Context context, int id)
		{
			XDocument document = XDocument.Load(ResourceTable.File("anim", "Animation", id, ".xml"));
			// repeatCount is not read, so a repeating animation ends after one pass here, while
			// Android repeats it first and never ends an infinite one.
			int duration = document.Descendants().Select(element => Number(element, "startOffset") + Number(element, "duration")).DefaultIfEmpty(0).Max();
			return new Animation(duration);
		}

		private static int Number(XElement element, string name)
		{
			string value = element.Attribute(XName.Get(name, ResourceTable.AndroidNs))?.Value;
			return value == null ? 0 : int.Parse(ResourceTable.Resolve(value));
		}
	}
}
