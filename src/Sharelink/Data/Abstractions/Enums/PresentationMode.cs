/*
 * Lists presentation modes, mixing mode names with ALL, SPECIFIC and NONE; UnknownMode ends the
 * list.
 */
namespace Sharelink.Data.Abstractions.Enums
{
    public enum PresentationMode
    {
        Disabled,
        Continuous,
        Temporary,
        ALL,
        SPECIFIC,
        NONE,
        Recording,
        UnknownMode,
    }
}
