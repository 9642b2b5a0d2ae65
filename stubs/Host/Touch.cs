// Stand-in for Android's touch dispatch on a Xamarin.Forms page: a tap at an element goes from the
// page down the path to that element; at each layout the children laid over it (later children of
// a Grid cell or an AbsoluteLayout area) get it first, those under it after, and an element takes
// the tap where Android's renderers would: a button is clicked, a tap gesture recognizer fires, a
// list row is tapped, a collection item is selected, a switch toggles, a picker opens its dialog.
// Input-transparent elements let it through.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Host
{
    static class Touch
    {
        /// <summary>Opens a picker's dialog (the screen shows it).</summary>
        public static Action<Picker> OpenPicker;

        /// <summary>What a tap at the element does (null: nothing takes it).</summary>
        public static Action Find(Element target)
        {
            var path = new List<Element>();
            for (var e = target; e != null; e = e.Parent)
            {
                path.Insert(0, e);
                if (e is Page)
                {
                    break;
                }
            }
            return Dispatch(path, 0);
        }

        static Action Dispatch(List<Element> path, int index)
        {
            var node = path[index];
            if (node is VisualElement visual && (visual.InputTransparent || !visual.IsVisible))
            {
                return null;
            }
            if (index + 1 < path.Count)
            {
                var child = path[index + 1];
                var siblings = Overlapping(node, child);
                int at = siblings.IndexOf(child);
                for (int i = siblings.Count - 1; i > at; i--)
                {
                    var over = Take(siblings[i]);
                    if (over != null)
                    {
                        return over;
                    }
                }
                var inner = Dispatch(path, index + 1);
                if (inner != null)
                {
                    return inner;
                }
                for (int i = at - 1; i >= 0; i--)
                {
                    var under = Take(siblings[i]);
                    if (under != null)
                    {
                        return under;
                    }
                }
                if (node is SelectableItemsView items && items.SelectionMode != SelectionMode.None && child is View item)
                {
                    return () => items.SelectedItem = item.BindingContext;
                }
            }
            return Handler(node);
        }

        /// <summary>A sibling laid over or under the path takes the tap only itself (its own handler).</summary>
        static Action Take(Element sibling)
        {
            if (sibling is VisualElement visual && (visual.InputTransparent || !visual.IsVisible))
            {
                return null;
            }
            return Handler(sibling);
        }

        /// <summary>The children of a Grid or an AbsoluteLayout that share the child's area, in z-order (the child among them).</summary>
        static List<Element> Overlapping(Element parent, Element child)
        {
            var result = new List<Element>();
            if (parent is Grid || parent is AbsoluteLayout)
            {
                foreach (var other in ((Layout)parent).Children)
                {
                    if (other == child || Overlap(parent, (View)child, (View)other))
                    {
                        result.Add(other);
                    }
                }
            }
            else
            {
                result.Add(child);
            }
            return result;
        }

        static bool Overlap(Element parent, View a, View b)
        {
            if (parent is Grid)
            {
                return Grid.GetRow(a) < Grid.GetRow(b) + Math.Max(1, Grid.GetRowSpan(b)) && Grid.GetRow(b) < Grid.GetRow(a) + Math.Max(1, Grid.GetRowSpan(a))
                    && Grid.GetColumn(a) < Grid.GetColumn(b) + Math.Max(1, Grid.GetColumnSpan(b)) && Grid.GetColumn(b) < Grid.GetColumn(a) + Math.Max(1, Grid.GetColumnSpan(a));
            }
            // AbsoluteLayout: proportional areas are compared; an absolute one overlaps only an area covering the whole layout.
            var ra = Area(a);
            var rb = Area(b);
            if (ra == null || rb == null)
            {
                return Covers(ra) || Covers(rb);
            }
            return ra.Value.IntersectsWith(rb.Value);
        }

        static Rectangle? Area(View view)
        {
            if (AbsoluteLayout.GetLayoutFlags(view) != AbsoluteLayoutFlags.All)
            {
                return null;
            }
            var b = AbsoluteLayout.GetLayoutBounds(view);
            return new Rectangle(b.X * (1 - b.Width), b.Y * (1 - b.Height), b.Width, b.Height);
        }

        static bool Covers(Rectangle? area)
        {
            return area != null && area.Value.Width >= 1 && area.Value.Height >= 1;
        }

        /// <summary>What the element itself does with a tap; a disabled one takes it and does nothing.</summary>
        static Action Handler(Element element)
        {
            Action action = null;
            switch (element)
            {
                case Button button:
                    action = () =>
                    {
                        button.SendPressed();
                        button.SendReleased();
                        button.SendClicked();
                    };
                    break;
                case ImageButton imageButton:
                    action = () =>
                    {
                        imageButton.SendPressed();
                        imageButton.SendReleased();
                        imageButton.SendClicked();
                    };
                    break;
                case Cell cell:
                    return RowTap(cell);
                case Switch toggle:
                    action = () => ((IElementController)toggle).SetValueFromRenderer(Switch.IsToggledProperty, !toggle.IsToggled);
                    break;
                case Picker picker:
                    action = () => OpenPicker(picker);
                    break;
                case InputView _:
                    // Focus only: typing is the 'type' command.
                    action = () => { };
                    break;
            }
            if (action == null && element is View view)
            {
                var taps = view.GestureRecognizers.OfType<TapGestureRecognizer>().Where(t => t.NumberOfTapsRequired <= 1).ToList();
                if (taps.Count > 0)
                {
                    action = () =>
                    {
                        foreach (var tap in taps)
                        {
                            tap.SendTapped(view);
                        }
                    };
                }
            }
            if (action != null && element is VisualElement visual && !visual.IsEnabled)
            {
                return () => Log.Write("disabled: " + element.GetType().Name);
            }
            return action;
        }

        /// <summary>A list row: the ListView is told the row was tapped (selection, ItemSelected, ItemTapped).</summary>
        static Action RowTap(Cell cell)
        {
            if (!(cell.Parent is ListView list) || !cell.IsEnabled)
            {
                return null;
            }
            var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            if (list.IsGroupingEnabled)
            {
                for (int g = 0; g < cells.Count; g++)
                {
                    int i = cells.GetGroup(g).IndexOf(cell);
                    if (i >= 0)
                    {
                        return () => list.NotifyRowTapped(g, i, cell);
                    }
                }
                return null;
            }
            int index = cells.IndexOf(cell);
            return index < 0 ? null : () => list.NotifyRowTapped(0, index, cell);
        }
    }
}
