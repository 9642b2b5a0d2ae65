namespace Lanterex.Platform.Abstractions
{
    /// <summary>
    /// Persisted key-value store; AddOrUpdateValue returns true when the stored value changed.
    /// </summary>
    public interface ISettings
    {
        T GetValueOrDefault<T>(string key, T defaultValue);

        bool AddOrUpdateValue<T>(string key, T value);
    }
}
