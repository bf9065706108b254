// Stand-in for the Windows Phone SDK's Silverlight classes (System.Windows and below): plain objects with the
// properties and events that the app and its XAML use. Nothing is drawn; what the phone shows its user is printed.
using System.Collections;
using System.Collections.Generic;
using System.Windows.Input;

namespace System.Windows
{
    public enum Visibility { Visible, Collapsed }

    public class RoutedEventArgs : EventArgs
    {
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class UIElement
    {
        public Visibility Visibility { get; set; }
    }

    public class FrameworkElement : UIElement
    {
        /// <summary>The x:Name scope of a XAML root: its named elements.</summary>
        internal readonly Dictionary<string, object> Names = new Dictionary<string, object>();

        public string Name { get; set; }

        public object FindName(string name)
        {
            return Names.TryGetValue(name, out object element) ? element : null;
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        /// <summary>
        /// Here ourException is dropped and the args have no Handled property, which Silverlight's
        /// ApplicationUnhandledExceptionEventArgs does have.
        /// </summary>
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool ourException)
        {
            ExceptionObject = ex;
        }

        public Exception ExceptionObject { get; }
    }

    public class Application
    {
        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }
        public UIElement RootVisual { get; set; }
        public Interop.SilverlightHost Host { get; } = new Interop.SilverlightHost();
        public IList ApplicationLifetimeObjects { get; } = new List<object>();
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        internal void OnUnhandledException(Exception e)
        {
            UnhandledException?.Invoke(this, new ApplicationUnhandledExceptionEventArgs(e, true));
        }

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            Xaml.Load(component, resourceLocator);
        }
    }

    public enum MessageBoxButton { OK, OKCancel }

    public enum MessageBoxResult { None = 0, OK = 1, Cancel = 2 }

    /// <summary>The message is printed; an OK/Cancel box reads the user's answer (ok or cancel) from the console.</summary>
    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, "", MessageBoxButton.OK);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            Console.WriteLine("[MessageBox] " + (caption == "" ? "" : caption + ": ") + messageBoxText);
            if (button == MessageBoxButton.OK)
            {
                return MessageBoxResult.OK;
            }
            Console.WriteLine("[MessageBox] ok or cancel?");
            return "ok".Equals(Console.ReadLine()?.Trim(), StringComparison.OrdinalIgnoreCase) ? MessageBoxResult.OK : MessageBoxResult.Cancel;
        }
    }
}

namespace System.Windows.Interop
{
    public class SilverlightHost
    {
        public Settings Settings { get; } = new Settings();
    }

    public class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }
}

namespace System.Windows.Input
{
    public class MouseButtonEventArgs : RoutedEventArgs
    {
    }

    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);
}

namespace System.Windows.Media
{
    public abstract class ImageSource
    {
    }

    public abstract class Transform
    {
    }

    public sealed class CompositeTransform : Transform
    {
        public double TranslateX { get; set; }
        public double TranslateY { get; set; }
        public double ScaleX { get; set; } = 1;
        public double ScaleY { get; set; } = 1;
        public double Rotation { get; set; }
    }
}

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
        public bool IsEnabled { get; set; } = true;
    }

    public class UserControl : Control
    {
        public UIElement Content { get; set; }
    }

    public class Panel : FrameworkElement
    {
        public List<UIElement> Children { get; } = new List<UIElement>();
    }

    public class Grid : Panel
    {
    }

    public class StackPanel : Panel
    {
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; } = "";
    }

    public class TextBox : Control
    {
        public string Text { get; set; } = "";
        public event MouseButtonEventHandler MouseLeftButtonDown;

        internal void OnMouseLeftButtonDown()
        {
            MouseLeftButtonDown?.Invoke(this, new MouseButtonEventArgs());
        }
    }

    public class Button : Control
    {
        public object Content { get; set; }
        public event RoutedEventHandler Click;

        /// <summary>
        /// Click fires here even while IsEnabled is false, whereas Silverlight never raises Click
        /// for a disabled button.
        /// </summary>
        internal void OnClick()
        {
            Click?.Invoke(this, new RoutedEventArgs());
        }
    }

    public class Image : FrameworkElement
    {
        public Media.ImageSource Source { get; set; }
        public Media.Transform RenderTransform { get; set; }
    }

    public class ProgressBar : Control
    {
    }

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public class ListBox : Control
    {
        private IEnumerable itemsSource;
        private int selectedIndex = -1;

        /// <summary>New items clear the selection.</summary>
        public IEnumerable ItemsSource
        {
            get { return itemsSource; }
            set { itemsSource = value; SelectedIndex = -1; }
        }

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                if (selectedIndex != value)
                {
                    selectedIndex = value;
                    SelectionChanged?.Invoke(this, new SelectionChangedEventArgs());
                }
            }
        }

        public event SelectionChangedEventHandler SelectionChanged;
    }
}

namespace System.Windows.Controls.Primitives
{
    public class Popup : FrameworkElement
    {
        public bool IsOpen { get; set; }
        public UIElement Child { get; set; }
    }
}

// Namespaces that the app imports and uses nothing from.
namespace System.Windows.Documents
{
    internal static class Unused
    {
    }
}

namespace System.Windows.Ink
{
    internal static class Unused
    {
    }
}

namespace System.Windows.Media.Animation
{
    internal static class Unused
    {
    }
}
