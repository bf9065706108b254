// Stand-in for the Windows Phone SDK's XAML build step: for each .xaml with an x:Class, a partial class with an
// internal field per x:Name, typed by its element, and InitializeComponent(), which loads the XAML through
// Application.LoadComponent and fills the fields by FindName.
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Microsoft.CodeAnalysis;

namespace XamlGenerator
{
    [Generator]
    public class XamlGenerator : IIncrementalGenerator
    {
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        private static readonly string[] DefaultNamespaces = { "System.Windows", "System.Windows.Controls", "System.Windows.Controls.Primitives", "System.Windows.Media" };

        public void Initialize(IncrementalGeneratorInitializationContext context)
        {
            var files = context.AdditionalTextsProvider.Where(f => f.Path.EndsWith(".xaml")).Combine(context.CompilationProvider);
            context.RegisterSourceOutput(files, (output, pair) =>
            {
                XElement root = XElement.Parse(pair.Left.GetText().ToString());
                string fullName = (string)root.Attribute(X + "Class");
                if (fullName == null)
                {
                    return;
                }
                // Only the file name is kept, so a page in a folder gets
                // /Assembly;component/Page.xaml, whereas the SDK's build puts the folder path into
                // that URI.
                string file = pair.Left.Path.Replace('\\', '/').Split('/').Last();
                var named = root.Descendants().Where(e => e.Attribute(X + "Name") != null)
                    .Select(e => (Name: (string)e.Attribute(X + "Name"), Type: TypeOf(e, pair.Right))).ToList();
                int dot = fullName.LastIndexOf('.');
                var code = new StringBuilder();
                code.Append("namespace ").Append(fullName.Substring(0, dot)).Append("\n{\n    partial class ").Append(fullName.Substring(dot + 1)).Append("\n    {\n");
                foreach (var element in named)
                {
                    code.Append($"        internal {element.Type} {element.Name};\n");
                }
                code.Append("        private bool _contentLoaded;\n\n        public void InitializeComponent()\n        {\n");
                code.Append("            if (_contentLoaded)\n                return;\n            _contentLoaded = true;\n");
                code.Append($"            global::System.Windows.Application.LoadComponent(this, new global::System.Uri(\"/{pair.Right.AssemblyName};component/{file}\", global::System.UriKind.Relative));\n");
                foreach (var element in named)
                {
                    code.Append($"            this.{element.Name} = ({element.Type})this.FindName(\"{element.Name}\");\n");
                }
                code.Append("        }\n    }\n}\n");
                output.AddSource(file + ".g.cs", code.ToString());
            });
        }

        private static string TypeOf(XElement element, Compilation compilation)
        {
            string ns = element.Name.NamespaceName;
            var namespaces = ns.StartsWith("clr-namespace:") ? new[] { ns.Substring("clr-namespace:".Length).Split(';')[0] } : DefaultNamespaces;
            INamedTypeSymbol type = namespaces.Select(n => compilation.GetTypeByMetadataName(n + "." + element.Name.LocalName)).FirstOrDefault(t => t != null);
            // An element whose type is not found gives an object field here, whereas the SDK's
            // build fails on an unknown tag.
            return type == null ? "object" : "global::" + type.ToDisplayString();
        }
    }
}
