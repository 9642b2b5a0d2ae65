/*
 * Validates and normalises IP address strings and gives quick heuristics for telling a literal
 * address from a host name. TryParse relies on IsValid before and after it strips leading zeros
 * from each IPv4 octet, and passes IPv6 text through unchanged. The class keeps no state.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;
using Sharelink.Infrastructure.Model.Validation;
using Sharelink.Plugin.Abstractions.Utility;

namespace Sharelink.Plugin.Utility
{
    public class IP : IIP
    {
        public bool IsValid ( string address )
        {
            IPAddress validIpAddress = null;
            if ( IPAddress.TryParse ( address , out validIpAddress ) )
            {
                if ( validIpAddress.AddressFamily == global::System.Net.Sockets.AddressFamily.InterNetwork )
                    return address.Count ( c => c == '.' ) == 3;

                return true;
            }

            return false;
        }

        public bool TryParse ( string address , out string result )
        {
            result = string.Empty;
            return this.SanitizeOctets ( address , out result );
        }

        /// <summary>
        /// Rebuilds an IPv4 string octet by octet, then checks it again with IsValid; result stays
        /// empty whenever false is returned.
        /// </summary>
        private bool SanitizeOctets ( string address , out string result )
        {
            result = string.Empty;

            if ( IsValid ( address ) )
            {
                // An IPv6 address such as ::1 has no octets to sanitise and is returned as given.
                if ( IPAddress.Parse ( address ).AddressFamily == global::System.Net.Sockets.AddressFamily.InterNetworkV6 )
                {
                    result = address;
                    return true;
                }

                var source = address.Split ( new string[1] { "." } , StringSplitOptions.RemoveEmptyEntries );
                var sb = new StringBuilder ();
                for ( var i = 0; i <= source.Length - 1; i++ )
                {
                    var octet = source[i];

                    try
                    {
                        if ( string.IsNullOrEmpty ( octet ) )
                            continue;

                        while ( octet.StartsWith ( "0" ) && octet.Trim ().Length > 1 )
                        {
                            octet = octet.Remove ( 0 , 1 );
                        }

                        sb.Append ( octet );
                        if ( i < 3 )
                            sb.Append ( "." );
                    }
                    catch
                    {
                    }
                }

                if ( IsValid ( sb.ToString () ) )
                {
                    result = sb.ToString ();
                    return true;
                }
            }

            return false;
        }

        public bool LooksLikeAnIPv4orIPv6Address (
        string hostOrAddress )
        {
            // The IPv6 check runs first and the IPv4 heuristic only when it fails.
            if ( IPv6Rule.LooksLikeAnIPv6Address ( hostOrAddress ) )
                return true;

            if ( this.LooksLikeAnIPv4Address ( hostOrAddress ) )
                return true;

            return false;
        }

        public bool LooksLikeAnIPv4Address (
        string hostOrAddress )
        {
            if ( string.IsNullOrWhiteSpace ( hostOrAddress ) )
                return false;

            var isIP = false;

            // This is a heuristic, not a parse: if the first non-blank character is numeric the
            // answer is true without looking at the rest, so "1abc" counts.
            if ( char.IsNumber ( hostOrAddress.Trim ().ToCharArray ()[0] ) )
            {
                isIP = true;
            }
            else
            {
                // Other strings need at least one dot, and every dot-separated part must parse as
                // an int from 0 to 255; with no dot the answer is false.
                if ( hostOrAddress.Count ( x => x == '.' ) >= 1 )
                {
                    var ip = hostOrAddress.Split ( new string[1] { "." } , StringSplitOptions.RemoveEmptyEntries );
                    var retIpInt = -1;

                    var result = new System.Collections.Generic.List<int> ();
                    foreach ( var item in ip )
                    {
                        // int.TryParse accepts a leading sign, so "+1.2" passes, while "-1.2"
                        // fails the range check and leaves the two counts unequal.
                        if ( !int.TryParse ( item , out retIpInt ) )
                            return false;

                        if ( 0 <= retIpInt && retIpInt <= 255 )
                            result.Add ( retIpInt );
                    }

                    if ( result.Count == ip.Length )
                        return true;

                    return false;
                }

                isIP = false;
            }

            return isIP;
        }
    }
}
