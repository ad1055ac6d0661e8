/*
 * Builds and shows an AlertDialog either for a backend Message or for a frontend screen with its
 * own callbacks, and keeps every shown instance in a static list. ShowMessage runs Show on the UI
 * thread; each button goes through OnButton, which dismisses, runs the callback and, for a backend
 * message, reports its end to LpBackend. MoveOpenDialogsTo rebuilds dialogs owned by another
 * context, carrying typed text, check state and rating over, and DismissAll closes them all
 * without callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.LogFolder;
using BackendLibrary.Utils.i18n;

namespace Frontend.Helpers
{
    /// <summary>
    /// An AlertDialog for a backend message or a frontend screen: text, buttons and, where asked
    /// for, text fields, a check box, rating stars or a single-choice list.
    /// </summary>
    public class MessageDialog : IFrontendMessage, IMessageWithCheckBox, IMessageWithTextField,
                                 IMessageWithStarsAndTextField, IMessageSelectAnswer
    {
        private const int StarsCount = 5;

        /// <summary>
        /// Every instance that Show has put on screen and that no Dismiss, DismissAll or failed
        /// show has removed yet; IsAnyShowing and MoveOpenDialogsTo read it.
        /// </summary>
        private static readonly List<MessageDialog> _openDialogs = new List<MessageDialog>();

        private readonly Message _message;
        private readonly string _text;
        private readonly string _positiveText;
        private readonly string _negativeText;
        private readonly string _checkBoxText;
        private readonly string[] _fieldHints;
        private readonly bool _withStars;
        private readonly List<string> _selectionList;
        private readonly Action _onPositive;
        private readonly Action _onNegative;
        /// <summary>
        /// Recreated by each Show, one per entry of _fieldHints in the same order, so index i of
        /// the texts handed to onPositive belongs to hint i.
        /// </summary>
        private readonly List<EditText> _fields = new List<EditText>();
        private CheckBox _checkBox;
        private RatingBar _ratingBar;
        /// <summary>
        /// Kept here and not only in the view, so a list dialog rebuilt by Show keeps its choice.
        /// </summary>
        private int _selectedIndex;
        private AlertDialog _dialog;
        private Context _owner;

        /// <summary>
        /// The view of a message: each button runs the message's callback, then tells the backend
        /// that the message has ended.
        /// </summary>
        public MessageDialog(Message message)
        {
            _message = message;
            _text = message.Text;
            // Read from I18N when the object is built, not when shown; an ApplicationMessage
            // replaces it below.
            _positiveText = I18N.OK;
            _fieldHints = new string[0];
            ServerMessage serverMessage = message as ServerMessage;
            if (serverMessage != null)
            {
                // A server message gets only this OK button: no negative button, fields, check
                // box, stars or list.
                _onPositive = serverMessage.OkButtonClicked;
                return;
            }
            // The lambdas look up the message's callbacks when a button is pressed, and a null
            // callback does nothing.
            _onPositive = () => message.PositiveButtonCallback?.Invoke();
            _onNegative = () => message.NegativeButtonCallback?.Invoke();
            ApplicationMessage applicationMessage = message as ApplicationMessage;
            if (applicationMessage == null)
            {
                return;
            }
            _positiveText = applicationMessage.PositiveText;
            _negativeText = applicationMessage.NegativeText;
            _checkBoxText = applicationMessage.CheckBoxText;
            _selectionList = applicationMessage.SelectionList;
            _selectedIndex = applicationMessage.CurrentSelectedIndex;
            _withStars = message.LogicType == MessageLogicType.LeaveFeedbackAfterBonusCardValidation;
            // At most one text field: it is added for a hint, for the star rating, or for the
            // promo code and SMS donation types, with an empty hint when the message gives none.
            bool withTextField = applicationMessage.Hint != null || _withStars ||
                                 message.LogicType == MessageLogicType.EnterPromoCode ||
                                 message.LogicType == MessageLogicType.SmsDonation;
            _fieldHints = withTextField ? new[] { applicationMessage.Hint ?? "" } : new string[0];
        }

        /// <summary>
        /// A screen that is no backend message: OK hands the texts of the fields (one per hint)
        /// to onPositive; a null negativeText leaves out the second button.
        /// </summary>
        public MessageDialog(string text, string positiveText, Action<IList<string>> onPositive,
                             string negativeText, Action onNegative, string[] fieldHints)
        {
            _text = text;
            _positiveText = positiveText;
            _negativeText = negativeText;
            _fieldHints = fieldHints;
            // The field texts are read at click time, null ones as empty strings; e.g. two hints
            // give a list of two strings even if both are blank.
            _onPositive = () => onPositive(_fields.Select(field => field.Text ?? "").ToList());
            _onNegative = onNegative;
        }

        /// <summary>
        /// True while any of these dialogs is on screen.
        /// </summary>
        public static bool IsAnyShowing
        {
            get { return _openDialogs.Count > 0; }
        }

        /// <summary>
        /// Closes the dialogs left open without running their callbacks.
        /// </summary>
        public static void DismissAll()
        {
            // A copy is iterated and the list cleared afterwards, since the instance Dismiss,
            // which removes entries, is not used here.
            foreach (MessageDialog dialog in _openDialogs.ToList())
            {
                dialog._dialog.Dismiss();
            }
            _openDialogs.Clear();
        }

        /// <summary>
        /// Moves the dialogs open over other screens to the activity just resumed, keeping what
        /// was typed, checked and rated.
        /// </summary>
        public static void MoveOpenDialogsTo(Context activity)
        {
            // Show builds on LpFrontend.Context, not on the activity passed in; that argument only
            // selects which dialogs to rebuild.
            foreach (MessageDialog dialog in _openDialogs.Where(open => open._owner != activity).ToList())
            {
                List<string> texts = dialog._fields.Select(field => field.Text).ToList();
                bool isChecked = dialog.GetCheckBoxState();
                float rating = dialog._ratingBar?.Rating ?? 0;
                // The AlertDialog is closed directly, so this entry stays in _openDialogs and no
                // callback runs; Show then finds it already listed and does not add it again.
                dialog._dialog.Dismiss();
                dialog.Show();
                for (int i = 0; i < texts.Count; i++)
                {
                    // Restored after Show because Show creates new fields, check box and rating
                    // bar.
                    dialog._fields[i].Text = texts[i];
                }
                if (dialog._checkBox != null)
                {
                    dialog._checkBox.Checked = isChecked;
                }
                if (dialog._ratingBar != null)
                {
                    dialog._ratingBar.Rating = rating;
                }
            }
        }

        /// <summary>
        /// Shows the dialog on the UI thread; a message that cannot be shown is ended at once.
        /// </summary>
        public void ShowMessage()
        {
            LpFrontend.RunOnUi(() =>
            {
                try
                {
                    Show();
                }
                catch (Exception exception)
                {
                    LpLogger.LOG_E("Cannot show the dialog", exception);
                    // Show may have listed the dialog before failing, so it is removed here, and
                    // the backend is told the message ended just as after a button press.
                    _openDialogs.Remove(this);
                    if (_message != null)
                    {
                        LpBackend.Instance.OnMessageEndShowing(_message.Id);
                    }
                }
            });
        }

        private void Show()
        {
            Context context = LpFrontend.Context;
            _owner = context;
            _fields.Clear();
            AlertDialog.Builder builder = new AlertDialog.Builder(context);
            // Back and touches outside cannot close it, so a backend message ends only through
            // OnButton.
            builder.SetCancelable(false);
            LinearLayout fields = new LinearLayout(context) { Orientation = Orientation.Vertical };
            if (_withStars)
            {
                _ratingBar = new RatingBar(context) { NumStars = StarsCount };
                fields.AddView(_ratingBar);
            }
            foreach (string hint in _fieldHints)
            {
                EditText field = new EditText(context) { Hint = hint };
                _fields.Add(field);
                fields.AddView(field);
            }
            if (_checkBoxText != null)
            {
                _checkBox = new CheckBox(context) { Text = _checkBoxText };
                fields.AddView(_checkBox);
            }
            // The container is attached only when it holds a control, so a plain message gets no
            // empty view under its text.
            if (_ratingBar != null || _fields.Count > 0 || _checkBox != null)
            {
                builder.SetView(fields);
            }
            if (_selectionList != null)
            {
                // A list and a message do not show together, so the text becomes the title.
                builder.SetTitle(_text);
                builder.SetSingleChoiceItems(_selectionList.ToArray(), _selectedIndex,
                                             (sender, args) => _selectedIndex = args.Which);
            }
            else
            {
                builder.SetMessage(_text);
            }
            // An ApplicationMessage with no positive text still gets an OK button.
            builder.SetPositiveButton(_positiveText ?? I18N.OK, (sender, args) => OnButton(_onPositive));
            if (_negativeText != null)
            {
                builder.SetNegativeButton(_negativeText, (sender, args) => OnButton(_onNegative));
            }
            _dialog = builder.Create();
            // A rebuild by MoveOpenDialogsTo calls Show again; this check keeps a single entry.
            if (!_openDialogs.Contains(this))
            {
                _openDialogs.Add(this);
            }
            _dialog.Show();
        }

        /// <summary>
        /// Closes the dialog without running its callbacks.
        /// </summary>
        public void Dismiss()
        {
            _openDialogs.Remove(this);
            _dialog.Dismiss();
        }

        private void OnButton(Action callback)
        {
            // Dismissed before the callback, so IsAnyShowing no longer counts this dialog if the
            // callback opens another; the controls stay referenced, so the getters still work.
            Dismiss();
            try
            {
                callback?.Invoke();
            }
            catch (Exception exception)
            {
                LpLogger.LOG_E("Dialog button callback failed", exception);
            }
            // Reported even when the callback threw, since its exception is logged and swallowed
            // above.
            if (_message != null)
            {
                LpBackend.Instance.OnMessageEndShowing(_message.Id);
            }
        }

        public bool GetCheckBoxState()
        {
            return _checkBox != null && _checkBox.Checked;
        }

        public string GetTextFieldAnswer()
        {
            // Only the first field is read; no fields or a null text give an empty string.
            return _fields.Count > 0 ? _fields[0].Text ?? "" : "";
        }

        public int GetRatingNumber()
        {
            // Math.Round rounds halves to the even number: a rating of 2.5 gives 2, 3.5 gives 4;
            // no rating bar gives 0.
            return _ratingBar != null ? (int)Math.Round(_ratingBar.Rating) : 0;
        }

        public string GetSelectorAnswer()
        {
            // Null without a list or for an index outside it, e.g. a CurrentSelectedIndex of -1
            // with nothing picked.
            return _selectionList != null && _selectedIndex >= 0 && _selectedIndex < _selectionList.Count
                       ? _selectionList[_selectedIndex]
                       : null;
        }
    }
}
