// Resource ids of the Frontend app, kept in the form that Xamarin.Android generates; the
// layouts under Resources/ name the same ids.

namespace Frontend
{
    /// <summary>
    /// Ids of the app's resources (Resources/anim, drawable, layout, values).
    /// </summary>
    public partial class Resource
    {
        public static class Drawable
        {
            public const int FonWithPhone = 0x7f020000;
            public const int ic_ = 0x7f020001;
            public const int table_keyboard = 0x7f020002;
        }

        public static class Layout
        {
            public const int loadingActivity = 0x7f030000;
            public const int mainScreenActivity = 0x7f030001;
            public const int sumInputActivity = 0x7f030002;
            public const int super_points_dialog_fragment = 0x7f030003;
        }

        public static class Animation
        {
            public const int fade_in = 0x7f040000;
            public const int fade_out = 0x7f040001;
            public const int hide_message = 0x7f040002;
            public const int show_message = 0x7f040003;
        }

        public static class String
        {
            public const int app_name = 0x7f050000;
            public const int backspace_button_icon = 0x7f050001;
            public const int sms_code_hint = 0x7f050002;
            public const int sms_code_text = 0x7f050003;
        }

        public static class Dimension
        {
            public const int activity_horizontal_margin = 0x7f060000;
            public const int menuItemImageHieght = 0x7f060001;
            public const int page_subheader_text_size = 0x7f060002;
            public const int sum_input_keyboard_text_size = 0x7f060003;
            public const int sum_input_keyboard_text_size_small = 0x7f060004;
        }

        public static class Id
        {
            public const int backspaceButtonIcon = 0x7f070000;
            public const int bonusCardButton = 0x7f070001;
            public const int cardsList = 0x7f070002;
            public const int currencySymbol = 0x7f070003;
            public const int dot = 0x7f070004;
            public const int eight = 0x7f070005;
            public const int five = 0x7f070006;
            public const int four = 0x7f070007;
            public const int inputSumView = 0x7f070008;
            public const int loadingIndicator = 0x7f070009;
            public const int navigationButtonsView = 0x7f07000a;
            public const int nine = 0x7f07000b;
            public const int one = 0x7f07000c;
            public const int panel = 0x7f07000d;
            public const int pointsAmount = 0x7f07000e;
            public const int pointsText = 0x7f07000f;
            public const int pointsValue = 0x7f070010;
            public const int progressBar = 0x7f070011;
            public const int seven = 0x7f070012;
            public const int six = 0x7f070013;
            public const int sumInputText = 0x7f070014;
            public const int three = 0x7f070015;
            public const int topLayoutSumInput = 0x7f070016;
            public const int two = 0x7f070017;
            public const int zero = 0x7f070018;
        }
    }
}
