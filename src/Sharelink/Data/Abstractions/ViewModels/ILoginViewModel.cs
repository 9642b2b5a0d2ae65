/*
 * Login form contract: a name bounded by MaxLength, a message, the last login display and a login
 * command.
 */
using System.Windows.Input;

namespace Sharelink.Data.Abstractions.ViewModels
{
  public interface ILoginViewModel
  {
    ICommand LoginCommand { get; }
    int MaxLength { get; }
    string Name { get; set; }
    string Message { get; set; }
    string LastLoginDisplay { get; }
    string LastValidDeviceName { get; set; }
  }
}
