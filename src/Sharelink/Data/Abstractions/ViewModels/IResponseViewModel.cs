/*
 * Generic result carrier: a success flag, an error string and a typed value.
 */
namespace Sharelink.Data.Abstractions.ViewModels
{
  public interface IResponseViewModel<T>
  {
    bool Success { get; set; }
    string Error { get; set; }
    T Value { get; set; }
  }

 
}
