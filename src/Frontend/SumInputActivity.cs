/*
 * Keypad screen for entering an amount for a loyalty card chosen by the card id in its intent.
 * Digit, comma and backspace taps edit the text view directly, which holds all the input state.
 * The text starts at "0", is capped at eight characters and takes at most one comma, whose key
 * shows only when the intent asks for it. Next hands the raw text and the card to the backend, and
 * the screen of a bonus card is reported to the backend on each resume.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V7.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.ModelFolder.Cards.LoyaltyCards;
using BackendLibrary.Utils.i18n;
using Frontend.Activities;
using Frontend.Customviews;
using Frontend.Helpers;
using Android.Content;
using Android.Support.V4.App;
using System;
using BackendLibrary.LogFolder;
using Frontend.Fragments;
using SupportFragment = Android.Support.V4.App.Fragment;
using V7Toolbar = Android.Support.V7.Widget.Toolbar;

namespace Frontend
{
    [MetaData("android.support.PARENT_ACTIVITY", Value = "frontend.activities.MainScreenActivity")]
    [Activity(Theme = "@style/SyveTorTheme", ScreenOrientation = ScreenOrientation.Portrait,
        LaunchMode = LaunchMode.SingleTop, ParentActivity = typeof (MainScreenActivity))]
    public class SumInputActivity : BaseActivity, View.IOnClickListener
    {
        /// <summary>
        /// Shown when nothing is entered; a digit typed over it replaces it instead of being
        /// appended.
        /// </summary>
        private const string DefaultValueNum = "0";
        private const string CustomDelimiter = ",";
        /// <summary>
        /// Once the text reaches this length, only backspace has any effect.
        /// </summary>
        private const int MaxLength = 8;
        /// <summary>
        /// Text longer than this switches to the smaller text size.
        /// </summary>
        private const int EdgeLength = 5;


        private TextView _inputSumView;
        private string _headerText;
        private Card _loyaltyCard;

        /// <summary>
        /// Maps each digit button's id to the digit it types, and also serves as the set of digit
        /// buttons in InitiateButtons and OnClick.
        /// </summary>
        Dictionary<int, string> ButtonsKeys = new Dictionary<int, string>
        {
            {Resource.Id.one, "1"},
            {Resource.Id.two, "2"},
            {Resource.Id.three, "3"},
            {Resource.Id.four, "4"},
            {Resource.Id.five, "5"},
            {Resource.Id.six, "6"},
            {Resource.Id.seven, "7"},
            {Resource.Id.eight, "8"},
            {Resource.Id.nine, "9"},
            {Resource.Id.zero, "0"},
        };

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            _showPointsAction = false;

            SetContentView(Resource.Layout.sumInputActivity);

            SupportActionBar.Title = "";
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            NavigationButtons = FindViewById<NavigationButtonsView>(Resource.Id.navigationButtonsView);
            _headerText = Intent.GetStringExtra(LpFrontend.SUM_INPUT_ACTIVITY_TEXT);
            // A missing CARD_ID passes -1 to GetCard.
            _loyaltyCard = LpBackend.Instance.GetCard(Intent.GetIntExtra(LpFrontend.CARD_ID, -1));

            FindViewById<TextView>(Resource.Id.sumInputText).Text = _headerText;
            _inputSumView = (TextView) FindViewById(Resource.Id.inputSumView);
            _inputSumView.Text = DefaultValueNum;

            TextView currencySymbol = (TextView) FindViewById(Resource.Id.currencySymbol);
            currencySymbol.Text = LpBackend.Instance.CurrencyString;

            TextView backspaceButtonIcon = FindViewById<TextView>(Resource.Id.backspaceButtonIcon);
            Typeface iconFont = FontsLoader.LoadTypeface(this, FontsLoader.IconFontName);
            backspaceButtonIcon.SetTypeface(iconFont, TypefaceStyle.Normal);
            backspaceButtonIcon.Text = FontsLoader.GetIconFontString(Resource.String.backspace_button_icon);

            // Gone rather than Invisible, so a hidden comma key takes no space.
            FindViewById(Resource.Id.dot).Visibility = Intent.GetBooleanExtra(LpFrontend.SUM_INPUT_ACTIVITY_DOT, false) ? ViewStates.Visible : ViewStates.Gone;

            InitiateButtons();


            NavigationButtons.SetOneLongAccentButton(I18N.NEXT, (sender, args) =>
                {
                    // The text is passed exactly as typed, comma included, e.g. "12,5".
                    LpBackend.Instance.OnClickedNextButtonOnSumInputScreen(_inputSumView.Text, _loyaltyCard);
                });

            BitmapDrawable backgroundTest =
                (BitmapDrawable)Resources.GetDrawable(Resource.Drawable.table_keyboard,null);
            ViewGroup topLayout = FindViewById<ViewGroup>(Resource.Id.topLayoutSumInput);
            // Uses the other background when the keyboard drawable's bitmap is 2 px high or less.
            topLayout.SetBackgroundResource(backgroundTest.Bitmap.Height > 2 ? Resource.Drawable.table_keyboard : Resource.Drawable.FonWithPhone);

        }

        protected override void OnResume()
        {
            base.OnResume();

            if (_loyaltyCard is BonusCard)
            {
                // Reported on every resume, not only the first.
                LpBackend.Instance.OnBonusCardSumInputScreenOpened();
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;

            // The up arrow finishes this screen rather than relaunching the parent.
            if (id == Android.Resource.Id.Home)
            {
                Finish();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        private void InitiateButtons()
        {
            FindViewById<Button>(Resource.Id.dot).SetOnClickListener(this);
            FindViewById<Button>(Resource.Id.backspaceButtonIcon).SetOnClickListener(this);

            foreach (var key in ButtonsKeys.Keys)
            {
                FindViewById<Button>(key).SetOnClickListener(this);
            }
        }

        /// <summary>
        /// The length is read once, before any backspace in this tap, and every test below uses it.
        /// </summary>
        public void OnClick(View v)
        {
            int inputLenght = _inputSumView.Text.Length;

            if (v.Id == Resource.Id.backspaceButtonIcon)
            {
                // E.g. "125" becomes "12"; a single character goes back to "0" rather than to an
                // empty text.
                if (inputLenght > 1)
                {
                    _inputSumView.Text = _inputSumView.Text.Substring(0, inputLenght - 1);
                }
                else if (inputLenght > 0)
                {
                    _inputSumView.Text = DefaultValueNum;
                }
            }

            // Because the length predates the backspace, backspace still works at the cap, while a
            // digit or comma on an eight-character text is ignored; the text-size update below is
            // skipped as well.
            if (inputLenght >= MaxLength)
                return;
            
            // Appends to the current text, so "0" becomes "0,"; a second comma is ignored.
            if (v.Id == Resource.Id.dot && !_inputSumView.Text.Contains(CustomDelimiter))
            {
                _inputSumView.Append(CustomDelimiter);
            }

            if (ButtonsKeys.ContainsKey(v.Id))
            {
                // Replacing "0" avoids a leading zero, e.g. "0" then 7 gives "7"; after a comma
                // the text is no longer "0", so "0," then 5 gives "0,5".
                if (_inputSumView.Text.Equals(DefaultValueNum))
                {
                    _inputSumView.Text = ButtonsKeys[v.Id];
                }
                else
                {
                    _inputSumView.Append(ButtonsKeys[v.Id]);
                }
            }

            // E.g. "123456" (six characters) uses the small size, and "12345" the normal one.
            _inputSumView.SetTextSize (ComplexUnitType.Px, _inputSumView.Text.Length > EdgeLength ? Resources.GetDimension (Resource.Dimension.sum_input_keyboard_text_size_small) : Resources.GetDimension (Resource.Dimension.sum_input_keyboard_text_size));
        }
    }
}
