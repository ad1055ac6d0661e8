using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using BackendLibrary.LogFolder;

namespace Frontend.Helpers
{
    /// <summary>
    /// Loads fonts from the app's assets (fonts/NAME), once each, and reads icon glyph strings.
    /// </summary>
    public static class FontsLoader
    {
        public const string IconFontName = "icons.ttf";

        private static readonly Dictionary<string, Typeface> _typefaces = new Dictionary<string, Typeface>();

        /// <summary>
        /// The font from the assets, or Typeface.Default when the app does not ship it.
        /// </summary>
        public static Typeface LoadTypeface(Context context, string fontName)
        {
            lock (_typefaces)
            {
                Typeface typeface;
                if (_typefaces.TryGetValue(fontName, out typeface))
                {
                    return typeface;
                }
                try
                {
                    typeface = Typeface.CreateFromAsset(context.Assets, "fonts/" + fontName);
                }
                catch (Exception exception)
                {
                    LpLogger.LOG_W("Font " + fontName + " not found, using the default: " + exception.Message);
                }
                typeface = typeface ?? Typeface.Default;
                _typefaces[fontName] = typeface;
                return typeface;
            }
        }

        /// <summary>
        /// The string resource that holds an icon's glyph in the icon font.
        /// </summary>
        public static string GetIconFontString(int stringResourceId)
        {
            return Application.Context.Resources.GetString(stringResourceId);
        }
    }
}
