/*
 * Lists the states a participant's connection can report, from None through approval states to
 * Disconnected.
 */
namespace Sharelink.Data.Abstractions.Enums
{
    public enum ParticipantConnectionStatus
    {
        None,
        ConnectionDataInitiated,
        Pending,
        Approved,
        UnApproved,
        ParticipantNameChanged,
        Disconnected
    }
}
