namespace Sharelink.Plugin.Abstractions.Utility
{
    /// <summary>
    /// The values allowed for one octet of an IPv4 address: Minimum to 255.
    /// </summary>
    public class OctetDescriptor
    {
        public OctetDescriptor(OctetPosition position)
            : this(0, position)
        {
        }

        public OctetDescriptor(int minimum, OctetPosition position)
        {
            Minimum = minimum;
            Position = position;
        }

        public int Minimum { get; }

        public int Maximum => 255;

        public OctetPosition Position { get; }
    }
}
