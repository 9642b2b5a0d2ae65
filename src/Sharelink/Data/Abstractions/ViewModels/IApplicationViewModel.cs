/*
 * A shareable view model that also holds a native window handle.
 */
using System;

namespace Sharelink.Data.Abstractions.ViewModels
{
    public interface IApplicationViewModel : IShareableViewModel
    {
        IntPtr WindowHandle { get; set; }
    }
}
