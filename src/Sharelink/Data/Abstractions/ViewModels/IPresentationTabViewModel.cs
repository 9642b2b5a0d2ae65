/*
 * Presentation tab contract that also serves as a share content tab. DownloadDataAsync takes an
 * address and DownloadUnifiedThumbnailCompleted delivers a byte array; it tracks a selected media
 * item index and its stream URI, and computes highlight box geometry.
 */
using Lanterex.Platform.Net;
using System;
using System.Threading.Tasks;

namespace Sharelink.Data.Abstractions.ViewModels
{
  public interface IPresentationTabViewModel: IShareContentTabViewModel, IMediaOptionTab, IDisposable, IViewModelBase
  {
    string UnifiedUri { get; set; }

    int TotalSharedMediaItems { get; }
    int SelectedMediaItemIdex { get; set; }

    void DownloadDataAsync(string address);

    string GetSelectedMediaStreamURI();
    Task StopSharingMediaItem(string mediaStreamUri);
    event DownloadDataCompletedEventHandler<byte[]> DownloadUnifiedThumbnailCompleted;
    void UpdateSelectedMediaItemIndex(double x_proportional, double y_proportional);
    double GetHighlightBoxBorderWidth(double boxShortEdgeLength);
    Tuple<double, double, double, double> GetHighlightBoxProportionalGeometry();
    /// <summary>
    /// Returns four doubles for the highlight box from a given view width and height, while the
    /// proportional variant above takes no size.
    /// </summary>
    Tuple<double, double,double,double> CalculateHighlightCoordinatesAndDimensions(double width, double height);
  }
}
