// Stand-in for the user's hand on the device: the actions read from standard input, run on the
// main thread against what is shown now.
//   tap <text> [#n]         tap the n-th (default first) shown text: a button, a label or image
//                           (the tap goes where Android's touch dispatch sends it), a list row, a
//                           context action or toolbar item, a tab, a dialog's button or item
//   type <entry> <text>     type into an entry (by its placeholder, or its index as printed) and
//                           press done: the text is set, then Completed is sent
//   outside                 a tap beside the top popup's content (it closes where it allows)
//   back                    the back key: a system screen is cancelled, else the top popup (closed
//                           unless it keeps itself), else the activity's OnBackPressed
//   allow / deny            on a system screen: grant or refuse the permissions, give or refuse the
//                           screen-capture consent
//   pick <file path>        on the camera's or the gallery's screen: the file taken or chosen
//   sleep / resume          the home key / back to the app: the activity stops / restarts
//   wait <ms> | wait <text> let time pass / wait (at most 30 s) until the screen shows the text
//   quit                    close the app: every activity pauses, stops and is destroyed
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Android.OS;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Host
{
    sealed class UserActions
    {
        readonly ActivityManager activities;
        readonly Screen screen;

        public UserActions(ActivityManager activities, Screen screen)
        {
            this.activities = activities;
            this.screen = screen;
        }

        /// <summary>'wait' runs on the input thread (the main thread goes on); true when the line was one.</summary>
        public bool Wait(string line)
        {
            var (verb, rest) = Split(line);
            if (verb != "wait")
            {
                return false;
            }
            if (int.TryParse(rest, out int ms))
            {
                Thread.Sleep(ms);
                return true;
            }
            var until = DateTime.UtcNow.AddSeconds(30);
            while (!(screen.Text ?? "").Contains(rest, StringComparison.OrdinalIgnoreCase))
            {
                if (DateTime.UtcNow > until)
                {
                    Log.Write("wait: the screen did not show '" + rest + "' within 30 s");
                    break;
                }
                Thread.Sleep(50);
            }
            return true;
        }

        static (string, string) Split(string line)
        {
            int space = line.IndexOf(' ');
            return space < 0 ? (line.ToLowerInvariant(), "") : (line.Substring(0, space).ToLowerInvariant(), line.Substring(space + 1).Trim());
        }

        /// <summary>Runs one action line on the main thread.</summary>
        public void Run(string line)
        {
            var (verb, rest) = Split(line);
            if (activities.SystemScreen != null && (verb == "tap" || verb == "type" || verb == "outside"))
            {
                Log.Write(verb + ": the system's screen is over the app; answer it first");
                return;
            }
            switch (verb)
            {
                case "allow":
                case "deny":
                case "pick":
                    if (!activities.Answer(verb, rest))
                    {
                        Log.Write(verb + ": no system screen is shown");
                    }
                    break;
                case "tap":
                    Tap(rest);
                    break;
                case "type":
                    Type(rest);
                    break;
                case "back":
                    if (!activities.Answer(verb, rest))
                    {
                        Back();
                    }
                    break;
                case "outside":
                    var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
                    if (popup == null)
                    {
                        Log.Write("outside: no popup is shown");
                        break;
                    }
                    popup.SendBackgroundClick();
                    break;
                case "sleep":
                    activities.ToBackground();
                    break;
                case "resume":
                    activities.ToForeground();
                    break;
                case "quit":
                    activities.CloseAll();
                    Looper.MainLooper.Quit();
                    break;
                default:
                    Log.Write("unknown action '" + verb + "' (tap, type, back, outside, allow, deny, pick, sleep, resume, wait, quit)");
                    break;
            }
        }

        void Tap(string what)
        {
            int ordinal = 1;
            var numbered = Regex.Match(what, @"^(.*\S)\s+#([1-9]\d{0,3})$");
            if (numbered.Success)
            {
                what = numbered.Groups[1].Value;
                ordinal = int.Parse(numbered.Groups[2].Value);
            }
            if (what.Length == 0)
            {
                Log.Write("tap: give the text to tap");
                return;
            }
            if (screen.Dialog != null)
            {
                TapDialog(what);
                return;
            }
            var tree = screen.Walk(screen.CurrentPage);
            var candidates = tree.Items.Where(i => i.Text != null).ToList();
            var matches = candidates.Where(i => i.Text == what).ToList();
            if (matches.Count == 0)
            {
                matches = candidates.Where(i => string.Equals(i.Text, what, StringComparison.OrdinalIgnoreCase)).ToList();
            }
            if (matches.Count == 0)
            {
                matches = candidates.Where(i => i.Text.Contains(what, StringComparison.OrdinalIgnoreCase)).ToList();
            }
            if (matches.Count < ordinal)
            {
                Log.Write("tap: nothing shown reads '" + what + "'" + (ordinal > 1 ? " #" + ordinal : ""));
                return;
            }
            var shown = matches[ordinal - 1];
            if (shown.Menu != null)
            {
                ((IMenuItemController)shown.Menu).Activate();
            }
            else if (shown.Tab != null)
            {
                ((MultiPage<Page>)shown.Tab.Parent).CurrentPage = shown.Tab;
            }
            else
            {
                var action = Touch.Find(shown.Element);
                if (action == null)
                {
                    Log.Write("tap: nothing takes a tap at '" + shown.Text + "' (" + shown.Element.GetType().Name + ")");
                    return;
                }
                action();
            }
        }

        void TapDialog(string what)
        {
            switch (screen.Dialog)
            {
                case AlertArguments alert:
                    if (string.Equals(what, alert.Accept, StringComparison.OrdinalIgnoreCase))
                    {
                        screen.CloseDialog(true);
                    }
                    else if (string.Equals(what, alert.Cancel, StringComparison.OrdinalIgnoreCase))
                    {
                        screen.CloseDialog(false);
                    }
                    else
                    {
                        Log.Write("tap: the alert has no button '" + what + "'");
                    }
                    break;
                case ActionSheetArguments sheet:
                    var button = sheet.Buttons.Concat(new[] { sheet.Destruction, sheet.Cancel }).FirstOrDefault(b => string.Equals(b, what, StringComparison.OrdinalIgnoreCase));
                    if (button == null)
                    {
                        Log.Write("tap: the action sheet has no button '" + what + "'");
                        return;
                    }
                    screen.CloseDialog(button);
                    break;
                case Picker picker:
                    int index = picker.Items.ToList().FindIndex(i => string.Equals(i, what, StringComparison.OrdinalIgnoreCase));
                    if (index < 0)
                    {
                        index = picker.Items.ToList().FindIndex(i => i != null && i.Contains(what, StringComparison.OrdinalIgnoreCase));
                    }
                    if (index < 0)
                    {
                        Log.Write("tap: the picker has no item '" + what + "'");
                        return;
                    }
                    screen.CloseDialog(index);
                    break;
            }
        }

        /// <summary>The entry is named by its index as printed, a quoted placeholder, or the longest placeholder the line starts with.</summary>
        void Type(string rest)
        {
            var tree = screen.Walk(screen.CurrentPage);
            InputView input = null;
            string text = null;
            var quoted = Regex.Match(rest, "^\"([^\"]*)\"\\s?(.*)$");
            var indexed = Regex.Match(rest, @"^(\d{1,4})(\s(.*))?$");
            if (quoted.Success)
            {
                input = tree.Inputs.FirstOrDefault(i => string.Equals(i.Placeholder, quoted.Groups[1].Value, StringComparison.OrdinalIgnoreCase));
                text = quoted.Groups[2].Value;
            }
            else if (indexed.Success && int.Parse(indexed.Groups[1].Value) < tree.Inputs.Count)
            {
                input = tree.Inputs[int.Parse(indexed.Groups[1].Value)];
                text = indexed.Groups[3].Value;
            }
            else
            {
                input = tree.Inputs
                    .Where(i => !string.IsNullOrEmpty(i.Placeholder) && rest.StartsWith(i.Placeholder, StringComparison.OrdinalIgnoreCase)
                        && (rest.Length == i.Placeholder.Length || rest[i.Placeholder.Length] == ' '))
                    .OrderByDescending(i => i.Placeholder.Length)
                    .FirstOrDefault();
                text = input == null ? null : rest.Substring(input.Placeholder.Length).Trim();
            }
            if (input == null)
            {
                Log.Write("type: no entry shown is '" + rest + "' (give its placeholder or index)");
                return;
            }
            if (!input.IsEnabled || input.IsReadOnly)
            {
                Log.Write("type: the entry is not editable");
                return;
            }
            // The text typed, then the done key: Completed is sent.
            ((IElementController)input).SetValueFromRenderer(InputView.TextProperty, text);
            if (input is Entry entry)
            {
                entry.SendCompleted();
            }
            else if (input is Editor editor)
            {
                editor.SendCompleted();
            }
        }

        /// <summary>The back key: a dialog is cancelled; the top popup is asked and closed unless it keeps itself; else the activity's.</summary>
        void Back()
        {
            if (screen.Dialog is AlertArguments)
            {
                screen.CloseDialog(false);
                return;
            }
            if (screen.Dialog is ActionSheetArguments sheet)
            {
                screen.CloseDialog(sheet.Cancel);
                return;
            }
            if (screen.Dialog is Picker)
            {
                screen.CloseDialog(null);
                return;
            }
            var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
            if (popup != null)
            {
                if (!popup.SendBackButtonPressed())
                {
                    PopupNavigation.Instance.RemovePageAsync(popup);
                }
                return;
            }
            activities.Current?.OnBackPressed();
        }
    }
}
