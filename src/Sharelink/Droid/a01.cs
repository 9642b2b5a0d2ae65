using System;
using Lanterex.Platform.Abstractions;

namespace Sharelink.Droid
{
    /// <summary>
    /// The app's own decoder of its hidden resources and encryptor of the mailed logs. Its
    /// workings are not part of this source, so it decodes nothing: z gives an empty text and e
    /// is not supported. The icon bytes it is handed are not read.
    /// </summary>
    public class a01 : i_a01
    {
        public a01(Func<byte[]> iconResource)
        {
        }

        public string z(byte[] data, bool flag)
        {
            return string.Empty;
        }

        public byte[] e(byte[] data)
        {
            throw new NotSupportedException("The app's encryptor is not part of this source.");
        }
    }
}
