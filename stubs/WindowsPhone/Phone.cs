// Stand-in for the Windows Phone SDK (Microsoft.Phone), the phone toolkit and the ad control: pages and the frame
// that navigates between them, the application bar and lifecycle, the choosers, the licence and the network.
// What a chooser asks its user is asked on the console; an empty answer cancels.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;

namespace System.Windows.Navigation
{
    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(object content, Uri uri)
        {
            Content = content;
            Uri = uri;
        }

        public object Content { get; }
        public Uri Uri { get; }
    }

    public class NavigationFailedEventArgs : EventArgs
    {
        public NavigationFailedEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }
        public bool Handled { get; set; }
    }

    public sealed class NavigationContext
    {
        public IDictionary<string, string> QueryString { get; internal set; }
    }

    public sealed class NavigationService
    {
        private readonly Microsoft.Phone.Controls.PhoneApplicationFrame frame;

        internal NavigationService(Microsoft.Phone.Controls.PhoneApplicationFrame frame)
        {
            this.frame = frame;
        }

        public bool Navigate(Uri source)
        {
            return frame.Navigate(source);
        }
    }
}

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationPage : UserControl
    {
        public NavigationContext NavigationContext { get; internal set; }
        public NavigationService NavigationService { get; internal set; }
        public ApplicationBar ApplicationBar { get; set; }
        public event EventHandler<CancelEventArgs> BackKeyPress;

        protected internal virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        internal void OnBackKeyPress(CancelEventArgs e)
        {
            BackKeyPress?.Invoke(this, e);
        }
    }

    /// <summary>
    /// Creates the page that a URI names (the page class of that name in the app), and keeps the pages behind it
    /// for the back key.
    /// </summary>
    public class PhoneApplicationFrame : Control
    {
        private readonly Stack<NavigationEventArgs> backStack = new Stack<NavigationEventArgs>();
        private NavigationEventArgs current;

        public object Content
        {
            get { return current?.Content; }
        }

        public event EventHandler<NavigationEventArgs> Navigated;
        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        /// <summary>
        /// Navigation here is synchronous: the page is built, OnNavigatedTo runs and Navigated
        /// fires before Navigate returns, whereas the phone only starts the navigation here and
        /// finishes it later.
        /// </summary>
        public bool Navigate(Uri source)
        {
            string[] parts = source.OriginalString.Split('?');
            PhoneApplicationPage page;
            try
            {
                Type type = Application.Current.GetType().Assembly.GetTypes()
                    .Single(t => t.Name == Path.GetFileNameWithoutExtension(parts[0]) && typeof(PhoneApplicationPage).IsAssignableFrom(t));
                page = (PhoneApplicationPage)Activator.CreateInstance(type);
            }
            catch (Exception ex)
            {
                var failed = new NavigationFailedEventArgs(ex);
                NavigationFailed?.Invoke(this, failed);
                if (failed.Handled)
                {
                    return false;
                }
                throw;
            }
            page.NavigationContext = new NavigationContext
            {
                QueryString = (parts.Length > 1 ? parts[1].Split('&') : new string[0]).Select(p => p.Split('='))
                    .ToDictionary(p => Uri.UnescapeDataString(p[0]), p => Uri.UnescapeDataString(p.Length > 1 ? p[1] : ""))
            };
            page.NavigationService = new NavigationService(this);
            if (current != null)
            {
                // The page being left gets no OnNavigatedFrom call and no Navigating event fires,
                // unlike the phone's frame.
                backStack.Push(current);
            }
            Show(new NavigationEventArgs(page, source));
            return true;
        }

        private void Show(NavigationEventArgs e)
        {
            current = e;
            ((PhoneApplicationPage)e.Content).OnNavigatedTo(e);
            Navigated?.Invoke(this, e);
        }

        /// <summary>The back key: unless the page cancels it, the previous page comes back; false when there is none.</summary>
        internal bool OnBackKey()
        {
            var e = new CancelEventArgs();
            ((PhoneApplicationPage)Content).OnBackKeyPress(e);
            if (!e.Cancel && backStack.Count == 0)
            {
                return false;
            }
            if (!e.Cancel)
            {
                Show(backStack.Pop());
            }
            return true;
        }
    }

    public class AutoCompleteBox : Control
    {
        public string Text { get; set; } = "";
        public IEnumerable ItemsSource { get; set; }
    }

    /// <summary>
    /// This carries no values here, unlike the toolkit's DateTimeValueChangedEventArgs, which has
    /// OldDateTime and NewDateTime.
    /// </summary>
    public class DateTimeValueChangedEventArgs : EventArgs
    {
    }

    public class DatePicker : Control
    {
        private DateTime? value = DateTime.Now;

        public DateTime? Value
        {
            get { return value; }
            set
            {
                if (this.value != value)
                {
                    this.value = value;
                    ValueChanged?.Invoke(this, new DateTimeValueChangedEventArgs());
                }
            }
        }

        public event EventHandler<DateTimeValueChangedEventArgs> ValueChanged;
    }

    public class GestureEventArgs : EventArgs
    {
    }

    public class DragStartedGestureEventArgs : GestureEventArgs
    {
    }

    public class DragDeltaGestureEventArgs : GestureEventArgs
    {
    }

    public class DragCompletedGestureEventArgs : GestureEventArgs
    {
    }

    public class PinchStartedGestureEventArgs : GestureEventArgs
    {
    }

    public class PinchGestureEventArgs : GestureEventArgs
    {
        public double DistanceRatio { get; internal set; }
    }

    public class GestureListener
    {
        public event EventHandler<GestureEventArgs> Tap;
        public event EventHandler<GestureEventArgs> DoubleTap;
        public event EventHandler<GestureEventArgs> Hold;
        public event EventHandler<DragStartedGestureEventArgs> DragStarted;
        public event EventHandler<DragDeltaGestureEventArgs> DragDelta;
        public event EventHandler<DragCompletedGestureEventArgs> DragCompleted;
        public event EventHandler<PinchStartedGestureEventArgs> PinchStarted;
        public event EventHandler<PinchGestureEventArgs> PinchDelta;
        public event EventHandler<PinchGestureEventArgs> PinchCompleted;

        /// <summary>Raises a tap, doubletap or hold; a pinch raises its start, one delta of the ratio and its end.</summary>
        internal void OnGesture(string gesture, double ratio)
        {
            var e = new PinchGestureEventArgs { DistanceRatio = ratio };
            switch (gesture)
            {
                case "tap":
                    Tap?.Invoke(this, new GestureEventArgs());
                    break;
                case "doubletap":
                    DoubleTap?.Invoke(this, new GestureEventArgs());
                    break;
                case "hold":
                    Hold?.Invoke(this, new GestureEventArgs());
                    break;
                case "pinch":
                    PinchStarted?.Invoke(this, new PinchStartedGestureEventArgs());
                    PinchDelta?.Invoke(this, e);
                    PinchCompleted?.Invoke(this, e);
                    break;
                default:
                    throw new ArgumentException("No gesture " + gesture);
            }
        }
    }

    public static class GestureService
    {
        internal static readonly ConditionalWeakTable<object, GestureListener> Listeners = new ConditionalWeakTable<object, GestureListener>();

        public static void SetGestureListener(object obj, GestureListener value)
        {
            Listeners.AddOrUpdate(obj, value);
        }
    }
}

namespace Microsoft.Phone.Shell
{
    public class ApplicationBarMenuItem
    {
        public string Text { get; set; }
        public bool IsEnabled { get; set; } = true;
        public event EventHandler Click;

        /// <summary>
        /// Click fires here even while IsEnabled is false, whereas on the phone a disabled item
        /// cannot be tapped.
        /// </summary>
        internal void OnClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
        }
    }

    public class ApplicationBarIconButton : ApplicationBarMenuItem
    {
        public Uri IconUri { get; set; }
    }

    public class ApplicationBar
    {
        /// <summary>
        /// There is no limit here, whereas the phone's application bar takes at most four icon
        /// buttons and throws on a fifth.
        /// </summary>
        public IList Buttons { get; } = new List<object>();
        public IList MenuItems { get; } = new List<object>();
        public bool IsMenuEnabled { get; set; } = true;
    }

    public sealed class LaunchingEventArgs : EventArgs
    {
    }

    public sealed class ActivatedEventArgs : EventArgs
    {
    }

    public sealed class DeactivatedEventArgs : EventArgs
    {
    }

    public sealed class ClosingEventArgs : EventArgs
    {
    }

    public class PhoneApplicationService
    {
        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ActivatedEventArgs> Activated;
        /// <summary>
        /// No code in this stub raises Activated or Deactivated, whereas the phone raises them when
        /// the app is resumed or sent to the background.
        /// </summary>
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        internal void OnLaunching()
        {
            Launching?.Invoke(this, new LaunchingEventArgs());
        }

        internal void OnClosing()
        {
            Closing?.Invoke(this, new ClosingEventArgs());
        }
    }
}

namespace Microsoft.Phone.Tasks
{
    public enum TaskResult { None, OK, Cancel }

    public class TaskEventArgs : EventArgs
    {
        public TaskResult TaskResult { get; set; }
    }

    public class PhotoResult : TaskEventArgs
    {
        public Stream ChosenPhoto { get; internal set; }
    }

    public class EmailResult : TaskEventArgs
    {
        public string Email { get; internal set; }
    }

    /// <summary>Asks on the console for what the phone's user picks; Completed fires before Show returns.</summary>
    public abstract class ChooserBase<TTaskEventArgs> where TTaskEventArgs : TaskEventArgs
    {
        public event EventHandler<TTaskEventArgs> Completed;

        internal abstract string Question { get; }

        internal abstract TTaskEventArgs Answer(string answer);

        public void Show()
        {
            Console.WriteLine(Question);
            string answer = Console.ReadLine()?.Trim();
            // Here Completed comes from inside Show, whereas on the phone Show returns at once and
            // Completed comes later, after the app is active again.
            Completed?.Invoke(this, string.IsNullOrEmpty(answer) ? Answer(null) : Answer(answer));
        }
    }

    public sealed class CameraCaptureTask : ChooserBase<PhotoResult>
    {
        internal override string Question => "[Camera] path of the photo to take (empty: cancel)";

        internal override PhotoResult Answer(string answer) => PhotoChooserTask.Photo(answer);
    }

    public sealed class PhotoChooserTask : ChooserBase<PhotoResult>
    {
        internal override string Question => "[Gallery] path of the photo to pick (empty: cancel)";

        internal override PhotoResult Answer(string answer) => Photo(answer);

        internal static PhotoResult Photo(string path)
        {
            return path == null ? new PhotoResult { TaskResult = TaskResult.Cancel }
                : new PhotoResult { TaskResult = TaskResult.OK, ChosenPhoto = new MemoryStream(File.ReadAllBytes(path)) };
        }
    }

    public sealed class EmailAddressChooserTask : ChooserBase<EmailResult>
    {
        internal override string Question => "[Contacts] e-mail address to pick (empty: cancel)";

        internal override EmailResult Answer(string answer)
        {
            return new EmailResult { TaskResult = answer == null ? TaskResult.Cancel : TaskResult.OK, Email = answer };
        }
    }

    public enum MarketplaceContentType { Applications = 1 }

    public sealed class MarketplaceDetailTask
    {
        public string ContentIdentifier { get; set; }
        public MarketplaceContentType ContentType { get; set; }

        public void Show()
        {
            Console.WriteLine("[Marketplace] opens the " + ContentType + " page of " + ContentIdentifier);
        }
    }
}

namespace Microsoft.Phone.Marketplace
{
    /// <summary>This copy is a trial (unpaid): only a test's own call may set Paid.</summary>
    public sealed class LicenseInformation
    {
        internal static bool Paid;

        public bool IsTrial()
        {
            return !Paid;
        }
    }
}

namespace Microsoft.Phone.Net.NetworkInformation
{
    public static class DeviceNetworkInformation
    {
        public static bool IsCellularDataEnabled { get; internal set; } = true;
    }
}

namespace Microsoft.Advertising.Mobile.UI
{
    /// <summary>The ad control's properties only: no ad service.</summary>
    public class AdControl : Control
    {
        public string ApplicationId { get; set; }
        public string AdUnitId { get; set; }
    }
}
