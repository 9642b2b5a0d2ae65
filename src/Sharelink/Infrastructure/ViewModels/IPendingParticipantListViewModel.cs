using System.Collections.ObjectModel;
using System.Windows.Input;
using Sharelink.Data.Abstractions.ViewModels;

namespace Sharelink.Infrastructure.ViewModels
{
    /// <summary>
    /// Moderator-side list of participants waiting for approval, with commands to accept or decline
    /// them all together.
    /// </summary>
    public interface IPendingParticipantListViewModel : System.IDisposable
    {
        /// <summary>
        /// Acts on every entry in PendingParticipants at once.
        /// </summary>
        ICommand AcceptAllCommand { get; }
        ICommand DeclineAllCommand { get; }
        /// <summary>
        /// Tells the view whether to show the accept-all and decline-all buttons.
        /// </summary>
        bool IsAcceptDeclineAllVisible { get; }
        /// <summary>
        /// Tells the view whether to show the pending list itself.
        /// </summary>
        bool IsVisibleList { get; }
        /// <summary>
        /// Gets if the list is empty
        /// </summary>
        bool IsListEmpty { get; }
        /// <summary>
        /// The collection of Participants that are pending for approval
        /// </summary>
        ObservableCollection<IPendingParticipantViewModel> PendingParticipants { get; }
        /// <summary>
        /// Gets the total number of pending participants
        /// </summary>
        int PendingParticipantsCount { get; }

        /// <summary>
        /// Init and UnInit are separate from Dispose; they start and stop the view model's work
        /// while keeping the object alive.
        /// </summary>
        void Init();
        void UnInit();
        /// <summary>
        /// Gets the drawable resource for the image to be shown for Decline All in pending participant list
        /// </summary>
        string DeclineAllButtonImage { get; }
        /// <summary>
        /// Gets the drawable resource for the image to be shown for Accept All in pending participant list
        /// </summary>
        string AcceptAllButtonImage { get; }
    }
}
