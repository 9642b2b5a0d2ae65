namespace Lanterex.Platform.Abstractions
{
    /// <summary>
    /// Holds the bytes of an app resource and the key <c>k</c> that goes with them.
    /// </summary>
    public class AppResource
    {
        private readonly byte[] data;

        public AppResource(byte[] data, string k)
        {
            this.data = data;
            this.k = k;
        }

        public string k { get; }

        public byte[] ToArray() => data;
    }
}
