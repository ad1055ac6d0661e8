/*
 * Drives the app's dialogs on a phone end to end: the first-launch questions (language, city,
 * restore points, promo code), the messages shown when the server is stopped, and each family of
 * ApplicationMessage dialogs (redeeming presents, paying with points, SMS donations, delivery
 * orders, rating, updates). Each test starts a phone through AppFixture, creates a dialog directly
 * or reaches it through the screens, taps buttons by their text, and then checks the screen text
 * or the engine's Model. Work done by the engine's worker, such as a sync or a texts download,
 * happens in the background, so results are awaited with AppFixture.WaitFor on screen text or with
 * Until on model state. Tests that stop the server restart it in a finally block so that later
 * tests can reach it.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using BackendLibrary;
using BackendLibrary.CacheFolder;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using BackendLibrary.Backend.TasksFolder;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.SocialNetworks;
using BackendLibrary.Utils.i18n;
using Device;
using Xunit;

namespace Tests
{
	/// <summary>The app's dialogs on the phone: the launch questions, the failure messages and each message family.</summary>
	public class MessageTests
	{
		/// <summary>
		/// Keypad button names indexed by digit value, so the character '7' selects "seven".
		/// </summary>
		private static readonly string[] Digits = { "zero", "one", "two", "three", "four", "five", "six", "seven", "eight", "nine" };

		/// <summary>
		/// Read again on every use, so it always follows the current Engine.Instance.
		/// </summary>
		private static Model Model => Engine.Instance.Model;

		[Fact]
		public void PromoCodeAskedAtLaunchRetriedAcceptedAndNotAskedAgain()
		{
			string home = AppFixture.NewHome();
			Phone phone = StartToRestoreQuestion(home);
			// Cancelling the restore-points question leads on to the promo code question.
			Assert.Contains("buttons [Enter the code] [I have no code]", WaitFor(phone, "tap Cancel", "[Enter the code]"));
			phone.Execute("tap Enter the code");
			phone.Execute("type #1 abc");
			// A code that is not a number is refused with a message rather than sent on.
			Assert.Contains("message \"Wrong code\"", phone.Execute("tap OK"));
			// Try again reopens the input with its field cleared.
			Assert.Contains("#1 EditText \"\"", phone.Execute("tap Try again"));
			phone.Execute("type #1 1111");
			phone.Execute("tap OK");
			// The accepted code credits 50 points, and the main screen is shown with no dialog
			// left open.
			string screen = AppFixture.WaitFor(phone, "pointsAmount TextView \"50\"");
			Assert.StartsWith("activity Frontend.Activities.MainScreenActivity", screen);
			Assert.DoesNotContain("dialog", screen);

			// A later launch on the same home must not ask for the promo code again.
			Assert.DoesNotContain("dialog", AppFixture.WaitFor(AppFixture.StartPhone(home), "bonusCardButton"));
		}

		[Fact]
		public void RestorePointsAtFirstInstallByPhoneThenByEmail()
		{
			// The ticks' trailing digits give each run a phone number and e-mail that the server
			// has not seen yet, so both lookups fail on the first phone.
			string digits = DateTime.UtcNow.Ticks.ToString().Substring(8);
			string email = "u" + digits + "@example.com";
			Phone first = StartToRestoreQuestion();
			Assert.Contains("hint \"Your phone number\"", first.Execute("tap Restore points"));
			first.Execute("type #1 +7" + digits);
			WaitFor(first, "tap OK", "We could not find this phone number.");
			first.Execute("type #1 " + email);
			WaitFor(first, "tap OK", "We could not find this e-mail.");
			Assert.Contains("MainScreenActivity", first.Execute("tap Cancel"));
			// Spending 1200 credits 120 points to this new account, which the second phone then
			// claims.
			Earn(first, "1200");
			first.Execute("tap Not now");

			Phone second = StartToRestoreQuestion();
			second.Execute("tap Restore points");
			// The +8 prefix makes this number differ from the +7 one stored earlier, so the phone
			// lookup fails and the e-mail has to be used.
			second.Execute("type #1 +8" + digits);
			WaitFor(second, "tap OK", "We could not find this phone number.");
			// The upper-cased e-mail still matches, so the lookup ignores case.
			second.Execute("type #1 " + email.ToUpperInvariant());
			WaitFor(second, "tap OK", "120 points moved to this phone.");
			Assert.StartsWith("activity Frontend.Activities.MainScreenActivity", WaitFor(second, "tap OK", "pointsAmount TextView \"120\""));
		}

		[Fact]
		public void FailureMessagesWithServerStopped()
		{
			string home = AppFixture.NewHome();
			// Tracks whether the server still needs restarting, so that the finally block does not
			// start it twice.
			bool stopped = true;
			AppFixture.Server.Stop();
			try
			{
				Phone phone = AppFixture.StartPhone(home);
				Assert.Contains("buttons [Settings] [Try again]", AppFixture.WaitFor(phone, "No internet connection."));
				Assert.Contains("intent android.settings.WIRELESS_SETTINGS", phone.Execute("tap Settings"));
				ApplicationMessage.CreateServiceUnavailableFirstLaunchMessage();
				Assert.Contains("buttons [Try again] [Exit]", phone.Execute("screen"));
				// Exit closes the app and shows the phone's home screen.
				Assert.StartsWith("home screen", phone.Execute("tap Exit"));

				// Back on the loading screen, with no dialog left open, closes the engine.
				phone = AppFixture.StartPhone(home);
				AppFixture.WaitFor(phone, "No internet connection.");
				phone.Execute("tap Settings");
				// Back from the wireless settings returns to the loading screen with no dialog
				// open, which closes the engine.
				Assert.StartsWith("home screen", phone.Execute("back"));
				Assert.False(LpBackend.IsEngineRunning());

				phone = AppFixture.StartPhone(home);
				AppFixture.WaitFor(phone, "No internet connection.");
				AppFixture.Server.Start();
				stopped = false;
				// With the server up again, Try again goes on to the first launch question.
				phone.Execute("tap Try again");
				Assert.Contains("buttons [Continue]", AppFixture.WaitFor(phone, "Choose your language"));
			}
			finally
			{
				if (stopped)
				{
					AppFixture.Server.Start();
				}
			}
		}

		[Fact]
		public void CachedLaunchWithServerStoppedGoesOnWithTheCachedModel()
		{
			string home = AppFixture.NewHome();
			Phone phone = AppFixture.StartToMainScreen(home);
			// Changes to the model are made under its lock, since the engine's worker uses the
			// same model.
			lock (Model.Lock)
			{
				Model.EnterPromoCode(2024);
			}
			// The sync sends the promo code and must succeed, so that the model holding 100 points
			// is cached.
			Assert.True(AppFixture.RunTask(phone, new SyncTask(false)));
			phone.Execute("back");
			AppFixture.Server.Stop();
			try
			{
				phone = AppFixture.StartPhone(home);
				// The cached model is shown with its 100 points even though the server is
				// unreachable; only the connection message appears on top.
				Assert.Contains("No internet connection.", AppFixture.WaitFor(phone, "pointsAmount TextView \"100\""));
				Assert.DoesNotContain("dialog", phone.Execute("tap OK"));
				phone.Execute("back");
			}
			finally
			{
				AppFixture.Server.Start();
			}
			// Once the server is back, a launch on the same home shows neither that message nor
			// any other dialog.
			Assert.DoesNotContain("dialog", AppFixture.WaitFor(AppFixture.StartPhone(home), "pointsAmount TextView \"100\""));
		}

		[Fact]
		public void LanguageChangedOnLaterLaunchChangesTexts()
		{
			string home = AppFixture.NewHome();
			AppFixture.StartToMainScreen(home);
			Phone phone = AppFixture.StartPhone(home);
			AppFixture.WaitFor(phone, "bonusCardButton");
			ApplicationMessage.CreateSelectLanguageMessage(Model.TextToAskLanguage, Model.Languages, I18N.OK, I18N.CANCEL, () => { });
			Assert.Contains("item 0 \"English\" (selected)", phone.Execute("screen"));
			phone.Execute("select 1");
			phone.Execute("tap OK");
			// The texts for the new language arrive in the background, so the test waits until the
			// Cancel text is in Russian.
			Until(() => I18N.CANCEL == "Отмена");
			Assert.Equal(2, Model.SelectedLanguageId);
			// The downloaded texts are cached in a file named after the model's texts version.
			Assert.True(File.Exists(CachePaths.GetPath("texts_" + Model.TextsVersion + ".json")));
			ApplicationMessage.CreateSelectLanguageMessage(Model.TextToAskLanguage, Model.Languages, I18N.OK, I18N.CANCEL, () => { });
			string screen = phone.Execute("screen");
			// A second dialog preselects the new language and shows its buttons in Russian.
			Assert.Contains("item 1 \"Русский\" (selected)", screen);
			Assert.Contains("buttons [ОК] [Отмена]", screen);
			Assert.StartsWith("activity Frontend.Activities.MainScreenActivity", phone.Execute("tap Отмена"));
		}

		[Fact]
		public void RedeemPresentRemoteAndTeaspoonTakePoints()
		{
			Phone phone = AppFixture.StartToMainScreen();
			// A sum of 6000 credits 600 points, enough for all the redemptions below.
			Earn(phone, "6000");
			phone.Execute("tap Not now");
			Present cappuccino = Model.AllCards.OfType<Present>().First(p => !p.IsRemote);
			Present ticket = Model.AllCards.OfType<Present>().First(p => p.IsRemote);

			ApplicationMessage.CreateRedeemPresentMessage(cappuccino);
			Assert.Contains("Get this present for 100 points?", phone.Execute("screen"));
			phone.Execute("tap Continue");
			// The local present costs 100 points: 600 − 100 = 500.
			Until(() => Model.GetPointsAmount() == 500);

			ApplicationMessage.CreateRedeemRemotePresentMessage(ticket);
			Assert.Contains("Order this present for 300 points?", phone.Execute("screen"));
			// The remote present asks for a further confirmation before 300 more points are taken:
			// 500 − 300 = 200.
			Assert.Contains("buttons [OK]", phone.Execute("tap Continue"));
			phone.Execute("tap OK");
			Until(() => Model.GetPointsAmount() == 200);

			ApplicationMessage.CreateRedeemTeaspoonMessage(cappuccino);
			phone.Execute("tap Continue");
			// The answers Continue and Yes lead to a Yes/No question; No leaves the redemptions
			// pending.
			Assert.Contains("buttons [Yes] [No]", phone.Execute("tap Yes"));
			phone.Execute("tap No");
			// The two pending redemptions have not taken any points yet; the points go only when
			// the bonus card validates them.
			Assert.Equal(2, Model.PendingsToValidateWithBonuscard.Count);
			Assert.Equal(200, Model.GetPointsAmount());
			Assert.Contains("buttons [OK] [Cancel]", phone.Execute("tap bonusCardButton"));
			phone.Execute("tap OK");
			// Validating with the bonus card takes the remaining 200 points and clears the pending
			// list.
			Until(() => Model.GetPointsAmount() == 0);
			Assert.Empty(Model.PendingsToValidateWithBonuscard);

			ApplicationMessage.CreateLeavePresentValidationMessage(cappuccino.Id);
			Assert.Contains("Close this screen?", phone.Execute("screen"));
			Assert.StartsWith("activity Frontend.Activities.MainScreenActivity", phone.Execute("tap OK"));
		}

		[Fact]
		public void PayWithPointsAndSmsDonation()
		{
			Phone phone = AppFixture.StartToMainScreen();
			Earn(phone, "1000");
			phone.Execute("tap Not now");
			// Opens the sum keypad for the pay-with-points card, passing the card id and the
			// screen text as extras.
			phone.Execute("start SumInputActivity CARD_ID=" + Model.PayWithPointsCard.Id + " SUM_INPUT_ACTIVITY_TEXT=Pay");
			phone.Execute("tap four");
			phone.Execute("tap zero");
			Assert.Contains("buttons [Continue] [Cancel]", phone.Execute("tap Next"));
			Assert.StartsWith("activity Frontend.Activities.MainScreenActivity", phone.Execute("tap Continue"));
			// Earning 1000 gave 100 points, and paying 40 leaves 60.
			Until(() => Model.GetPointsAmount() == 60);

			ApplicationMessage.CreateSmsDonationMessage(new PayBySmsCard { Id = 99, SmsNumber = "7522", SmsPaymentDetails = "Help the shelter", PaymentButtonText = "Send SMS" });
			phone.Execute("type #1 DONATE 50");
			// The typed text becomes the SMS body, URL-encoded, so its space is sent as %20.
			Assert.Contains("intent android.intent.action.VIEW sms:7522?body=DONATE%2050", phone.Execute("tap Send SMS"));
		}

		[Fact]
		public void DeliveryChoiceAndFormSendTheOrder()
		{
			Phone phone = AppFixture.StartToMainScreen();
			// The menu and its delivery questions load in the background, so the test waits until
			// there is at least one question.
			Until(() => Model.Menu?.DeliveryQuestions.Count > 0);
			lock (Model.Lock)
			{
				MenuCard item = Model.Menu.Items.First(i => i.MenuCardType == MenuCardType.MenuItem);
				// Two of the first plain menu item go into the cart, and the order reply reports
				// that count.
				Model.Menu.Cart.Add(new MenuCard { Id = item.Id, Title = item.Title, MenuCardType = item.MenuCardType, Price = item.Price, Count = 2 });
			}
			phone.Execute("tap bonusCardButton");
			ApplicationMessage.CreateChooseDeliveryFormMessage();
			phone.Execute("select 0");
			string screen = phone.Execute("tap OK");
			Assert.Contains("Where shall we bring your order?", screen);
			phone.Execute("type #1 Main street 1");
			phone.Execute("type #2 +79001234567");
			WaitFor(phone, "tap OK", "Order accepted: 2 items, 300 RUB.");
			// A confirmed order empties the cart.
			Assert.Empty(Model.Menu.Cart);
			Assert.StartsWith("activity Frontend.Activities.MainScreenActivity", phone.Execute("tap OK"));
		}

		[Fact]
		public void RateAppAndFeedbackAfterBonusCardValidation()
		{
			Phone phone = AppFixture.StartToMainScreen();
			// The first credit asks to rate the app with Rate and Not now.
			Assert.Contains("buttons [Rate] [Not now]", Earn(phone, "1000"));
			phone.Execute("tap Not now");
			string screen = Earn(phone, "1000");
			// After one Not now, the next request also offers not to be asked again.
			Assert.Contains("Don't ask me again", screen);
			Assert.Contains("intent android.intent.action.VIEW market://details?id=com.example.coffeepoint", phone.Execute("tap Rate the app"));
			// Tapping Rate the app opens the store page and stores that the rating question is
			// never to be asked again.
			Assert.True(Engine.Instance.PersistenceFields.NeverAskToRateApp);
			phone.Execute("type #1 4");
			phone.Execute("type #2 Great coffee");
			phone.Execute("tap Rate");
			// The sync sends the feedback typed above, after which no feedback records are left
			// and no store feedback is requested.
			Assert.True(AppFixture.RunTask(phone, new SyncTask(false)));
			Assert.Empty(Model.FeedbackRecords);
			Assert.False(Model.AskToLeaveMarketFeedback);
			Assert.StartsWith("activity Frontend.Activities.MainScreenActivity", phone.Screen());
		}

		[Fact]
		public void UpdateAndNativeAppMessagesOpenTheStore()
		{
			Phone phone = AppFixture.StartToMainScreen();
			Engine.OnPoliteUpdateCame(new UpdateInfo { UpdateUrl = "market://details?id=app", Force = false, Version = "2.0" });
			// A non-forced update offers Later, and Update opens the store URL.
			Assert.Contains("buttons [Update] [Later]", phone.Execute("screen"));
			Assert.Contains("intent android.intent.action.VIEW market://details?id=app", phone.Execute("tap Update"));

			ApplicationMessage.CreateAskAboutNativeAppAndroidMessage(SocialNetworkType.Twitter, () => LpBackend.Instance.OpenUrl("market://details?id=twitter", true), () => { });
			Assert.Contains("buttons [Install] [Cancel]", phone.Execute("screen"));
			// The Install action runs the callback given to the message, which opens the URL
			// passed in.
			Assert.Contains("market://details?id=twitter", phone.Execute("tap Install"));

			Engine.OnPoliteUpdateCame(new UpdateInfo { UpdateUrl = "market://details?id=app", Force = true, Version = "3.0" });
			Assert.Contains("market://details?id=app", phone.Execute("tap Update"));
			// A forced update stays on screen after Update is tapped and offers only Exit as the
			// other choice.
			Assert.Contains("buttons [Update] [Exit]", phone.Screen());
			Assert.StartsWith("home screen", phone.Execute("tap Exit"));
		}

		/// <summary>A first launch with the first language and city, up to the restore-points question.</summary>
		private static Phone StartToRestoreQuestion(string home = null)
		{
			Phone phone = AppFixture.StartPhone(home);
			// Both the language and the city questions are answered with their preselected first
			// item.
			AppFixture.WaitFor(phone, "Choose your language");
			WaitFor(phone, "tap Continue", "Choose your city");
			WaitFor(phone, "tap Continue", "[Restore points] [Cancel]");
			return phone;
		}

		/// <summary>A bonus card sum typed on the keypad; returns the screen after the credited points' dialog is closed.</summary>
		private static string Earn(Phone phone, string sum)
		{
			phone.Execute("tap bonusCardButton");
			foreach (char digit in sum)
			{
				// Digit characters are mapped to the keypad button names, so "1200" taps one, two,
				// zero, zero.
				phone.Execute("tap " + Digits[digit - '0']);
			}
			phone.Execute("tap Next");
			AppFixture.WaitFor(phone, "pointsText");
			// Taps the points dialog closed and waits for the next dialog's buttons, such as the
			// rate question, which every caller then answers.
			return WaitFor(phone, "tap panel", "buttons");
		}

		private static string WaitFor(Phone phone, string command, string text)
		{
			phone.Execute(command);
			return AppFixture.WaitFor(phone, text);
		}

		/// <summary>Waits for the engine's worker (a sync, a texts download) to bring the model to the state.</summary>
		private static void Until(Func<bool> done)
		{
			// Polls every 200 ms for up to 20 seconds; on timeout the failure message shows the
			// current points for diagnosis.
			for (long end = Environment.TickCount64 + 20000; !done(); Thread.Sleep(200))
			{
				Assert.True(Environment.TickCount64 < end, "timed out; points " + Model.GetPointsAmount());
			}
		}
	}
}
