namespace Sharelink.Data.Abstractions.ViewModels
{
  /// <summary>
  /// Result of signing in; Value is the user whose name was saved.
  /// </summary>
  public interface ILoginResponseViewModel : IResponseViewModel<IUser>
  {
  }
}
