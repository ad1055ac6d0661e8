/*
 * Drives the app's screens on the phone as a user would: a first launch and a later one from the
 * cache, the sum keypad, and the dialog that shows credited points. Helpers start a phone at the
 * main screen through AppFixture, open the keypad with the bonus card button and tap keys by name,
 * while view properties such as the sum's text size are read on the UI thread through
 * AndroidPlatform.Invoke. Points shown on the main screen follow the entered sum divided by ten
 * and rounded down.
 */
using System.Text.RegularExpressions;
using Android.App;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Backend.EngineFolder;
using Device;
using Frontend.Fragments;
using Xunit;

namespace Tests
{
	/// <summary>The app's screens driven through the phone as a user would.</summary>
	public class ScreenTests
	{
		private const string Main = "activity Frontend.Activities.MainScreenActivity";

		/// <summary>
		/// Pulls the sum's text out of the screen dump, giving an empty string when the view is
		/// missing.
		/// </summary>
		private static string Sum(string screen) => Regex.Match(screen, "inputSumView TextView \"([^\"]*)\"").Groups[1].Value;

		private static float SumTextSize() =>
			AndroidPlatform.Invoke(() => ((TextView)AndroidPlatform.TopActivity.FindViewById(Frontend.Resource.Id.inputSumView)).TextSize);

		private static Phone EnterSum(string home, params string[] keys)
		{
			Phone phone = AppFixture.StartToMainScreen(home);
			phone.Execute("tap bonusCardButton");
			foreach (string key in keys)
			{
				phone.Execute("tap " + key);
			}
			return phone;
		}

		[Fact]
		public void LauncherReachesMainScreenAndLaterFromCache()
		{
			string home = AppFixture.NewHome();
			Phone phone = AppFixture.StartToMainScreen(home);
			string screen = phone.Screen();
			Assert.Contains("pointsAmount TextView \"0\"", screen);
			Assert.Contains("TextView \"Free cappuccino\"", screen);
			Assert.Contains("TextView \"Tell us about you\"", screen);
			Assert.Contains("bonusCardButton Button \"Bonus card\"", screen);
			string clientId = Engine.Instance.Model.ClientId;
			Assert.False(string.IsNullOrEmpty(clientId));
			Assert.True(Engine.Instance.Model.PublicId > 0);
			Assert.True(LpBackend.Instance.PlatformConfiguration.CheckAndroidEmulator());
			phone.Execute("back");

			// The second launch on the same home comes from the cache: it goes straight to the
			// main screen without a dialog and keeps the same client id.
			screen = AppFixture.StartPhone(home).Screen();
			Assert.StartsWith(Main, screen);
			Assert.DoesNotContain("dialog", screen);
			Assert.Contains("TextView \"Free cappuccino\"", screen);
			Assert.Equal(clientId, Engine.Instance.Model.ClientId);
		}

		[Fact]
		public void SumKeypadEditsAndSendsTheSum()
		{
			Phone phone = EnterSum(AppFixture.NewHome());
			string screen = phone.Screen();
			Assert.StartsWith("activity Frontend.SumInputActivity", screen);
			Assert.Contains("currencySymbol TextView \"RUB\"", screen);
			Assert.Equal("0", Sum(screen));
			string[] keys = { "one", "dot", "dot", "two", "backspaceButtonIcon", "backspaceButtonIcon", "backspaceButtonIcon" };
			// The decimal point is shown as a comma, a second point is ignored, and deleting the
			// last character brings back "0".
			string[] expected = { "1", "1,", "1,", "1,2", "1,", "1", "0" };
			for (int i = 0; i < keys.Length; i++)
			{
				Assert.Equal(expected[i], Sum(phone.Execute("tap " + keys[i])));
			}
			// A short sum uses the keypad's full text size; a sixth digit makes the text smaller.
			Assert.Equal(AndroidPlatform.Invoke(() => AndroidPlatform.TopActivity.Resources.GetDimension(Frontend.Resource.Dimension.sum_input_keyboard_text_size)),
				SumTextSize());
			foreach (string key in new[] { "one", "two", "three", "four", "five" })
			{
				phone.Execute("tap " + key);
			}
			float large = SumTextSize();
			Assert.Equal("123456", Sum(phone.Execute("tap six")));
			Assert.True(SumTextSize() < large);
			phone.Execute("tap seven");
			Assert.Equal("12345678", Sum(phone.Execute("tap eight")));
			// The sum stops at eight characters: a ninth digit and a point are both ignored.
			Assert.Equal("12345678", Sum(phone.Execute("tap nine")));
			Assert.Equal("12345678", Sum(phone.Execute("tap dot")));
			Assert.Equal("1234567", Sum(phone.Execute("tap backspaceButtonIcon")));

			screen = phone.Execute("tap Next");
			Assert.StartsWith(Main, screen);
			// A sum of 1234567 credits 123456 points, the sum divided by ten and rounded down.
			Assert.Contains("pointsAmount TextView \"123456\"", screen);
		}

		[Fact]
		public void SuperPointsDialogShowsUntilTapped()
		{
			string home = AppFixture.NewHome();
			Phone phone = EnterSum(home, "one", "zero", "zero", "zero", "Next");
			string screen = phone.Screen();
			// A sum of 1000 credits 100 points, shown in the credited-points dialog.
			Assert.Contains("pointsValue TextView \"+100 \"", screen);
			Assert.Contains("pointsText TextView \"Thank you for your purchase! 100 points credited.\"", screen);
			Leave(phone, "back");

			phone = AppFixture.StartPhone(home);
			screen = phone.Screen();
			Assert.StartsWith(Main, screen);
			// The dialog comes back after a relaunch until it is tapped closed.
			Assert.Contains("pointsValue TextView \"+100 \"", screen);
			Assert.DoesNotContain("pointsValue", phone.Execute("tap panel"));
			Leave(phone);

			phone = AppFixture.StartPhone(home);
			screen = phone.Screen();
			Assert.StartsWith(Main, screen);
			Assert.Contains("pointsAmount TextView \"100\"", screen);
			Assert.DoesNotContain("points credited", screen);

			AndroidPlatform.Invoke(() =>
			{
				// A negative amount is shown as +0, and tapping the panel must not crash.
				SuperPointsDialogFragment.NewInstance(-1).ShowMessage();
				return true;
			});
			AppFixture.WaitFor(phone, "pointsValue TextView \"+0 \"");
			Assert.DoesNotContain("crash", phone.Execute("tap panel"));
		}

		/// <summary>Answers the rate question if it is up and leaves the app with Back.</summary>
		private static void Leave(Phone phone, params string[] first)
		{
			foreach (string line in first)
			{
				phone.Execute(line);
			}
			// The rate question comes up only after some credits, so Not now is tapped only when
			// it is on screen.
			if (phone.Screen().Contains("[Not now]"))
			{
				phone.Execute("tap Not now");
			}
			phone.Execute("back");
		}
	}
}
