// Stand-in for what Android draws of a Xamarin.Forms page: walks the visible elements of one page
// (layouts, content views, scroll views, list and collection items made from their templates) and
// gives the lines a person would read (labels, buttons, entries, list rows, toolbar items) with the
// texts a tap can name.
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Host
{
    /// <summary>A text on screen and what it belongs to: an element, or a menu item / tab to activate.</summary>
    sealed class Shown
    {
        public string Text;
        public Element Element;
        public MenuItem Menu;
        public Page Tab;
    }

    sealed class ViewTree
    {
        public readonly List<string> Lines = new List<string>();
        public readonly List<Shown> Items = new List<Shown>();
        public readonly List<VisualElement> Elements = new List<VisualElement>();
        public readonly List<InputView> Inputs = new List<InputView>();
        List<string> row;
        int transparent;

        /// <summary>The page's content, then its toolbar items and the tabs of the multi-pages above it.</summary>
        public void WalkPage(Page page)
        {
            Walk(page);
            var toolbar = new List<string>();
            for (Element e = page; e is Page p; e = e.Parent)
            {
                foreach (var item in p.ToolbarItems)
                {
                    Items.Add(new Shown { Text = item.Text, Menu = item });
                    toolbar.Add("[" + item.Text + "]");
                }
            }
            if (toolbar.Count > 0)
            {
                Lines.Add("toolbar: " + string.Join(" ", toolbar));
            }
            for (Element e = page; e.Parent is Page parent; e = parent)
            {
                if (parent is MultiPage<Page> tabs)
                {
                    foreach (var tab in tabs.Children)
                    {
                        Items.Add(new Shown { Text = tab.Title, Tab = tab });
                    }
                    Lines.Add("tabs: " + string.Join(" | ", tabs.Children.Select(t => t == tabs.CurrentPage ? "*" + t.Title + "*" : t.Title)));
                }
            }
        }

        /// <summary>A text of a fully transparent element (Opacity 0) is not seen: neither printed nor tappable by its text.</summary>
        void Add(Element element, string text, string display)
        {
            if (transparent > 0)
            {
                return;
            }
            Items.Add(new Shown { Text = text, Element = element });
            if (row != null)
            {
                row.Add(display);
            }
            else
            {
                Lines.Add(display);
            }
        }

        void Walk(Element e)
        {
            bool clear = false;
            if (e is VisualElement visual)
            {
                if (!visual.IsVisible)
                {
                    return;
                }
                Elements.Add(visual);
                clear = visual.Opacity <= 0;
            }
            if (clear)
            {
                transparent++;
            }
            WalkVisible(e);
            if (clear)
            {
                transparent--;
            }
        }

        void WalkVisible(Element e)
        {
            switch (e)
            {
                case Label label:
                    var text = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
                    if (!string.IsNullOrEmpty(text))
                    {
                        Add(label, text, text);
                    }
                    return;
                case Button button:
                    if (!string.IsNullOrEmpty(button.Text))
                    {
                        Add(button, button.Text, "[" + button.Text + "]");
                    }
                    return;
                case ImageButton imageButton:
                    var source = SourceName(imageButton.Source);
                    Add(imageButton, source, "[img:" + source + "]");
                    return;
                case Image image:
                    // An image is named only where a tap on it does something.
                    if (image.Source != null && Touch.Find(image) != null)
                    {
                        var name = SourceName(image.Source);
                        Add(image, name, "[img:" + name + "]");
                    }
                    return;
                case InputView input:
                    var kind = input is Editor ? "editor" : "entry";
                    // A password entry is shown as one asterisk per character, where Android masks
                    // a password field with dots.
                    var shownText = input is Entry entry && entry.IsPassword ? new string('*', (input.Text ?? "").Length) : input.Text;
                    if (transparent == 0)
                    {
                        Add(input, input.Placeholder, kind + " " + Inputs.Count + ": \"" + input.Placeholder + "\" = \"" + shownText + "\"");
                        Inputs.Add(input);
                    }
                    return;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                    {
                        Add(indicator, null, "(spinner)");
                    }
                    return;
                case ProgressBar progress:
                    Add(progress, null, "(progress " + (int)(progress.Progress * 100) + "%)");
                    return;
                case Switch toggle:
                    Add(toggle, "switch", "(switch " + (toggle.IsToggled ? "on" : "off") + ")");
                    return;
                case Picker picker:
                    var chosen = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "";
                    Add(picker, string.IsNullOrEmpty(picker.Title) ? chosen : picker.Title, "picker \"" + picker.Title + "\" = \"" + chosen + "\"");
                    return;
                case ListView list:
                    WalkList(list);
                    return;
                case ItemsView items:
                    WalkItems(items);
                    return;
            }
            foreach (var child in ((IElementController)e).LogicalChildren.ToList())
            {
                Walk(child);
            }
        }

        static string SourceName(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file:
                    return file.File;
                case UriImageSource uri:
                    return uri.Uri?.ToString();
                default:
                    return source?.GetType().Name ?? "image";
            }
        }

        /// <summary>The rows Android's list adapter makes: the cells of TemplatedItems (grouped: a header row per group).</summary>
        void WalkList(ListView list)
        {
            if (list.HeaderElement != null)
            {
                Walk(list.HeaderElement);
            }
            // Every cell is walked here, grouped or not, whereas Android's ListView adapter makes
            // rows only for the cells that fit on screen and creates more as the list scrolls.
            var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            if (list.IsGroupingEnabled)
            {
                for (int g = 0; g < cells.Count; g++)
                {
                    var group = cells.GetGroup(g);
                    if (group.HeaderContent != null)
                    {
                        WalkCell(group.HeaderContent, "# ");
                    }
                    for (int i = 0; i < group.Count; i++)
                    {
                        WalkCell(group[i], "  - ");
                    }
                }
            }
            else
            {
                for (int i = 0; i < cells.Count; i++)
                {
                    WalkCell(cells[i], "  - ");
                }
            }
            if (list.FooterElement != null)
            {
                Walk(list.FooterElement);
            }
        }

        /// <summary>One line a row: the cell's texts, then its context actions.</summary>
        void WalkCell(Cell cell, string prefix)
        {
            row = new List<string>();
            switch (cell)
            {
                case TextCell text:
                    if (!string.IsNullOrEmpty(text.Text))
                    {
                        Add(cell, text.Text, text.Text);
                    }
                    if (!string.IsNullOrEmpty(text.Detail))
                    {
                        Add(cell, text.Detail, text.Detail);
                    }
                    break;
                case SwitchCell toggle:
                    Add(cell, toggle.Text, toggle.Text + " (switch " + (toggle.On ? "on" : "off") + ")");
                    break;
                case EntryCell entry:
                    Add(cell, entry.Label, entry.Label + ": \"" + entry.Text + "\"");
                    break;
                case ViewCell view:
                    if (view.View != null)
                    {
                        Walk(view.View);
                    }
                    break;
            }
            if (transparent == 0)
            {
                foreach (var action in cell.ContextActions)
                {
                    Items.Add(new Shown { Text = action.Text, Menu = action });
                    row.Add("[" + action.Text + "]");
                }
                Lines.Add(prefix + string.Join(" | ", row));
            }
            row = null;
        }

        /// <summary>A collection view's items: the views of its template (kept as its logical children), else their text.</summary>
        void WalkItems(ItemsView view)
        {
            if (view.ItemsSource == null)
            {
                return;
            }
            // Every item of ItemsSource gets a view and a line here, whereas Android's
            // RecyclerView makes views only for the items on screen.
            foreach (var item in view.ItemsSource)
            {
                var template = view.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, view) : view.ItemTemplate;
                if (template == null)
                {
                    Add(view, item?.ToString(), "  - " + item);
                    continue;
                }
                var content = ItemViews.For(view, item, template);
                row = new List<string>();
                Walk(content);
                if (transparent == 0)
                {
                    Lines.Add("  - " + string.Join(" | ", row));
                }
                row = null;
            }
        }
    }

    /// <summary>The views a collection view's adapter made for its items, one per item, kept for the next walks.</summary>
    static class ItemViews
    {
        /// <summary>
        /// One view is kept per item for as long as the collection view lives, whereas Android's
        /// RecyclerView rebinds a few recycled views to whichever items are shown.
        /// </summary>
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<ItemsView, Dictionary<object, View>> made =
            new System.Runtime.CompilerServices.ConditionalWeakTable<ItemsView, Dictionary<object, View>>();

        public static View For(ItemsView view, object item, DataTemplate template)
        {
            var views = made.GetOrCreateValue(view);
            View content;
            if (item == null || !views.TryGetValue(item, out content))
            {
                content = template.CreateContent() as View ?? new Label();
                content.BindingContext = item;
                view.AddLogicalChild(content);
                if (item != null)
                {
                    views[item] = content;
                }
            }
            return content;
        }
    }
}
