/*
 * Assigns screen quadrants to one to four video streams. GetPosition picks a quadrant from a slot
 * index and a stream count. GetStreamPosition turns a coordinate pair, split at 5000 on each axis,
 * into a slot index and quadrant. GetStreamPositions labels every port in a list by comparing the
 * ports' coordinates with each other, keying each result by stream_id rather than by slot. All
 * three are static and share no state, so no call order is needed.
 */
using Sharelink.Infrastructure.Model;
using System.Linq;
using Sharelink.Data.Abstractions.ViewModels;
using System.Collections.Generic;

namespace Sharelink.Infrastructure.Helpers
{
    public class PositionHelper
    {
        /// <summary>
        /// One stream fills the screen and two split into Left and Right. With three, indexes 0 and
        /// 1 go on top and the rest go Bottom; with four, indexes map to TopLeft, TopRight,
        /// BottomLeft and BottomRight in order. Any index past the last named one, or a negative
        /// index, falls to the layout's final quadrant, so count 2 with index 5 gives Right.
        /// </summary>
        public static QuadrantPosition GetPosition(int index, int count)
        {
            // Bottom is kept for counts outside one to four, including zero and negatives, since
            // no case sets another value there.
            var result = QuadrantPosition.Bottom;
            switch (count)
            {
                case 1:
                    result = QuadrantPosition.FullScreen;
                    break;

                case 2:
                    if (index == 0)
                    {
                        result = QuadrantPosition.Left;
                    }
                    else
                    {
                        result = QuadrantPosition.Right;
                    }
                    break;

                case 3:
                    if (index == 0)
                    {
                        result = QuadrantPosition.TopLeft;
                    }
                    else if (index == 1)
                    {
                        result = QuadrantPosition.TopRight;
                    }
                    else
                    {
                        result = QuadrantPosition.Bottom;
                    }
                    break;

                case 4:
                    if (index == 0)
                    {
                        result = QuadrantPosition.TopLeft;
                    }
                    else if (index == 1)
                    {
                        result = QuadrantPosition.TopRight;
                    }
                    else if (index == 2)
                    {
                        result = QuadrantPosition.BottomLeft;
                    }
                    else
                    {
                        result = QuadrantPosition.BottomRight;
                    }
                    break;
            }
            return result;
        }
        /// <summary>
        /// Coordinates below 5000 count as the top or left half, so (6000, 100) gives index 1,
        /// TopRight, or Right when count is two.
        /// </summary>
        public static KeyValuePair<int,QuadrantPosition> GetStreamPosition(int x, int y, int count)
        {
            //Top left
            if (x < 5000 && y < 5000)
            {
                // Only this top-left area yields FullScreen for count 1; the same count elsewhere
                // gets that area's quadrant, so (6000, 100) gives TopRight.
                if (count == 1)
                {
                    return new KeyValuePair<int, QuadrantPosition>(0, QuadrantPosition.FullScreen);
                }
                if (count == 2)
                {
                    return new KeyValuePair<int, QuadrantPosition>(0, QuadrantPosition.Left);
                }
                return new KeyValuePair<int, QuadrantPosition>(0, QuadrantPosition.TopLeft);
            }
            //Top right
            else if (x > 0 && y < 5000)
            {
                // Reached only when y < 5000 and x >= 5000, because the first test already took x
                // < 5000, so the x > 0 check always holds here.
                if (count == 2)
                {
                    return new KeyValuePair<int, QuadrantPosition>(1, QuadrantPosition.Right);
                }
                return new KeyValuePair<int, QuadrantPosition>(1, QuadrantPosition.TopRight);
            }
            //Bottom left
            else if (x < 5000 && y > 0)
            {
                // Reached only with y >= 5000 and x < 5000; count 3 gives Bottom here, as
                // GetPosition does for index 2.
                var index = 2;
                if (count == 3)
                {
                    return new KeyValuePair<int, QuadrantPosition>(index, QuadrantPosition.Bottom);
                }
                return new KeyValuePair<int, QuadrantPosition>(index, QuadrantPosition.BottomLeft);
            }
            //Bottom right
            else if (x > 0 && y > 0)
            {
                // Both coordinates are at least 5000 here, so (5000, 5000) lands at index 3
                // whatever the count.
                var index = 3;
                return new KeyValuePair<int, QuadrantPosition>(index, QuadrantPosition.BottomRight);
            }
            return new KeyValuePair<int, QuadrantPosition>(0, QuadrantPosition.FullScreen);
        }
        /// <summary>
        /// Returns one pair per port in the list's own order, keyed by stream_id; a null list or a
        /// count outside one to four gives an empty list. Ports are matched back by stream_id, so
        /// ports sharing an id always get the same quadrant.
        /// </summary>
        public static List<KeyValuePair<int,QuadrantPosition>> GetStreamPositions(List<ISessionVideoPorts> videoPorts)
        {
            var result = new List<KeyValuePair<int, QuadrantPosition>>();
            if (videoPorts != null)
            {
                var count = videoPorts.Count;
                switch (count)
                {
                    case 1:
                        result.Add(new KeyValuePair<int, QuadrantPosition>(videoPorts.FirstOrDefault().stream_id, QuadrantPosition.FullScreen));
                        return result;
                    case 2:
                        // The port with the largest x is Right. On a tie, OrderBy keeps list order
                        // and Last picks the later port, so x values 0 and 0 make the second port
                        // Right.
                        var rightTopPort = videoPorts.OrderBy(p => p.xCordinates).Last();
                        for (int i = 0; i < videoPorts.Count; i++)
                        {
                            var port = videoPorts.ElementAt(i);
                            if (port.stream_id == rightTopPort.stream_id)
                            {
                                result.Add(new KeyValuePair<int, QuadrantPosition>(port.stream_id, QuadrantPosition.Right));
                            }
                            else
                            {
                                result.Add(new KeyValuePair<int, QuadrantPosition>(port.stream_id, QuadrantPosition.Left));
                            }
                        }
                        return result;
                    case 3:
                        // The largest x becomes TopRight, the largest y becomes Bottom and the
                        // rest become TopLeft; (0,0), (5000,0), (0,5000) give TopLeft, TopRight,
                        // Bottom. When one port holds both maxima, the first test wins, that port
                        // is TopRight and no port gets Bottom.
                        var leftBottomPort = videoPorts.OrderBy(p => p.xCordinates).Last();
                        var rightBottomPort = videoPorts.OrderBy(p => p.yCordinates).Last();
                        for (int i = 0; i < videoPorts.Count; i++)
                        {
                            var port = videoPorts.ElementAt(i);
                            if (port.stream_id == leftBottomPort.stream_id)
                            {
                                result.Add(new KeyValuePair<int, QuadrantPosition>(port.stream_id, QuadrantPosition.TopRight));
                            }
                            else if (port.stream_id == rightBottomPort.stream_id)
                            {
                                result.Add(new KeyValuePair<int, QuadrantPosition>(port.stream_id, QuadrantPosition.Bottom));
                            }
                            else
                            {
                                result.Add(new KeyValuePair<int, QuadrantPosition>(port.stream_id, QuadrantPosition.TopLeft));
                            }
                        }
                        return result;
                    case 4:
                        // The largest x + y sum is BottomRight and the smallest is TopLeft. Of the
                        // other two, x == 0 means BottomLeft and anything else TopRight. For
                        // example, (0,0), (5000,0), (0,5000), (5000,5000) sum to 0, 5000, 5000,
                        // 10000 and give TopLeft, TopRight, BottomLeft, BottomRight.
                        var rightTopLeftPort = videoPorts.OrderBy(p => p.xCordinates + p.yCordinates).Last();
                        var topLeftPort = videoPorts.OrderBy(p => p.xCordinates + p.yCordinates).First();
                        for (int i = 0; i < videoPorts.Count; i++)
                        {
                            var port = videoPorts.ElementAt(i);
                            if (port.stream_id == rightTopLeftPort.stream_id)
                            {
                                result.Add(new KeyValuePair<int, QuadrantPosition>(port.stream_id, QuadrantPosition.BottomRight));
                            }
                            else if (port.stream_id == topLeftPort.stream_id)
                            {
                                result.Add(new KeyValuePair<int, QuadrantPosition>(port.stream_id, QuadrantPosition.TopLeft));
                            }
                            else if (videoPorts.Where(p=>p.stream_id == port.stream_id).FirstOrDefault().xCordinates == 0)
                            {
                                result.Add(new KeyValuePair<int, QuadrantPosition>(port.stream_id, QuadrantPosition.BottomLeft));
                            }
                            else
                            {
                                result.Add(new KeyValuePair<int, QuadrantPosition>(port.stream_id, QuadrantPosition.TopRight));
                            }
                        }
                        return result;
                }
            }
            return result;
        }
    }
}
