/*
 * Checks the backend rules the app's behaviour rests on, each on its own: the wire encoding shared
 * by client and server, the checks on downloaded images and on HTML pages returned where a POST
 * reply was expected, which files each wipe flag deletes, the model's card, section, points and
 * bonus-card bookkeeping, and the language and city selection dialogs driven on a phone. Most
 * tests call static backend members directly; only the selection test goes through a running
 * engine and the phone's screen.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using BackendLibrary;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.ModelFolder.Cards.LoyaltyCards;
using BackendLibrary.Backend.TasksFolder;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.Utils.i18n;
using Com.Google.LP.Util;
using LpServer;
using Xunit;

namespace Tests
{
	/// <summary>Rules the app's jobs rest on: wire encoding, response checks, wipe, model, selection messages, launch failure.</summary>
	public class BackendRulesTests
	{
		[Fact]
		public void WireEncodingRoundTripsAndServerReadsIt()
		{
			// The text mixes Cyrillic, an escaped entity and the euro sign, so the encoding has to
			// carry non-ASCII characters.
			string text = "<request type=\"sync\" language=\"2\">Привет, 100 баллов &amp; €</request>";
			string wire = Util.Encrypt(text);
			// Util.Decrypt gets the wire string's ASCII bytes, and ASCII encoding turns any
			// non-ASCII character into '?', so this round trip also proves the encrypted form is
			// plain ASCII.
			Assert.Equal(text, Util.Decrypt(Encoding.ASCII.GetBytes(wire)));
			// The server's decoder must accept the client's output unchanged, so a change to
			// either side has to be matched on the other.
			Assert.Equal(text, LpServerHost.Decode(wire));
		}

		[Fact]
		public void ImageAndCaptivePortalChecks()
		{
			// Two accepted leading byte runs, then a rejected one, a single byte too short to
			// match, and null, which must give false rather than throw.
			Assert.True(ServerRequester.ImageBytesCorrect(new byte[] { 0x89, 0x50, 0x4e, 0x47 }));
			Assert.True(ServerRequester.ImageBytesCorrect(new byte[] { 0xff, 0xd8, 0xff }));
			Assert.False(ServerRequester.ImageBytesCorrect(new byte[] { 0x47, 0x49, 0x46 }));
			Assert.False(ServerRequester.ImageBytesCorrect(new byte[] { 0x89 }));
			Assert.False(ServerRequester.ImageBytesCorrect(null));
			// A real HTML page, such as a Wi-Fi login page, counts as HTML; a server response
			// whose attribute merely contains the word html does not.
			Assert.True(ServerRequester.IsHtmlDocumentForPOST("<!doctype html><html><body>Log in to Wi-Fi</body></html>"));
			Assert.False(ServerRequester.IsHtmlDocumentForPOST("<response type=\"sync\" text=\"html\"/>"));
			Assert.False(ServerRequester.IsHtmlDocumentForPOST("<response type=\"sync\"/>"));
		}

		/// <summary>
		/// Every file a wipe might touch, plus client_id, which no flag deletes, not even Wipe.All.
		/// </summary>
		private static readonly string[] _files =
		{
			"model.json", "keychain", "logs/old.log", "crashlogs.json", "images/card_1.png", "images/section_1.png",
			"texts_5.json", "persistence.json", "client_id"
		};

		/// <summary>
		/// Each row gives a flag, whether ApplyWipe should ask for a restart (only for Model and
		/// All), and exactly the files it must delete.
		/// </summary>
		[Theory]
		[InlineData(Wipe.None, false)]
		[InlineData(Wipe.Keychain, false, "keychain")]
		[InlineData(Wipe.Logs, false, "logs/old.log", "crashlogs.json")]
		[InlineData(Wipe.Model, true, "model.json")]
		[InlineData(Wipe.CardsImages, false, "images/card_1.png")]
		[InlineData(Wipe.SectionsImages, false, "images/section_1.png")]
		[InlineData(Wipe.All, true, "model.json", "keychain", "logs/old.log", "crashlogs.json", "images/card_1.png",
			"images/section_1.png", "texts_5.json", "persistence.json")]
		public void WipeDeletesOnlyItsFiles(Wipe wipe, bool restart, params string[] deleted)
		{
			AppFixture.NewHome();
			// The files are written under the Personal folder, so ApplyWipe must resolve its paths
			// against the same folder.
			string root = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			foreach (string file in _files)
			{
				// Creates the logs and images subfolders before writing files into them.
				Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(root, file)));
				File.WriteAllText(Path.Combine(root, file), "{}");
			}
			Assert.Equal(restart, SyncTask.ApplyWipe(wipe));
			// Compares the sorted expected list with the sorted list of files now missing, so
			// deleting one file too many fails just as deleting one too few does.
			Assert.Equal(deleted.OrderBy(f => f), _files.Where(f => !File.Exists(Path.Combine(root, f))).OrderBy(f => f));
		}

		[Fact]
		public void ModelKeepsCardsSectionsAndPoints()
		{
			var model = new Model();
			model.AddCardToShown(new Card { Id = 1, Title = "A" });
			model.AddCardToHidden(new Card { Id = 2, Title = "B" });
			// Updating by id replaces the stored card, so its title becomes A2.
			model.UpdateCardInShown(new Card { Id = 1, Title = "A2" });
			Assert.Equal("A2", Assert.Single(model.ShownCards).Title);
			// GetCard finds card 2 in the hidden list as well, and returns null for an id in
			// neither list.
			Assert.Equal("B", model.GetCard(2).Title);
			Assert.Null(model.GetCard(3));
			// Moving a card stores the card passed in, so its new title replaces the old one.
			model.MoveCardFromHiddenToShown(new Card { Id = 2, Title = "B2" });
			model.MoveCardFromShownToHidden(new Card { Id = 1, Title = "A3" });
			Assert.Equal("B2", Assert.Single(model.ShownCards).Title);
			Assert.Equal("A3", Assert.Single(model.HiddenCards).Title);
			model.RemoveCardFromShown(2);
			model.RemoveCardFromHidden(1);
			Assert.Empty(model.AllCards);

			model.AddSection(new Section { Id = 1, Title = "One", Order = 3 });
			model.AddSection(new Section { Id = 2, Title = "Two", Order = 2 });
			model.AddSection(new Section { Id = 3, Title = "Three", Order = 1 });
			// Section 1 is replaced by id and gets Order 0; after section 3 is removed, sorting by
			// ascending Order gives First (0) before Two (2).
			model.UpdateSection(new Section { Id = 1, Title = "First", Order = 0 });
			model.RemoveSection(3);
			model.SortSections();
			Assert.Equal(new[] { "First", "Two" }, model.Sections.Select(s => s.Title));

			model.SetPointsAmount(42);
			Assert.Equal(42, model.GetPointsAmount());

			// SetBonusCard returns true only when the stored bonus card changes: the same card
			// again gives false, a new title gives true, and clearing with null gives true once
			// and then false.
			Assert.True(model.SetBonusCard(new BonusCard { Id = 10, Title = "Bonus" }));
			Assert.False(model.SetBonusCard(new BonusCard { Id = 10, Title = "Bonus" }));
			Assert.True(model.SetBonusCard(new BonusCard { Id = 10, Title = "Gold" }));
			Assert.Equal("Gold", model.GetCard(10).Title);
			Assert.True(model.SetBonusCard(null));
			Assert.False(model.SetBonusCard(null));
		}

		[Fact]
		public void SelectMessagesPreselectAndReportTheChosenId()
		{
			var phone = AppFixture.StartPhone();
			Assert.Contains("item 0 \"English\" (selected)", phone.Screen());
			// Item 1 maps to language id 2, and the choice must be saved both in the model and in
			// the persistence fields.
			phone.Execute("select 1");
			phone.Execute("tap Continue");
			Assert.Equal(2, Engine.Instance.Model.SelectedLanguageId);
			Assert.Equal(2, Engine.Instance.PersistenceFields.SelectedLanguageId);
			// Passes the remaining launch dialogs, now shown in Russian, until the main screen's
			// bonusCardButton is up.
			AppFixture.Walk(phone, "[Continue]", "tap Continue", "[Отмена]", "tap Отмена", "[У меня нет кода]", "tap У меня нет кода",
				"bonusCardButton", "screen");

			Engine.Instance.Model.SelectedCityId = 2;
			ApplicationMessage.CreateSelectCityMessage("Where are you?", Engine.Instance.Model.Cities, "OK", "Cancel", () => { });
			// The dialog preselects the item for the model's current city id, here 2, which is
			// item 1.
			Assert.Contains("item 1 \"Saint Petersburg\" (selected)", phone.Execute("screen"));
			phone.Execute("select 0");
			phone.Execute("tap OK");
			Assert.Equal(1, Engine.Instance.Model.SelectedCityId);
			Assert.Equal(1, Engine.Instance.PersistenceFields.SelectedCityId);
		}

	}
}
