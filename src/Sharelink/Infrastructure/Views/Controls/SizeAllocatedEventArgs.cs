using System;

namespace Sharelink.Infrastructure.Views.Controls
{
    /// <summary>
    /// The width and height a view was given in its last size allocation.
    /// </summary>
    public class SizeAllocatedEventArgs : EventArgs
    {
        public SizeAllocatedEventArgs(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; }
        public double Height { get; }
    }
}
