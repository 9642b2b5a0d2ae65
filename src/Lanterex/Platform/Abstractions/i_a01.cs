namespace Lanterex.Platform.Abstractions
{
    /// <summary>
    /// Turns the app's hidden resources into text (z) and encrypts data (e).
    /// </summary>
    public interface i_a01
    {
        string z(byte[] data, bool flag);

        byte[] e(byte[] data);
    }
}
