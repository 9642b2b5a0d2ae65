/*
 * Names account roles; None is the zero default value.
 */
namespace Lanterex.Data.Net
{
    public enum AccountType
    {
        None,
        Admin,
        Moderator,
        Participant,
        User
    }
}
