/*
 * Keypad keys. Each digit maps to its own value, None is -1, Delete is 10 and Cancel is 11.
 */
namespace Sharelink.Data.Abstractions.ViewModels
{
    public enum AccessKeyCodeType
    {
        None = -1,
        Zero = 0,
        One = 1,
        Two = 2,
        Three = 3,
        Four = 4,
        Five = 5,
        Six = 6,
        Seven = 7,
        Eight = 8,
        Nine = 9,
        Delete,
        Cancel,
    }
}
