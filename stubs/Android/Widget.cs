// Stands in for Android.Widget of Mono.Android: text views, buttons, input fields, check boxes,
// rating bars, progress bars, layouts and toasts, holding their state without drawing it.
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public class TextView : View
	{
		private string _text = "";

		public TextView(Context context) : base(context)
		{
		}

		public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			_text = attrs?.GetAttributeValue(ResourceTable.AndroidNs, "text") ?? "";
			Hint = attrs?.GetAttributeValue(ResourceTable.AndroidNs, "hint");
			string size = attrs?.GetAttributeValue(ResourceTable.AndroidNs, "textSize");
			TextSize = size != null ? ResourceTable.ToPixels(size) : TextSize;
		}

		public string Text
		{
			get { return _text; }
			set { _text = value ?? ""; }
		}

		public string Hint { get; set; }

		/// <summary>Text size in pixels.</summary>
		public float TextSize { get; private set; } = ResourceTable.ToPixels("14sp");

		internal Typeface Typeface { get; private set; }

		public void Append(string text)
		{
			Text += text;
		}

		public void SetTypeface(Typeface tf, TypefaceStyle style)
		{
			Typeface = tf;
		}

		public void SetTextSize(ComplexUnitType unit, float size)
		{
			TextSize = ResourceTable.ToPixels(size, unit);
		}
	}

	public class Button : TextView
	{
		public Button(Context context) : base(context)
		{
		}

		public Button(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		/// <summary>
		/// Makes PerformClick on any button or check box return true even with no listener, unlike
		/// Android, which returns true only when a click listener ran.
		/// </summary>
		internal override bool IsClickable
		{
			get { return true; }
		}
	}

	public class EditText : TextView
	{
		public EditText(Context context) : base(context)
		{
		}

		public EditText(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}
	}

	public class CheckBox : Button
	{
		public CheckBox(Context context) : base(context)
		{
		}

		public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Checked = attrs?.GetAttributeValue(ResourceTable.AndroidNs, "checked") == "true";
		}

		public bool Checked { get; set; }

		/// <summary>Toggles the box, then runs the click handlers.</summary>
		public override bool PerformClick()
		{
			Checked = !Checked;
			return base.PerformClick();
		}
	}

	public class RatingBar : View
	{
		private float _rating;

		public RatingBar(Context context) : base(context)
		{
		}

		public RatingBar(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			NumStars = int.Parse(attrs?.GetAttributeValue(ResourceTable.AndroidNs, "numStars") ?? "5");
		}

		public int NumStars { get; set; } = 5;

		public float Rating
		{
			get { return _rating; }
			// The rating is only clamped here, not snapped to the step size as Android does; with
			// the default half-star step Android reads 3.3 back as 3.5.
			set { _rating = Math.Clamp(value, 0, NumStars); }
		}
	}

	public class ProgressBar : View
	{
		private int _progress;

		public ProgressBar(Context context) : base(context)
		{
		}

		public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		/// <summary>Progress of 0..100.</summary>
		public int Progress
		{
			get { return _progress; }
			set { _progress = Math.Clamp(value, 0, 100); }
		}
	}

	public enum Orientation
	{
		Horizontal = 0,
		Vertical = 1
	}

	public class LinearLayout : ViewGroup
	{
		public LinearLayout(Context context) : base(context)
		{
		}

		public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Orientation = attrs?.GetAttributeValue(ResourceTable.AndroidNs, "orientation") == "vertical" ? Orientation.Vertical : Orientation.Horizontal;
		}

		public Orientation Orientation { get; set; }
	}

	public class RelativeLayout : ViewGroup
	{
		public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}
	}

	public class FrameLayout : ViewGroup
	{
		public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}
	}

	public enum ToastLength
	{
		Short = 0,
		Long = 1
	}

	/// <summary>A toast is recorded by the device, which shows it once.</summary>
	public class Toast : Java.Lang.Object
	{
		private readonly string _text;

		private Toast(string text)
		{
			_text = text;
		}

		public static Toast MakeText(Context context, string text, ToastLength duration)
		{
			return new Toast(text);
		}

		public void Show()
		{
			AndroidPlatform.AddToast(_text);
		}
	}
}
