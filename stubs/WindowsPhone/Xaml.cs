// Stand-in for the phone's XAML reader (Application.LoadComponent): builds the element tree of a XAML file that
// is embedded in the app, out of the stand-in types.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace System.Windows
{
    internal static class Xaml
    {
        private const string X = "http://schemas.microsoft.com/winfx/2006/xaml";
        private static readonly string[] DefaultNamespaces = { "System.Windows", "System.Windows.Controls", "System.Windows.Controls.Primitives", "System.Windows.Media" };
        private static readonly string[] ContentProperties = { "Children", "Buttons", "Child", "Content" };

        internal static void Load(object component, Uri resourceLocator)
        {
            string path = resourceLocator.OriginalString;
            using (Stream stream = component.GetType().Assembly.GetManifestResourceStream(path.Substring(path.IndexOf("component/") + "component/".Length)))
            {
                Fill(component, XElement.Load(stream), component);
            }
        }

        /// <summary>
        /// Sets the element's attributes on target (events go to root's method of that name; theme values and
        /// attributes with no such property are skipped), then adds its children and property elements.
        /// </summary>
        private static void Fill(object target, XElement element, object root)
        {
            // Attached-property attributes such as Grid.Row and markup extensions such as
            // {StaticResource} or {Binding} are dropped here, whereas the phone's XAML reader
            // applies them.
            foreach (XAttribute attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration && !a.Name.LocalName.Contains('.') && !a.Value.StartsWith("{")))
            {
                string name = attribute.Name.LocalName;
                if (attribute.Name.NamespaceName == X)
                {
                    if (name == "Name")
                    {
                        if (target is FrameworkElement framework)
                        {
                            framework.Name = attribute.Value;
                        }
                        ((FrameworkElement)root).Names[attribute.Value] = target;
                    }
                    continue;
                }
                EventInfo handler = target.GetType().GetEvent(name);
                PropertyInfo property = target.GetType().GetProperty(name);
                if (handler != null)
                {
                    MethodInfo method = root.GetType().GetMethod(attribute.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    handler.AddEventHandler(target, Delegate.CreateDelegate(handler.EventHandlerType, root, method));
                }
                else if (property != null && property.CanWrite)
                {
                    // An attribute that matches no event or writable property is skipped silently
                    // here, whereas the phone's reader throws a XamlParseException.
                    property.SetValue(target, Convert(attribute.Value, property.PropertyType));
                }
            }
            foreach (XElement child in element.Elements())
            {
                string local = child.Name.LocalName;
                int dot = local.IndexOf('.');
                if (dot < 0)
                {
                    // The content property is the first name from the fixed list that the type
                    // has, not the one set by the type's ContentPropertyAttribute as in
                    // Silverlight.
                    PropertyInfo content = ContentProperties.Select(p => target.GetType().GetProperty(p)).First(p => p != null);
                    Set(target, content, Create(child, root));
                    continue;
                }
                PropertyInfo property = target.GetType().GetProperty(local.Substring(dot + 1));
                // An attached property, such as GestureService.GestureListener, goes through its owner's setter.
                MethodInfo attached = property == null ? TypeOf(child.Name.NamespaceName, local.Substring(0, dot))?.GetMethod("Set" + local.Substring(dot + 1)) : null;
                if (property == null && attached == null)
                {
                    continue;
                }
                foreach (XElement value in child.Elements())
                {
                    if (attached != null)
                    {
                        attached.Invoke(null, new[] { target, Create(value, root) });
                    }
                    else
                    {
                        Set(target, property, Create(value, root));
                    }
                }
            }
        }

        private static void Set(object target, PropertyInfo property, object value)
        {
            if (!property.CanWrite && property.GetValue(target) is IList list)
            {
                list.Add(value);
            }
            else
            {
                property.SetValue(target, value);
            }
        }

        private static object Create(XElement element, object root)
        {
            Type type = TypeOf(element.Name.NamespaceName, element.Name.LocalName) ?? throw new InvalidOperationException("No type for the XAML element " + element.Name);
            object created = Activator.CreateInstance(type);
            Fill(created, element, root);
            return created;
        }

        private static Type TypeOf(string xmlNamespace, string name)
        {
            IEnumerable<string> namespaces = xmlNamespace.StartsWith("clr-namespace:") ? new[] { xmlNamespace.Substring("clr-namespace:".Length).Split(';')[0] } : DefaultNamespaces;
            return namespaces.SelectMany(n => AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(n + "." + name))).FirstOrDefault(t => t != null);
        }

        private static object Convert(string value, Type type)
        {
            if (type.IsEnum)
            {
                return Enum.Parse(type, value);
            }
            if (type == typeof(Uri))
            {
                return new Uri(value, UriKind.RelativeOrAbsolute);
            }
            return type == typeof(object) ? value : System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
