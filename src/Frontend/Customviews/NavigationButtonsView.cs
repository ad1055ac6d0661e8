using System;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Frontend.Customviews
{
    /// <summary>
    /// The bar of navigation buttons at the bottom of a screen; a click on the bar presses its
    /// one long accent button.
    /// </summary>
    public class NavigationButtonsView : View
    {
        private Button _accentButton;
        private EventHandler _onClick;

        public NavigationButtonsView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Click += (sender, args) => _onClick?.Invoke(_accentButton, args);
        }

        /// <summary>
        /// Replaces the buttons by one wide accent button with the text and click handler.
        /// </summary>
        public void SetOneLongAccentButton(string text, EventHandler onClick)
        {
            _accentButton = new Button(Context) { Text = text };
            _accentButton.Click += onClick;
            _onClick = onClick;
        }
    }
}
