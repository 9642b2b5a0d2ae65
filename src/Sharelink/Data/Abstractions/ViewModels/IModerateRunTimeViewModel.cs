/*
 * Moderated session state for display: flags for whether the session is moderated and for the
 * moderator and participant roles in it, a state text with its colour name, current moderator
 * names and an enable command.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Sharelink.Data.Abstractions.ViewModels
{
    public interface IModerateRunTimeViewModel : IDisposable
    {
        bool IsModeratedSession { get; }
        bool IsModeratorInAModeratedSession { get; }
        bool IsParticipantInAModeratedSession { get; }
        string ModeratedSessionState { get; }
        /// <summary>
        /// Colour name of the session state text.
        /// </summary>
        string TextColor { get; }
        ObservableCollection<string> CurrentModerators { get; }
        ICommand EnableModeratedSessionCommand { get; }
    }
}
