/*
 * Tags a message as received or sent; None is the zero default.
 */
namespace Lanterex.Data.Net
{
    public enum MessageDirection
    {
        None,
        DataReceived,
        DataSent
    }
}
