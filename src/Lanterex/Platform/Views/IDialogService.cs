namespace Lanterex.Platform.Views
{
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// Shows platform dialogs and returns tasks that complete with them. The afterHideCallback runs
    /// once the dialog is hidden. In the confirm and cancel overload, the task's bool and the
    /// callback's bool are expected to carry the user's choice, with true presumably meaning
    /// confirm. ShowMessageBox is the variant for apps whose main layout differs from the default.
    /// </summary>
    public interface IDialogService
    {
        /// <summary>
        /// Shows an error dialog.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="title">The title.</param>
        /// <param name="buttonText">The button text.</param>
        /// <param name="afterHideCallback">The after hide callback.</param>
        Task ShowError(string message, string title, string buttonText, Action afterHideCallback);

        /// <summary>
        /// Shows an error dialog.
        /// </summary>
        /// <param name="error">The error.</param>
        /// <param name="title">The title.</param>
        /// <param name="buttonText">The button text.</param>
        /// <param name="afterHideCallback">The after hide callback.</param>
        Task ShowError(
            Exception error,
            string title,
            string buttonText,
            Action afterHideCallback);

        /// <summary>
        /// Shows a generic message dialog.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="title">The title.</param>
        Task ShowMessage(string message, string title);

        /// <summary>
        /// Shows a generic message dialog.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="title">The title.</param>
        /// <param name="buttonText">The button text.</param>
        /// <param name="afterHideCallback">The after hide callback.</param>
        Task  ShowMessage(string message, string title, string buttonText, Action afterHideCallback);

        /// <summary>
        /// Shows a generic message dialog.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="title">The title.</param>
        /// <param name="buttonConfirmText">The button confirm text.</param>
        /// <param name="buttonCancelText">The button cancel text.</param>
        /// <param name="afterHideCallback">The after hide callback.</param>
        Task<bool> ShowMessage(string message, string title,
            string buttonConfirmText, string buttonCancelText, Action<bool> afterHideCallback);

        /// <summary>
        /// Use thi method if your app's Main layout is not a MasterDetialActivity
        /// </summary>
        /// <param name="message"></param>
        /// <param name="title"></param>
        Task ShowMessageBox(string message, string title);
    }
}
