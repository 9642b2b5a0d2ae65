namespace Sharelink.Data.Abstractions.ViewModels
{
  /// <summary>
  /// used to display rememberme history list
  /// <see cref="IDiscoveredDeviceViewModel"/>
  /// </summary>
  public interface ICredentialsSavedValues
  {
    /// <summary>
    /// used to find specific device
    /// </summary>
    string MacAddress { get; }

    /// <summary>
    /// username,role,accesscode , etc..
    /// </summary>
    string ParameterType { get; }
    /// <summary>
    /// role=presenter , username = as interetsenters
    /// </summary>
    string ParameterValue { get; }
    /// <summary>
    /// Icon for the row's delete button in the history list.
    /// </summary>
    string DeleteIcon { get; }
  }
}
