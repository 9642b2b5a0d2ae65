/*
 * Enumerations that view models use for share scope, screen quadrant placement, sort order and web
 * share authentication mode.
 */
namespace Sharelink.Data.Abstractions.ViewModels
{
  public enum ShareContentType
  {
    All,
    My
  }

  public enum QuadrantPosition
  {
    FullScreen,
    Left,
    Right,
    TopLeft,
    TopRight,
    Bottom,
    BottomLeft,
    BottomRight
  }

  public enum SortDirection { Ascending, Descending }

  public enum WebShareAuthMode { Unknown, confirm_code, disabled, none, password, Private_minus_Requires_Login }


}
