/*
 * Gives the app its user-facing texts as static members whose getters look up the loaded server
 * texts on every access, keyed by the member's own name through CallerMemberName, and fall back to
 * an English literal. Nothing is cached, so a text read after SetTextSource reflects the new
 * source. Members with a price take the looked-up text and put the number in place of every "{0}".
 */
using System.Runtime.CompilerServices;
using BackendLibrary.TextsFolder;

namespace BackendLibrary.Utils.i18n
{
	/// <summary>
	/// The app's texts: each one is the loaded server text whose key is its own name, or a plain
	/// English default until texts are loaded. "{0}" in a text stands for a price.
	/// </summary>
	public static class I18N
	{
		/// <summary>
		/// Null until SetTextSource is called; every getter then returns its fallback.
		/// </summary>
		private static ServerTexts _texts;

		/// <summary>
		/// Replaces the source for all later reads; passing null goes back to the fallbacks.
		/// </summary>
		public static void SetTextSource(ServerTexts serverTexts)
		{
			_texts = serverTexts;
		}

		/// <summary>
		/// The key here is "GET_PRESENT": e.g. with no server text and price 150 this returns "Get
		/// this present for 150 points?"; a server text without "{0}" comes back without the price.
		/// </summary>
		public static string GET_PRESENT(int price) => WithPrice(Text("Get this present for {0} points?"), price);

		public static string GET_REMOTE_PRESENT(int price) => WithPrice(Text("Order this present for {0} points?"), price);

		public static string TEASPOON_GET_PRESENT(int price) => WithPrice(Text("Get this present for {0} points with your next purchase?"), price);

		/// <summary>
		/// For a property the caller member name is the property's name, so renaming any member
		/// here changes the server key it reads and its server text stops showing.
		/// </summary>
		public static string ASK_RESTORE_POINTS_AT_FIRST_LAUNCH => Text("Have you collected points with us before? You can move them to this phone.");

		public static string CALL => Text("Call");

		public static string CALL_TO_TECHSUPPORT_HINT => Text("Call tech support?");

		public static string CANCEL => Text("Cancel");

		public static string CANT_FIND_EMAIL_IN_DATABASE => Text("We could not find this e-mail.");

		public static string CANT_FIND_PHONE_IN_DATABASE => Text("We could not find this phone number.");

		public static string CHECK_CAFE_INTERNET_ACCESS => Text("This Wi-Fi network asks you to log in first. Open its page, then try again.");

		public static string CHECK_WIFI_CONNECTION => Text("Please check your connection settings.");

		public static string CHOOSE_DELIVERY_OPTION => Text("How would you like to get your order?");

		public static string CONFIRM_CLOSE_VALIDATION_SCREEN => Text("Has the staff seen your present? Close this screen?");

		public static string CONFIRM_CLOSE_VALIDATION_SCREEN_DIGITAL_VALIDATION => Text("Have you used the code? Close this screen?");

		public static string CONTINUE => Text("Continue");

		public static string DELIVERY => Text("Delivery");

		public static string DONT_ASK_ME_AGAIN => Text("Don't ask me again");

		public static string ENTER_PROMO_CODE => Text("Enter promo code");

		public static string EXIT => Text("Exit");

		public static string FAILED_FIRST_LAUNCH => Text("The app could not start. Please call tech support.");

		public static string FAILED_FIRST_LAUNCH_SERVICE_UNVAILABLE => Text("The service is unavailable. Please try again later.");

		public static string FORCE_UPDATE => Text("This version is no longer supported. Please update the app.");

		public static string GET_PRESENT_DIGITAL_VALIDATION_CODE => Text("Get this present? You will get a code for it.");

		public static string GET_PRESENT_WITHOUT_POINTS => Text("Get this present?");

		public static string GET_PRESENT_WITHOUT_REMOVING_POINTS => Text("Get this present? Your points stay with you.");

		public static string LATER => Text("Later");

		public static string LEAVE_COMMENT_IN_APP_STORE => Text("Rate the app");

		public static string LOW_SPACE => Text("There is not enough free space on the device.");

		public static string MOVE_POINTS_BY_EMAIL => Text("Enter your e-mail and we will move your points.");

		public static string MOVE_POINTS_BY_TECHSUPPORT => Text("Tech support can move your points.");

		public static string NATIVE_APP_INSTALL_ANDROID => Text("Install");

		public static string NATIVE_APP_NOT_INSTALL_ANDROID => Text("Don't install");

		public static string NATIVE_APP_RECOMMENDED_ANDROID => Text("We recommend the network's own app.");

		public static string NEXT => Text("Next");

		public static string NO => Text("No");

		public static string NOT_NOW => Text("Not now");

		public static string NO_INTERNET => Text("No internet connection.");

		public static string NO_PROMO_CODE => Text("No promo code");

		public static string OK => Text("OK");

		public static string ONLINE_TECHSUPPORT_NO_INTERNET => Text("Online tech support needs an internet connection.");

		public static string PHONE_CONFIRMATION_PHONE_EXISTS => Text("This phone number is already confirmed on another account.");

		public static string PHONE_CONFIRMATION_USE_TECHSUPPORT => Text("Your phone is confirmed. Please call tech support about your points.");

		public static string PICKUP => Text("Pick-up");

		public static string PLEASE_LEAVE_COMMENT_IN_APP_STORE => Text("Do you like the app? Please rate it in the store.");

		public static string PLEASE_RESTART_APP => Text("Please restart the app.");

		public static string POLITE_UPDATE => Text("A new version of the app is available.");

		public static string RATE => Text("Rate");

		public static string REMOTE_PRESENT_VALIDATION_HINT => Text("Done! Your present is on its way.");

		public static string RESTORE_POINTS => Text("Restore points");

		public static string RETRY_ENTER_CODE => Text("Enter the code again");

		public static string SERVICE_UNVAILABLE => Text("The service is unavailable right now.");

		public static string SETTINGS => Text("Settings");

		public static string SORRY_FUNCTION_UNVAILABLE => Text("Sorry, this is unavailable right now.");

		public static string TEASPOON_GET_ONE_MORE_SAME_PRESENT => Text("Get one more of the same present?");

		public static string TEASPOON_YOUR_PRESENTS => Text("Apply your presents to this purchase?");

		public static string THANKS_PHONE_CONFIRMED => Text("Thank you, your phone is confirmed.");

		public static string TRY_AGAIN => Text("Try again");

		public static string UPDATE => Text("Update");

		public static string WRONG_CODE => Text("Wrong code.");

		public static string YES => Text("Yes");

		public static string YOU_CAN_LEAVE_COMMENT_HERE => Text("You can leave a comment here");

		public static string LEAVE_FEEDBACK_AFTER_BONUSCARD_VALIDATION => Text("How was your visit? Please rate us.");

		private static string Text(string fallback, [CallerMemberName] string key = null)
		{
			// Either the source or its Texts being null means no lookup, just the fallback.
			var texts = _texts?.Texts;
			// A key that is missing or maps to null gives the fallback; an empty string from the
			// server is returned as it is.
			return texts != null && texts.TryGetValue(key, out string value) && value != null ? value : fallback;
		}

		/// <summary>
		/// Plain replacement rather than string.Format, so other braces in a server text are left
		/// alone instead of throwing; the price is written with int.ToString and no grouping, e.g.
		/// 1500 stays "1500".
		/// </summary>
		private static string WithPrice(string text, int price) => text.Replace("{0}", price.ToString());
	}
}
