// Stand-in for Android's screen and the Xamarin.Forms platform's part in it. Each time the main
// queue goes idle it brings the screen up to date as the platform would: the pages shown (the main
// page's current chain, or the top modal page's) appear and the ones no longer shown disappear;
// each shown element is platform-enabled and gets the renderer the app registers for its type
// (made once, with the current activity as context, and given the element); focus requests are
// taken as the renderers take them; the root page is laid out over the screen; alerts, action
// sheets and picker lists are shown as dialogs. Then the screen is printed as text when it differs
// from the last print: the system's screen the app asked for, else the top dialog, else the top
// popup page, else the current page, with its type, title and the texts on it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Android.OS;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Host
{
    sealed class Screen : Java.Lang.Object, MessageQueue.IIdleHandler
    {
        readonly ActivityManager activities;
        readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();
        readonly List<Action> afterIdle = new List<Action>();
        readonly List<object> dialogs = new List<object>();
        List<Page> shownPages = new List<Page>();
        string last;

        public Screen(ActivityManager activities)
        {
            this.activities = activities;
            // The platform shows the pages' alerts and action sheets (sent once a page is platform-enabled).
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) => Show(args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, args) => Show(args));
            Touch.OpenPicker = OpenPicker;
        }

        /// <summary>The last screen printed.</summary>
        public string Text
        {
            get { return System.Threading.Volatile.Read(ref last); }
        }

        /// <summary>The dialog on top (AlertArguments / ActionSheetArguments / Picker), if any.</summary>
        public object Dialog
        {
            get { return dialogs.LastOrDefault(); }
        }

        void Show(object dialog)
        {
            new Handler(Looper.MainLooper).Post(() => dialogs.Add(dialog));
        }

        /// <summary>A picker's dialog: its items to choose from.</summary>
        void OpenPicker(Picker picker)
        {
            dialogs.Add(picker);
        }

        /// <summary>As the renderers take Focus(): a picker opens its dialog; an entry takes it (typing is the 'type' action).</summary>
        void OnFocusChangeRequested(object sender, VisualElement.FocusRequestArgs e)
        {
            if (e.Focus && sender is Picker picker && !dialogs.Contains(picker))
            {
                OpenPicker(picker);
            }
            e.Result = true;
        }

        /// <summary>
        /// Closes the top dialog with a result: true/false for an alert, the button's text for a
        /// sheet, the item's index for a picker (null: cancelled).
        /// </summary>
        public void CloseDialog(object result)
        {
            var dialog = Dialog;
            dialogs.Remove(dialog);
            switch (dialog)
            {
                case AlertArguments alert:
                    alert.SetResult((bool)result);
                    break;
                case ActionSheetArguments sheet:
                    sheet.SetResult((string)result);
                    break;
                case Picker picker:
                    if (result != null)
                    {
                        ((IElementController)picker).SetValueFromRenderer(Picker.SelectedIndexProperty, (int)result);
                    }
                    break;
            }
        }

        /// <summary>Runs the action (on the main thread) the next time the main queue is idle.</summary>
        public void AfterNextIdle(Action action)
        {
            afterIdle.Add(action);
        }

        public bool QueueIdle()
        {
            Refresh();
            var actions = afterIdle.ToArray();
            afterIdle.Clear();
            foreach (var action in actions)
            {
                action();
            }
            return true;
        }

        /// <summary>The page the user sees: the top popup, else the current page of the top modal page or the main page.</summary>
        public Page CurrentPage
        {
            get
            {
                var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
                if (popup != null)
                {
                    return popup;
                }
                var chain = Chain();
                return chain.LastOrDefault();
            }
        }

        /// <summary>The root shown (the top modal page, else the main page) and its current pages down to the one shown.</summary>
        static List<Page> Chain()
        {
            var chain = new List<Page>();
            var app = Xamarin.Forms.Application.Current;
            var page = app?.NavigationProxy.ModalStack.LastOrDefault() ?? app?.MainPage;
            while (page != null)
            {
                chain.Add(page);
                switch (page)
                {
                    case NavigationPage navigation:
                        page = navigation.CurrentPage;
                        break;
                    case MultiPage<Page> tabs:
                        page = tabs.CurrentPage;
                        break;
                    case FlyoutPage flyout: // MasterDetailPage too
                        page = flyout.IsPresented ? flyout.Flyout : flyout.Detail;
                        break;
                    default:
                        page = null;
                        break;
                }
            }
            return chain;
        }

        /// <summary>Walks what is shown now (for the printed screen and for the user's actions).</summary>
        public ViewTree Walk(Page page)
        {
            var tree = new ViewTree();
            if (page != null)
            {
                tree.WalkPage(page);
            }
            return tree;
        }

        void Refresh()
        {
            var activity = activities.Current;
            if (activities.SystemScreen != null)
            {
                Print("=== system: " + activities.SystemScreen);
                return;
            }
            if (!activities.InForeground)
            {
                Print("=== (home screen: the app is not in the foreground)");
                return;
            }
            if (!(activity is FormsAppCompatActivity) || Xamarin.Forms.Application.Current == null)
            {
                Print("=== " + activity.GetType().Name + " (no Forms content)");
                return;
            }
            UpdateShownPages();
            var page = CurrentPage;
            var tree = Walk(page);
            foreach (var p in shownPages)
            {
                MakeRenderer(p, activity);
            }
            if (page is Rg.Plugins.Popup.Pages.PopupPage)
            {
                MakeRenderer(page, activity);
            }
            foreach (var element in tree.Elements)
            {
                MakeRenderer(element, activity);
            }
            LayOut(shownPages.FirstOrDefault());
            LayOut(page as Rg.Plugins.Popup.Pages.PopupPage);
            Print(Describe(page, tree));
        }

        string Describe(Page page, ViewTree tree)
        {
            var lines = new List<string>();
            switch (Dialog)
            {
                case AlertArguments alert:
                    lines.Add("=== alert: " + alert.Title);
                    if (!string.IsNullOrEmpty(alert.Message))
                    {
                        lines.Add(alert.Message);
                    }
                    lines.Add(string.Join(" ", new[] { alert.Accept, alert.Cancel }.Where(b => b != null).Select(b => "[" + b + "]")));
                    return string.Join(System.Environment.NewLine, lines);
                case ActionSheetArguments sheet:
                    lines.Add("=== action sheet: " + sheet.Title);
                    lines.AddRange(sheet.Buttons.Where(b => b != null).Select(b => "[" + b + "]"));
                    lines.AddRange(new[] { sheet.Destruction, sheet.Cancel }.Where(b => b != null).Select(b => "[" + b + "]"));
                    return string.Join(System.Environment.NewLine, lines);
                case Picker picker:
                    lines.Add("=== picker: " + picker.Title);
                    lines.AddRange(picker.Items.Select((item, i) => (i == picker.SelectedIndex ? "* [" : "[") + item + "]"));
                    return string.Join(System.Environment.NewLine, lines);
            }
            if (page == null)
            {
                return "=== (no page)";
            }
            var kind = page is Rg.Plugins.Popup.Pages.PopupPage ? " (popup)" : Xamarin.Forms.Application.Current.NavigationProxy.ModalStack.Count > 0 ? " (modal)" : "";
            lines.Add("=== " + page.GetType().Name + kind + ": " + page.Title + (page.IsBusy ? " (busy)" : ""));
            lines.AddRange(tree.Lines);
            return string.Join(System.Environment.NewLine, lines);
        }

        void Print(string text)
        {
            if (text == last)
            {
                return;
            }
            System.Threading.Volatile.Write(ref last, text);
            Console.Out.WriteLine(text);
            Console.Out.WriteLine();
            Console.Out.Flush();
        }

        /// <summary>
        /// As the platform attaches and detaches the pages' views: pages newly shown appear (the
        /// root first), pages no longer shown disappear (the innermost first). Popup pages appear
        /// and disappear with the popup stack itself.
        /// </summary>
        void UpdateShownPages()
        {
            var now = Chain();
            foreach (var page in shownPages.AsEnumerable().Reverse().Where(p => !now.Contains(p)).ToList())
            {
                page.SendDisappearing();
            }
            foreach (var page in now.Where(p => !shownPages.Contains(p)).ToList())
            {
                ((IVisualElementController)page).IsPlatformEnabled = true;
                page.SendAppearing();
            }
            shownPages = now;
        }

        /// <summary>The platform lays the shown root page (and a popup) out over the whole screen.</summary>
        static void LayOut(Page page)
        {
            if (page == null)
            {
                return;
            }
            var size = Device.Info.ScaledScreenSize;
            var bounds = new Rectangle(0, 0, size.Width, size.Height);
            if (page.Bounds != bounds)
            {
                page.Layout(bounds);
            }
        }

        /// <summary>
        /// The renderer registered for the element's type (the app's [assembly: ExportRenderer]s),
        /// made once with the activity as context and given the element, as the platform does when
        /// it first shows the element. Elements shown get platform-enabled, as their views do.
        /// </summary>
        void MakeRenderer(VisualElement element, Android.Content.Context context)
        {
            ((IVisualElementController)element).IsPlatformEnabled = true;
            if (renderers.TryGetValue(element, out _))
            {
                return;
            }
            if (element is Picker || element is InputView)
            {
                ((IVisualElementController)element).FocusChangeRequested += OnFocusChangeRequested;
            }
            var type = Registrar.Registered.GetHandlerTypeForObject(element);
            IVisualElementRenderer renderer = null;
            if (type != null && typeof(IVisualElementRenderer).IsAssignableFrom(type))
            {
                try
                {
                    renderer = (IVisualElementRenderer)Activator.CreateInstance(type, context);
                    renderer.SetElement(element);
                    Log.Write("renderer " + type.Name + " for " + element.GetType().Name);
                }
                catch (Exception e)
                {
                    Log.Write("renderer " + type.Name + " for " + element.GetType().Name + " failed: " + (e.InnerException ?? e));
                }
            }
            renderers.Add(element, renderer);
        }
    }
}
