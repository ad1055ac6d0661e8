using System;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Frontend.Customviews
{
    /// <summary>
    /// The bar of navigation buttons at the bottom of a screen.
    /// </summary>
    public class NavigationButtonsView : ViewGroup
    {
        public NavigationButtonsView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// Replaces the buttons by one wide accent button with the text and click handler.
        /// </summary>
        public void SetOneLongAccentButton(string text, EventHandler onClick)
        {
            Button accentButton = new Button(Context) { Text = text };
            accentButton.Click += onClick;
            RemoveAllViews();
            AddView(accentButton);
        }
    }
}
