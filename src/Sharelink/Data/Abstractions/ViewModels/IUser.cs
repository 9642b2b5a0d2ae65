/*
 * Minimal user contract holding just a settable name.
 */
namespace Sharelink.Data.Abstractions.ViewModels
{
  public interface IUser
  {
    string Name { get; set; }
  }
}
