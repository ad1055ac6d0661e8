/*
 * Shows the user's points, the titles of the model's shown cards and a button for the bonus card,
 * re-reading the model on every resume and every new intent. Refresh copies what it needs out of
 * the model under Model.Lock and only then touches the views, so the lock is not held while the
 * layout changes. The bonus card's id and title are kept in fields between a refresh and a click,
 * and the click passes them to SumInputActivity.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards;

namespace Frontend.Activities
{
    /// <summary>
    /// The main screen: the user's points, the titles of the shown cards and a button that opens
    /// the sum input for the bonus card. Back closes the app.
    /// </summary>
    [Activity(Theme = "@style/SyveTorTheme", ScreenOrientation = ScreenOrientation.Portrait,
        LaunchMode = LaunchMode.SingleTop)]
    public class MainScreenActivity : BaseActivity
    {
        private TextView _pointsView;
        private LinearLayout _cardsList;
        private Button _bonusCardButton;
        private int _bonusCardId;
        private string _bonusCardTitle;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The points are on the screen itself, not in the action bar.
            _showPointsAction = false;
            SetContentView(Resource.Layout.mainScreenActivity);
            _pointsView = (TextView)FindViewById(Resource.Id.pointsAmount);
            _cardsList = (LinearLayout)FindViewById(Resource.Id.cardsList);
            _bonusCardButton = (Button)FindViewById(Resource.Id.bonusCardButton);
            // The handler reads _bonusCardId and _bonusCardTitle at click time, so it uses the
            // card from the latest Refresh.
            _bonusCardButton.Click += (sender, args) => OpenBonusCardSumInput();
        }

        protected override void OnResume()
        {
            base.OnResume();
            Refresh();
        }

        /// <summary>
        /// With LaunchMode SingleTop, starting this activity while it is on top delivers the intent
        /// here instead of creating a new instance, so the screen is refreshed here too.
        /// </summary>
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            Refresh();
        }

        /// <summary>
        /// Base is not called, so the activity does not finish itself; leaving is handed to the
        /// frontend.
        /// </summary>
        public override void OnBackPressed()
        {
            LpBackend.Instance.Frontend.ExitApplication();
        }

        /// <summary>
        /// Shows the model's current points, cards and bonus card.
        /// </summary>
        public void Refresh()
        {
            int points;
            List<string> titles = new List<string>();
            Card bonusCard;
            lock (Model.Lock)
            {
                Model model = Engine.Instance?.Model;
                if (model == null)
                {
                    // No engine or model yet: the views keep whatever they showed before.
                    return;
                }
                points = model.GetPointsAmount();
                foreach (Card card in model.ShownCards)
                {
                    titles.Add(card.Title);
                }
                bonusCard = model.BonusCard;
                // 0 and null stand for no bonus card; the button is hidden then, so they are never
                // sent.
                _bonusCardId = bonusCard != null ? bonusCard.Id : 0;
                _bonusCardTitle = bonusCard != null ? bonusCard.Title : null;
            }

            _pointsView.Text = points.ToString();
            // Cleared first so that repeated refreshes replace the list instead of appending to
            // it.
            _cardsList.RemoveAllViews();
            foreach (string title in titles)
            {
                _cardsList.AddView(new TextView(this) { Text = title });
            }
            _bonusCardButton.Text = _bonusCardTitle ?? "";
            _bonusCardButton.Visibility = bonusCard != null ? ViewStates.Visible : ViewStates.Gone;
        }

        private void OpenBonusCardSumInput()
        {
            Intent intent = new Intent(this, typeof(SumInputActivity));
            intent.PutExtra(LpFrontend.CARD_ID, _bonusCardId);
            intent.PutExtra(LpFrontend.SUM_INPUT_ACTIVITY_TEXT, _bonusCardTitle);
            intent.PutExtra(LpFrontend.SUM_INPUT_ACTIVITY_DOT, true);
            StartActivity(intent);
        }
    }
}
