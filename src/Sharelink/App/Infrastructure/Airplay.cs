/*
 * Holds the two Airplay interface collections given at construction and exposes them read-only.
 * The firmware settings client builds one only when both collections are present.
 */
using Sharelink.Data.Abstractions;

namespace Sharelink.App.Infrastructure
{
    internal class Airplay : IAirplay
    {
        public Airplay(IAirplayInterfaces airplayInterfaces, IAirplayAvahiInterfaces airplayAvahiInterfaces) {
            AirplayInterfaces = airplayInterfaces;
            AirplayAvahiInterfaces = airplayAvahiInterfaces;
        }

        public IAirplayInterfaces AirplayInterfaces { get; private set; }
        public IAirplayAvahiInterfaces AirplayAvahiInterfaces { get; private set; }
    }
}
