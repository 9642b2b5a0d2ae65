using System.Collections.Generic;
using System.Net;

namespace Sharelink.Infrastructure.Toolkit.Helpers
{
    using Sharelink.Data.Abstractions.ViewModels;

    /// <summary>
    /// Orders devices by the numeric value of their IP address, so 10.0.0.9 comes before
    /// 10.0.0.10. IPv4 comes before IPv6; an address that does not parse comes after those that
    /// do, and two such addresses compare as text.
    /// </summary>
    public class IPDiscoveryComparer : IComparer<IDiscoveredDeviceViewModel>
    {
        public int Compare(IDiscoveredDeviceViewModel x, IDiscoveredDeviceViewModel y)
        {
            string xText = x?.Model?.IPAddress;
            string yText = y?.Model?.IPAddress;
            IPAddress xAddress;
            IPAddress yAddress;
            bool xParsed = IPAddress.TryParse(xText, out xAddress);
            bool yParsed = IPAddress.TryParse(yText, out yAddress);

            if (!xParsed || !yParsed)
            {
                if (xParsed != yParsed)
                {
                    return xParsed ? -1 : 1;
                }
                return string.CompareOrdinal(xText, yText);
            }

            byte[] xBytes = xAddress.GetAddressBytes();
            byte[] yBytes = yAddress.GetAddressBytes();
            if (xBytes.Length != yBytes.Length)
            {
                return xBytes.Length.CompareTo(yBytes.Length);
            }
            for (int i = 0; i < xBytes.Length; i++)
            {
                if (xBytes[i] != yBytes[i])
                {
                    return xBytes[i].CompareTo(yBytes[i]);
                }
            }
            return 0;
        }
    }
}
