/*
 * Web share toggle: a command and a settable enabled check state.
 */
using System;
using System.Windows.Input;

namespace Sharelink.Data.Abstractions.ViewModels
{
  public interface IWebShare: IDisposable
  {
    ICommand WebShareCommand { get; }
    bool IsEnabledChecked { get; set; }
  }
}
