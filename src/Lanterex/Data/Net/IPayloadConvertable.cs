namespace Lanterex.Data.Net
{
    /// <summary>
    /// A payload that can be written out as hex, bytes or text.
    /// </summary>
    public interface IPayloadConvertable
    {
        /// <summary>
        /// The same payload rendered as hex text, raw bytes, or plain text.
        /// </summary>
        string ToHex();
        byte[] ToArray();
        string ToString();
    }
}
