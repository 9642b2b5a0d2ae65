/*
 * String keys for app messages. The navigation keys and the message, question and choice keys use
 * lower-case text, while the last two equal their member names. Senders and subscribers must use
 * the same constant, because a string that differs matches nothing.
 */
namespace Sharelink.Data.Abstractions
{
	public static class MessageKeys
	{
		public const string NavigateToXFApp = "navigate_xfapp";
		public const string NavigateToOnboarding = "navigate_onboarding";
		public const string NavigateToOnboardingLastStep = "navigate_onboarding_laststep";
		public const string Message = "message";
		public const string Question = "question";
		public const string Choice = "choice";
		public const string AppWillTerminateMessage = "AppWillTerminateMessage";
		public const string CloseAddDevicePage = "CloseAddDevicePage";
	}
}
