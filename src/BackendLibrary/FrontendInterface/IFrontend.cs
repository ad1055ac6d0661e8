using System.Collections.Generic;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.ModelFolder.Questions;
using BackendLibrary.Backend.Utils.Messages;

namespace BackendLibrary.FrontendInterface
{
	/// <summary>
	/// What the backend asks of the app's screens. Called from the engine's worker thread; the
	/// frontend moves the work to its UI thread itself.
	/// </summary>
	public interface IFrontend
	{
		void ExitApplication();

		/// <summary>
		/// Brings up the loading screen for the launch that the engine has started again.
		/// </summary>
		void RestartApplication();

		void OpenCheckConnectionSettings();

		void OpenUrl(string url, bool openInFullBrowser);

		void MakeCall(string phoneNumber);

		void ShowMainScreen();

		void UpdateMainScreen();

		void UpdatePreviewImage(Card card);

		void ShowDeliveryOrderFormScreen(List<Question> questions, string formText);

		void HideLoadingIndicator();

		void ShowTechsupportScreen();

		void ShowPhoneConfirmationEnterCodeScreen();

		void ShowPopup(string text);

		void ShowRestoreAccountScreen(Question question, string text, bool canSkip);

		void ShowRestoreAccountTechsupportScreen(string text);

		/// <summary>
		/// The view of a message; its buttons run the message's callbacks and then
		/// LpBackend.Instance.OnMessageEndShowing(message.Id).
		/// </summary>
		IFrontendMessage CreateFrontendMessage(Message message);

		/// <summary>
		/// Loading progress of the launch, 0..100.
		/// </summary>
		void OnLoadingProgressChanged(int progress);
	}
}
