// Stand-in for the phone (the host's part, no more): starts the app as the phone does (create App, raise Launching,
// navigate to the manifest's start page), then plays its user's touches, one command a line. The phone's UI thread
// is this one: what the app's service calls post back runs here before the next command is read.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using ReceiptOrganizer;

namespace PhoneHost
{
    public sealed class Phone : SynchronizationContext
    {
        private readonly BlockingCollection<(SendOrPostCallback Callback, object State)> posted = new BlockingCollection<(SendOrPostCallback, object)>();
        private int operations;

        public static void Main()
        {
            var phone = new Phone();
            Console.WriteLine("commands: tap NAME, type NAME TEXT, date NAME yyyy-MM-dd, select NAME INDEX, gesture tap|doubletap|hold, pinch RATIO, back, show, quit");
            string line;
            while ((line = Console.ReadLine()) != null && phone.Execute(line))
            {
            }
        }

        public Phone()
        {
            OnUIThread(() =>
            {
                App = new App();
                Service.OnLaunching();
                string start = XElement.Load(typeof(App).Assembly.GetManifestResourceStream("WMAppManifest.xml"))
                    .Descendants("DefaultTask").Single().Attribute("NavigationPage").Value;
                App.RootFrame.Navigate(new Uri("/" + start, UriKind.Relative));
            });
        }

        public App App { get; private set; }

        public PhoneApplicationPage Page
        {
            get { return (PhoneApplicationPage)App.RootFrame.Content; }
        }

        private PhoneApplicationService Service
        {
            get { return App.ApplicationLifetimeObjects.OfType<PhoneApplicationService>().Single(); }
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            posted.Add((d, state));
        }

        public override void OperationStarted()
        {
            Interlocked.Increment(ref operations);
        }

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref operations);
        }

        /// <summary>Runs the action as the phone's UI thread, then what is posted back until no call is under way.</summary>
        private void OnUIThread(Action action)
        {
            SynchronizationContext previous = Current;
            SetSynchronizationContext(this);
            try
            {
                action();
                while (Volatile.Read(ref operations) > 0 || posted.Count > 0)
                {
                    if (posted.TryTake(out var item, 100))
                    {
                        item.Callback(item.State);
                    }
                }
            }
            finally
            {
                SetSynchronizationContext(previous);
            }
        }

        /// <summary>Runs one command; false on quit, or when the back key leaves the app.</summary>
        public bool Execute(string line)
        {
            string[] words = line.Trim().Split(' ', 2);
            string rest = words.Length > 1 ? words[1] : "";
            bool running = true;
            try
            {
                OnUIThread(() => running = Run(words[0], rest));
            }
            catch (Exception ex)
            {
                // The session goes on whatever the app's handler does, whereas on a phone an
                // exception that the UnhandledException handler leaves unhandled ends the app.
                App.OnUnhandledException(ex);
                Console.WriteLine("[Unhandled exception] " + ex.GetBaseException().Message);
            }
            return running;
        }

        private bool Run(string command, string rest)
        {
            string[] args = rest.Split(' ', 2);
            string text = args.Length > 1 ? args[1] : "";
            switch (command)
            {
                case "tap":
                    Tap(rest);
                    break;
                case "type":
                    object box = Find(Page, args[0]);
                    if (box is AutoCompleteBox auto)
                    {
                        auto.Text = text;
                    }
                    else
                    {
                        ((TextBox)box).Text = text;
                    }
                    break;
                case "date":
                    // The picker changes the date and keeps the time of day.
                    var picker = (DatePicker)Find(Page, args[0]);
                    picker.Value = DateTime.ParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture) + (picker.Value ?? DateTime.Now).TimeOfDay;
                    break;
                case "select":
                    ((ListBox)Find(Page, args[0])).SelectedIndex = int.Parse(text);
                    break;
                case "gesture":
                case "pinch":
                    // The gesture goes to the first named element that has a listener, whereas a
                    // phone delivers it to the element under the finger.
                    GestureListener listener = Page.Names.Values.Select(e => GestureService.Listeners.TryGetValue(e, out var l) ? l : null).First(l => l != null);
                    listener.OnGesture(command == "pinch" ? "pinch" : rest, command == "pinch" ? double.Parse(rest, CultureInfo.InvariantCulture) : 0);
                    break;
                case "back":
                    if (!App.RootFrame.OnBackKey())
                    {
                        Service.OnClosing();
                        return false;
                    }
                    break;
                case "show":
                    Show(Page, "");
                    break;
                case "quit":
                    return false;
                default:
                    Console.WriteLine("[Phone] unknown command " + command);
                    break;
            }
            return true;
        }

        /// <summary>A named button or text box, or an application bar button or menu item by its text.</summary>
        private void Tap(string name)
        {
            var bar = Page.ApplicationBar;
            IEnumerable<ApplicationBarMenuItem> items = bar == null ? Enumerable.Empty<ApplicationBarMenuItem>()
                : bar.Buttons.Cast<ApplicationBarMenuItem>().Concat(bar.IsMenuEnabled ? bar.MenuItems.Cast<ApplicationBarMenuItem>() : Enumerable.Empty<ApplicationBarMenuItem>());
            object element = Find(Page, name) ?? items.FirstOrDefault(i => i.Text == name);
            if (element is Button button && button.IsEnabled)
            {
                button.OnClick();
            }
            else if (element is TextBox box)
            {
                box.OnMouseLeftButtonDown();
            }
            else if (element is ApplicationBarMenuItem item && item.IsEnabled)
            {
                item.OnClick();
            }
            else
            {
                Console.WriteLine("[Phone] nothing to tap: " + name);
            }
        }

        private static object Find(FrameworkElement scope, string name)
        {
            // What a closed pop-up holds can't be reached.
            var closed = scope.Names.Values.OfType<Popup>().Where(p => !p.IsOpen).Select(p => p.Child).OfType<FrameworkElement>();
            return scope.FindName(name) ?? scope.Names.Values.OfType<FrameworkElement>().Except(closed).Select(e => Find(e, name)).FirstOrDefault(e => e != null);
        }

        private void Show(FrameworkElement scope, string indent)
        {
            if (scope == Page)
            {
                Console.WriteLine("[" + Page.GetType().Name + "]");
                var bar = Page.ApplicationBar;
                if (bar != null)
                {
                    Console.WriteLine("app bar: " + string.Join(", ", bar.Buttons.Cast<ApplicationBarMenuItem>().Concat(bar.MenuItems.Cast<ApplicationBarMenuItem>())
                        .Select(i => i.Text + (i.IsEnabled ? "" : " (disabled)"))) + (bar.IsMenuEnabled ? "" : " (menu disabled)"));
                }
            }
            foreach (var pair in scope.Names)
            {
                string text = pair.Value switch
                {
                    TextBox box => "\"" + box.Text + "\"",
                    TextBlock block => "\"" + block.Text + "\"",
                    AutoCompleteBox auto => "\"" + auto.Text + "\" of " + string.Join(", ", auto.ItemsSource?.Cast<object>() ?? new object[0]),
                    DatePicker picker => picker.Value?.ToString("yyyy-MM-dd"),
                    Button button => "\"" + button.Content + "\"",
                    Image image => image.Source is BitmapSource bitmap ? "image " + bitmap.PixelWidth + "x" + bitmap.PixelHeight : "no image",
                    Popup popup => popup.IsOpen ? "open" : "closed",
                    CompositeTransform t => FormattableString.Invariant($"scale {t.ScaleX}x{t.ScaleY}, translate {t.TranslateX},{t.TranslateY}, rotation {t.Rotation}"),
                    _ => ""
                };
                string state = (pair.Value as UIElement)?.Visibility == Visibility.Collapsed ? " (collapsed)" : "";
                state += (pair.Value as Control)?.IsEnabled == false ? " (disabled)" : "";
                Console.WriteLine(indent + pair.Key + ": " + pair.Value.GetType().Name + " " + text + state);
                if (pair.Value is ListBox list)
                {
                    int i = 0;
                    foreach (object item in list.ItemsSource ?? new object[0])
                    {
                        Console.WriteLine(indent + "  " + i++ + ": " + item);
                    }
                }
                if (pair.Value is FrameworkElement nested && nested.Names.Count > 0)
                {
                    Show(nested, indent + "  ");
                }
            }
        }
    }
}
