/*
 * Per-device credential contract: login fields, a role, remember-me flags with their toggle
 * commands, and a range collection of saved values for a history list. Members marked JsonIgnore
 * are skipped when Json.NET serializes an implementation, so the access token, button texts and
 * images, commands and state stay out of its JSON output while the login fields and flags go in.
 */
using Sharelink.Data.Abstractions.Collections;
using Sharelink.Data.Abstractions.Enums;
using Newtonsoft.Json;
using System.ComponentModel;
using System.Windows.Input;

namespace Sharelink.Data.Abstractions.ViewModels
{


  public interface ICredentials
  {

    void Print(ICredentials c = null);


    string MacAddress { get; set; }

    string HostName { get; set; }

    string Username { get; set; }

    string Password { get; set; }
    string AccessCode { get; set; }
    [JsonIgnore]
    string AccessToken { get; set; }

    string PasswordPlaceholderText { get; set; }


    Role Role { get; set; }


    ObservableRangeCollection<ICredentialsSavedValues> RememberMeHistoryParametersSaved { get; }

    /// <summary>
    /// informs UI that one of the property that should be display in the RememberMeHistoryCollection
    /// has changed and UI needs to update.
    /// </summary>
    void UpdateRememberMeHistoryParametersSaved();
    /// <summary>
    /// raisePropertyChanged defaults to false, so a one-argument call only sets the value; pass
    /// true when the change must also be announced to bindings.
    /// </summary>
    void SetPassword(string value, bool raisePropertyChanged = false);

    bool PasswordHasBeenClearedBecauseRoleHasNeverBeenSavedFlag { get; set; }

    bool ShouldRemember { get; set; }
    bool RememberPassword { get; set; }
    bool RememberAccesscode { get; set; }
    bool RememberRole { get; set; }

    event PropertyChangedEventHandler ShouldRememberChanged;

    #region UI ...

    /// <summary>
    /// This  will contain the string value.
    /// </summary>
        [   JsonIgnore]
    string ModeratorButtonText { get; }
        [   JsonIgnore]
    string ParticipantButtonText { get; }

        [   JsonIgnore]
    string ModeratorButtonImage { get; }
        [   JsonIgnore]
    string ParticipantButtonImage { get; }
        [   JsonIgnore]
    ICommand RememberPasswordCommand { get; }
        [   JsonIgnore]
    ICommand RememberAccesscodeCommand { get; }
        [   JsonIgnore]
    ICommand RememberRoleCommand { get; }

        [   JsonIgnore]
    CredentialState State { get; set; }

    #endregion

  }
}
