/*
 * These tests drive the app on a simulated phone through AppFixture, run each server job with
 * AppFixture.RunTask, then check the shared Engine model, the screen text, sent intents and the
 * caches. Failure cases use WithServerAnswering, which swaps the fixture's server for a listener
 * that gives every request the same status and body, then starts the server again. All tests share
 * static state, including Engine.Instance.Model, ServerRequester.CurrentStatusCode and
 * Android.OS.Build.Manufacturer. So model fields are changed under Model.Lock, and static values
 * that are changed are put back afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Android.App;
using BackendLibrary;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using BackendLibrary.Backend.TasksFolder;
using BackendLibrary.CacheFolder;
using BackendLibrary.LogFolder;
using BackendLibrary.Utils.i18n;
using BackendLibrary.UtilsFolder;
using Device;
using LpServer;
using RestSharp;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Each job that talks to the server, run by the app on the phone against the server stand-in,
	/// and the ways an answer can go wrong.
	/// </summary>
	public class ServerJobTests
	{
		/// <summary>
		/// Read from Engine.Instance on each access, so it always follows whichever model the
		/// engine holds now, including one rebuilt after a wipe.
		/// </summary>
		private static Model Model => Engine.Instance.Model;

		[Fact]
		public void PartnerInfoIsStored()
		{
			Phone phone = AppFixture.StartToMainScreen();
			// Clearing the value first means a filled value afterwards can only have come from
			// this task run, not from startup.
			lock (Model.Lock)
			{
				Model.PartnerInfo = null;
			}
			Assert.True(AppFixture.RunTask(phone, new GetPartnerInfoTask()));
			Assert.Equal("Coffee Point", Model.PartnerInfo.Name);
			Assert.Equal("+74950000000", LpBackend.Instance.TechSupportPhoneToCall);
			Assert.Equal(2, Model.PartnerInfo.Questions.Count);
		}

		[Fact]
		public void SyncAppliesCardsSectionsAndCreditedPoints()
		{
			Phone phone = AppFixture.StartToMainScreen();
			// The order of shown cards is not fixed, so ids are sorted before comparing. Section
			// order, by contrast, is compared exactly as given.
			Assert.Equal(new[] { 20, 21, 22, 23 }, Model.ShownCards.Select(card => card.Id).OrderBy(id => id));
			Assert.Equal(10, Model.BonusCard.Id);
			Assert.Equal(new[] { 1, 2 }, Model.Sections.Select(section => section.Id));
			Assert.IsType<ChildSection>(Section.GetSectionById(2));

			// Walk alternates expected screen text with commands. Tapping 5, 0, 0 builds the sum
			// "500", and the next screen must report 50 points credited, with no pending
			// operations left in the model.
			AppFixture.Walk(phone, "bonusCardButton", "tap bonusCardButton", "inputSumView", "tap five", "\"5\"", "tap zero", "\"50\"", "tap zero",
				"\"500\"", "tap Next", "50 points credited", "screen");
			Assert.Equal(50, Model.PointsAmount);
			Assert.Empty(Model.Pendings);

			// The answer carries the current time and points but no image server list. After the
			// sync CurrentImageServer must be null, so a sync without that list clears it.
			string noImageServers = "<response type=\"sync\" server-time=\"" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + "\" points=\"50\"/>";
			// LpServerHost.Encode puts the body in the form the app decodes. A body that is not
			// encoded is the captive portal case tested below.
			WithServerAnswering(200, LpServerHost.Encode(noImageServers), () => Assert.True(AppFixture.RunTask(phone, new SyncTask(false))));
			Assert.Null(Engine.CurrentImageServer);
		}

		[Fact]
		public void SyncWipeDeletesTheModelAndRestartsOnTheLoadingScreen()
		{
			Phone phone = AppFixture.StartToMainScreen();
			Assert.True(File.Exists(CachePaths.GetPath("model.json")));
			string wipe = "<response type=\"sync\" server-time=\"" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + "\" wipe=\"4\"/>";
			WithServerAnswering(200, LpServerHost.Encode(wipe), () => Assert.True(AppFixture.RunTask(phone, new SyncTask(false))));
			// The saved model file must be gone and a restart prompt shown. After OK the app must
			// come back on StartActivity with a progress bar.
			Assert.False(File.Exists(CachePaths.GetPath("model.json")));
			Assert.Contains(I18N.PLEASE_RESTART_APP, phone.Screen());
			string screen = phone.Execute("tap OK");
			Assert.StartsWith("activity Frontend.Activities.StartActivity", screen);
			Assert.Contains("progressBar ProgressBar", screen);
			// The restarted app goes through first launch again, and declining a code must still
			// end on the main screen.
			AppFixture.Walk(phone, "[I have no code]", "tap I have no code");
			Assert.StartsWith("activity Frontend.Activities.MainScreenActivity", AppFixture.WaitFor(phone, "bonusCardButton"));
		}

		[Fact]
		public void SyncMenuFillsTheMenu()
		{
			Phone phone = AppFixture.StartToMainScreen();
			lock (Model.Lock)
			{
				Model.Menu = null;
			}
			Assert.True(AppFixture.RunTask(phone, new SyncMenuTask(false)));
			Assert.Equal(new[] { 30, 31, 32, 33 }, Model.Menu.Items.Select(item => item.Id));
			Assert.Equal(150, Model.Menu.FindMenuItemById(31).Price);
			Assert.Equal(2, Model.Menu.DeliveryQuestions.Count);
		}

		[Fact]
		public void PromoCodeAcceptedRetryAndRejected()
		{
			Phone phone = AppFixture.StartPhone();
			// Starts without the main-screen shortcut so the first-launch dialogs show, then
			// enters promo code 2024. The model must then hold 100 points.
			AppFixture.Walk(phone, "Choose your language", "tap Continue", "Choose your city", "tap Continue", "[Restore points]", "tap Cancel",
				"[Enter the code]", "tap Enter the code", "#1 EditText", "type #1 2024", "EditText \"2024\"", "tap OK");
			AppFixture.WaitFor(phone, "pointsAmount TextView \"100\"");
			// Once a code is accepted this flag is set, so the app stops asking for a promo code.
			Assert.True(Model.DoNotAskUserAboutPromoCodeAnymore);

			// Calls the entry box's OK handler directly. A two-digit code must be refused on the
			// phone with a retry offer.
			LpBackend.Instance.OnClickedOkButtonOnPromoCodeEnteringMessagebox("55");
			Assert.Contains("Try again", AppFixture.WaitFor(phone, "A promo code has 4 or 6 digits."));
			phone.Execute("tap Cancel");

			// The same code entered a second time must be refused, leaving EnteredPromoCode at 0
			// and the points unchanged at 100.
			LpBackend.Instance.OnClickedOkButtonOnPromoCodeEnteringMessagebox("2024");
			AppFixture.WaitFor(phone, "This promo code is not valid.");
			phone.Execute("tap OK");
			Assert.Equal(0, Model.EnteredPromoCode);
			Assert.Equal(100, Model.PointsAmount);
		}

		[Fact]
		public void InvitePromoCodeIsGenerated()
		{
			Phone phone = AppFixture.StartToMainScreen();
			Assert.True(AppFixture.RunTask(phone, new GeneratePromoCodeTask()));
			// The invite code must be exactly six digits and expire in the future.
			Assert.Matches("^[0-9]{6}$", Model.InviteFriendPromoCode.Code);
			Assert.True(Model.InviteFriendPromoCode.ExpirationTimestamp > DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
		}

		[Fact]
		public void Best2PayTokenIsAddedToTheOpenedUrl()
		{
			Phone phone = AppFixture.StartToMainScreen();
			Assert.True(AppFixture.RunTask(phone, new GetBest2PayTokenTask("https://pay.example/pay?order=7", true)));
			// The given URL already has a query, so the token must be appended with "&token=". The
			// group captures the escaped token.
			Match intent = Regex.Match(LastIntent(), @"^android\.intent\.action\.VIEW https://pay\.example/pay\?order=7&token=(\S+)$");
			Assert.True(intent.Success, LastIntent());
			// Once unescaped and passed through LpServerHost.Decode, the token must be 32
			// lowercase hex characters.
			Assert.Matches("^[0-9a-f]{32}$", LpServerHost.Decode(Uri.UnescapeDataString(intent.Groups[1].Value)));
		}

		[Fact]
		public void FormAnswersAreSubmitted()
		{
			Phone phone = AppFixture.StartToMainScreen();
			FormCard form = (FormCard)Model.GetCard(23);
			// With an empty answer the task still returns true. The refusal shows up only as a
			// message on screen.
			form.Questions[0].Answer = "";
			Assert.True(AppFixture.RunTask(phone, new SendFormCardAnswersTask(form)));
			Assert.Contains("Please answer every question.", phone.Screen());
			phone.Execute("tap OK");
			form.Questions[0].Answer = "form@example.com";
			Assert.True(AppFixture.RunTask(phone, new SendFormCardAnswersTask(form)));
			Assert.Contains("Thank you, your answers are saved.", phone.Screen());
		}

		[Fact]
		public void RestorePointsByPhoneThenEmailThenTechsupport()
		{
			// Builds an 11-digit number, for example "7900" + 1234567. A random number keeps runs
			// from colliding on the server.
			string number = "7900" + Random.Shared.Next(1000000, 9999999);
			Phone old = AppFixture.StartToMainScreen();
			lock (Model.Lock)
			{
				// Entering 2024 and syncing gives this phone 100 points to restore later.
				Model.EnterPromoCode(2024);
			}
			Assert.True(AppFixture.RunTask(old, new SyncTask(false)));
			Assert.Equal(100, Model.PointsAmount);
			// Restoring on the same phone asks for an e-mail. An unknown address must lead to the
			// not-found message with a Call button.
			Assert.True(AppFixture.RunTask(old, new RestorePointsTask(null, number)));
			Assert.Contains("Your e-mail", old.Screen());
			old.Execute("type #1 nobody-" + number + "@example.com");
			old.Execute("tap OK");
			Assert.Contains("[Call]", AppFixture.WaitFor(old, I18N.CANT_FIND_EMAIL_IN_DATABASE));

			// A second StartToMainScreen gives a fresh phone. Restoring with the number in "+"
			// form must move the 100 points to it.
			Phone fresh = AppFixture.StartToMainScreen();
			Assert.True(AppFixture.RunTask(fresh, new RestorePointsTask(null, "+" + number)));
			Assert.True(fresh.Screen().Contains("100 points moved to this phone."), fresh.Screen());
			fresh.Execute("tap OK");
			AppFixture.WaitFor(fresh, "pointsAmount TextView \"100\"");
		}

		[Fact]
		public void PhoneConfirmedWithTheSmsCode()
		{
			Phone phone = AppFixture.StartToMainScreen();
			string number = "7901" + Random.Shared.Next(1000000, 9999999);
			Assert.True(AppFixture.RunTask(phone, new PhoneConfirmationGetSmsCodeTask(number)));
			Assert.Contains("message \"Enter the code from the SMS we sent to your phone.\"", phone.Screen());
			// The Walk below expects 12345 to be refused with WRONG_CODE. It then retries with the
			// code the server last sent, read from AppFixture.Server.LastSmsCode.
			phone.Execute("type #1 12345");
			AppFixture.Walk(phone, "hint \"SMS code\"", "tap OK", I18N.WRONG_CODE, "tap " + I18N.RETRY_ENTER_CODE,
				"hint \"SMS code\"", "type #1 " + AppFixture.Server.LastSmsCode, "#1 EditText \"" + AppFixture.Server.LastSmsCode, "tap OK");
			// The confirmation finishes asynchronously, so the test waits up to 20000 ms for it.
			Assert.True(SpinWait.SpinUntil(() => Model.PhoneConfirmation.IsConfirmed, 20000));
			Assert.DoesNotContain("dialog", phone.Execute("screen"));
			Assert.Equal("Thank you, your phone is confirmed", AndroidPlatform.Toasts.Last());
		}

		[Fact]
		public void PersonalUrlTokenAndOnlineTechsupportOpenUrls()
		{
			Phone phone = AppFixture.StartToMainScreen();
			// The {0} placeholder must be replaced by a 32-hex-character token.
			Assert.True(AppFixture.RunTask(phone, new OpenUrlWithTokenTask("client-account", "https://partner.example/me?t={0}")));
			Assert.Matches(@"^android\.intent\.action\.VIEW https://partner\.example/me\?t=[0-9a-f]{32}$", LastIntent());
			Assert.True(AppFixture.RunTask(phone, new OpenOnlineTechsupportTask()));
			// BaseUrl is escaped so its dots and slashes match literally.
			Assert.Matches("^android\\.intent\\.action\\.VIEW " + Regex.Escape(AppFixture.Server.BaseUrl) + "/support\\?token=[0-9a-f]{32}$", LastIntent());
		}

		[Fact]
		public void CrashLogsAndFullDebugLogBoxesAreSentAndDeleted()
		{
			Phone phone = AppFixture.StartToMainScreen();
			// The app is left and started again, and must reach the main screen before the crash
			// is posted.
			phone.Execute("back");
			phone.Execute("start StartApplication");
			AppFixture.WaitFor(phone, "bonusCardButton");
			// An exception posted to the main loop must appear on screen as a crash and be saved
			// as exactly one crash log.
			AndroidPlatform.Post(() => throw new InvalidOperationException("boom"));
			Assert.Contains("crash System.InvalidOperationException: boom", phone.Execute("screen"));
			Assert.Single(CrashlogsCache.LoadCrashLogs());
			// Fifty warnings fill at least one debug log box. Sending must then leave no full
			// boxes.
			for (int i = 0; i < 50; i++)
			{
				LpLogger.LOG_W("filler " + i);
			}
			Assert.NotEmpty(LpLogger.CachedDebugLogs.GetFullBoxNumbers());
			Assert.True(AppFixture.RunTask(phone, new SendCrashLogsTask()));
			// After sending, LoadCrashLogs returns null rather than an empty list.
			Assert.Null(CrashlogsCache.LoadCrashLogs());
			Assert.True(AppFixture.RunTask(phone, new SendLowLevelLogsTask()));
			Assert.Empty(LpLogger.CachedDebugLogs.GetFullBoxNumbers());
		}

		[Fact]
		public void ImageIsDownloadedInItsSizeAndThenTakenFromTheCache()
		{
			Phone phone = AppFixture.StartToMainScreen();
			var image = new LPImage { Url = "cards/99.png", Name = "card_99.png", Kind = ImageKind.Card };
			Assert.True(AppFixture.RunTask(phone, new DownloadImageFromInetTask(image, true)));
			Assert.True(ImagesCache.ImageExists(image));
			// Reads bytes 16 to 19 as a big-endian int. It must equal the configured card image
			// width, which shows the image came in its requested size.
			int width = (image.Bytes[16] << 24) | (image.Bytes[17] << 16) | (image.Bytes[18] << 8) | image.Bytes[19];
			Assert.Equal(LpBackend.Instance.PlatformConfiguration.GetCardImageSize().Width, width);

			// Three known bytes overwrite the cached file. The second download returning exactly
			// these bytes proves it read the cache, not the network.
			byte[] cached = { 0xff, 0xd8, 1 };
			ImagesCache.SaveImage(image, cached);
			var again = new LPImage { Url = image.Url, Name = image.Name, Kind = image.Kind };
			Assert.True(AppFixture.RunTask(phone, new DownloadImageFromInetTask(again, true)));
			Assert.Equal(cached, again.Bytes);
		}

		[Fact]
		public void BlackBerryTalksThroughItsOwnRequester()
		{
			// The manufacturer is static and shared with later tests, so it is restored in
			// finally.
			string manufacturer = Android.OS.Build.Manufacturer;
			Android.OS.Build.Manufacturer = "BlackBerry";
			try
			{
				AppFixture.StartToMainScreen();
				Assert.True(LpBackend.Instance.IsBlackBerry());
				// Startup must still finish on this requester, with a client id and a downloaded
				// bonus card preview.
				Assert.False(string.IsNullOrEmpty(Model.ClientId));
				Assert.True(ImagesCache.ImageExists(Model.BonusCard.PreviewImage));
			}
			finally
			{
				Android.OS.Build.Manufacturer = manufacturer;
			}
		}

		[Fact]
		public void FirstLaunchAgainstCaptivePortalOrErrorAnswerShowsItsMessage()
		{
			// A plain HTML page with status 200 must show the internet-access hint. An encoded
			// error answer must show the first-launch failure.
			WithServerAnswering(200, "<html><body>Log in to the cafe Wi-Fi</body></html>",
				() => AppFixture.WaitFor(AppFixture.StartPhone(), I18N.CHECK_CAFE_INTERNET_ACCESS));
			WithServerAnswering(200, LpServerHost.Encode("<response type=\"error\" text=\"Busy\"/>"),
				() => AppFixture.WaitFor(AppFixture.StartPhone(), I18N.FAILED_FIRST_LAUNCH));
		}

		[Fact]
		public void Http500AndUnknownAnswerTypeReachTheirHandling()
		{
			// Called directly: through a task both only end as a failed task. RestSharp hands a 500 back as a response (no WebException).
			Phone phone = AppFixture.StartPhone();
			AppFixture.WaitFor(phone, "Choose your language");
			// Resetting to OK means the later InternalServerError can only have been set by this
			// request.
			ServerRequester.CurrentStatusCode = HttpStatusCode.OK;
			string url = AppFixture.Server.BaseUrl + "/lp/sync";
			WithServerAnswering(500, "", () =>
			{
				// A 500 yields a null result rather than an exception.
				Assert.Null(ServerRequester.DoRequestAndGetResponce(url, Method.POST, "<request type=\"sync\"/>", 5000).Result);
				Assert.Equal(HttpStatusCode.InternalServerError, ServerRequester.CurrentStatusCode);
			});
			WithServerAnswering(200, LpServerHost.Encode("<response type=\"no-such-type\"/>"), () =>
			{
				// Wait wraps the fault in an AggregateException, so the expected type is checked
				// on InnerException.
				var thrown = Assert.ThrowsAny<Exception>(() => ServerRequester.SendPostRequest("<request type=\"sync\"/>", "sync").Wait());
				Assert.IsType<LpUnexpectedResponseException>(thrown.InnerException);
			});
			WithServerAnswering(200, LpServerHost.Encode("<response type=\"error\" text=\"Busy\"/>"),
				() => Assert.False(AppFixture.RunTask(phone, new ChangeCityTask(false))));
		}

		/// <summary>
		/// The last intent sent outside the app (the screen lists only those since the last command,
		/// and RunTask's own command may start after a task's intent).
		/// </summary>
		private static string LastIntent()
		{
			// Returns an empty string when no intent was sent, so the regex checks fail and show
			// that value.
			return AndroidPlatform.SentIntents.LastOrDefault()?.ToString() ?? "";
		}

		/// <summary>
		/// Runs the action while a listener of our own takes the stand-in's address (the app's only
		/// server URL) and gives every request the same status and body.
		/// </summary>
		private static void WithServerAnswering(int status, string body, Action action)
		{
			// The server is stopped first so the listener can take its address.
			AppFixture.Server.Stop();
			var listener = new HttpListener();
			listener.Prefixes.Add(AppFixture.Server.BaseUrl + "/");
			var thread = new Thread(() =>
			{
				while (true)
				{
					HttpListenerContext context;
					try
					{
						// GetContext throws once the listener is closed, which ends this loop and
						// the thread.
						context = listener.GetContext();
					}
					catch (Exception)
					{
						return;
					}
					// The status has to be set before the body is written. Close then sends the
					// response.
					context.Response.StatusCode = status;
					context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(body));
					context.Response.Close();
				}
			}) { IsBackground = true };
			try
			{
				listener.Start();
				thread.Start();
				action();
			}
			finally
			{
				// Runs even when the action fails, so later tests get the fixture's server back.
				listener.Close();
				AppFixture.Server.Start();
			}
		}
	}
}
