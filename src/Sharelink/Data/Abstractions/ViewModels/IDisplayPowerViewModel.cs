/*
 * Display power view model: commands to turn the display on and off, plus disposal.
 */
using System;
using System.Windows.Input;

namespace Sharelink.Data.Abstractions.ViewModels
{
  public interface IDisplayPowerViewModel: IDisposable
  {
    ICommand DisplayPowerONCommand { get; }
    ICommand DisplayPowerOFFCommand { get; }
  }
}
