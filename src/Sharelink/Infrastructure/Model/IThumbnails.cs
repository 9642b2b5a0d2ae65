/*
 * Thumbnail metadata: two image path strings with an integer height and width.
 */
namespace Sharelink.Infrastructure.Model
{
    public interface IThumbnails
    {
        string thumbnailpath { get; set; }
        string thumbnailpathsm { get; set; }
        int thumbnailheight { get; set; }
        int thumbnailwidth { get; set; }
    }
}
