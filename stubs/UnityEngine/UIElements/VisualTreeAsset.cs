// Stand-in for Unity's API: VisualTreeAsset, loaded from a UXML file of the build output's asset folder,
// and the USS class rules (display / visibility) of the style sheets the UXML files name.
//
// UXML: tags with any prefix. VisualElement, Label, Button, ScrollView, SliderInt, TemplateContainer and
// TextElement are the stand-in's; <Template name src> declares a template, <Instance template name> inserts
// a TemplateContainer holding a copy of it, <Style src> loads a USS file; any other tag is the type of that
// name (simple or full) deriving from VisualElement in the loaded assemblies, made with its parameterless
// constructor. Attributes: name, class, text, tooltip, enabled, style (display, visibility),
// low-value / high-value / value (SliderInt). Child tags become children (Add, so a ScrollView's go into its
// content container). A src is relative to the including file's folder; "/Assets/..." and
// "project://database/Assets/..." are from the asset root (AppContext.BaseDirectory).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace UnityEngine.UIElements
{
    public class VisualTreeAsset : ScriptableObject
    {
        /// <summary>Where asset keys such as "Assets/UI/HUD.uxml" are found.</summary>
        internal static string assetRoot = AppContext.BaseDirectory;

        private static readonly Dictionary<string, VisualTreeAsset> cache = new Dictionary<string, VisualTreeAsset>(StringComparer.Ordinal);

        internal string path;
        private XElement document;
        private readonly Dictionary<string, string> templates = new Dictionary<string, string>();

        /// <summary>The asset at a path relative to the asset root (e.g. "Assets/UI/HUD.uxml"), loaded once.</summary>
        internal static VisualTreeAsset Load(string assetPath)
        {
            if (string.IsNullOrEmpty(assetPath)) throw new ArgumentException("empty UXML path");
            return LoadFile(Path.GetFullPath(Path.Combine(assetRoot, assetPath.TrimStart('/', '\\'))));
        }

        internal static VisualTreeAsset LoadFile(string fullPath)
        {
            fullPath = Path.GetFullPath(fullPath);
            if (cache.TryGetValue(fullPath, out var cached)) return cached;
            if (!File.Exists(fullPath)) throw new FileNotFoundException($"UXML file not found: {fullPath}", fullPath);
            XDocument xml;
            try
            {
                xml = XDocument.Load(fullPath);
            }
            catch (System.Xml.XmlException e)
            {
                throw new InvalidDataException($"UXML file {fullPath}: {e.Message}", e);
            }
            var asset = new VisualTreeAsset { path = fullPath, document = xml.Root, name = Path.GetFileNameWithoutExtension(fullPath) };
            string folder = Path.GetDirectoryName(fullPath);
            foreach (var el in xml.Root.DescendantsAndSelf())
            {
                switch (el.Name.LocalName)
                {
                    case "Template":
                        string tName = (string)el.Attribute("name"), src = (string)el.Attribute("src") ?? (string)el.Attribute("path");
                        if (tName == null || src == null) throw new InvalidDataException($"UXML file {fullPath}: Template needs name and src");
                        asset.templates[tName] = ResolveSource(folder, src);
                        break;
                    case "Style":
                        var uss = (string)el.Attribute("src") ?? (string)el.Attribute("path");
                        // The sheet's rules go into one list that every element consults once any
                        // file has loaded it, whereas in Unity a Style sheet applies only to the
                        // element that holds it and that element's descendants.
                        if (uss != null) StyleSheets.LoadFile(ResolveSource(folder, uss));
                        break;
                }
            }
            cache[fullPath] = asset;
            return asset;
        }

        /// <summary>A src attribute as a full path: relative to the including folder, or from the asset root.</summary>
        internal static string ResolveSource(string folder, string src)
        {
            src = Uri.UnescapeDataString(src.Trim());
            int cut = src.IndexOfAny(new[] { '?', '#' });
            if (cut >= 0) src = src.Substring(0, cut);
            const string project = "project://database/";
            if (src.StartsWith(project, StringComparison.OrdinalIgnoreCase)) return Path.GetFullPath(Path.Combine(assetRoot, src.Substring(project.Length)));
            if (src.StartsWith("/")) return Path.GetFullPath(Path.Combine(assetRoot, src.TrimStart('/')));
            var relative = Path.GetFullPath(Path.Combine(folder, src));
            if (!File.Exists(relative) && src.StartsWith("Assets/", StringComparison.Ordinal))
            {
                var fromRoot = Path.GetFullPath(Path.Combine(assetRoot, src));
                if (File.Exists(fromRoot)) return fromRoot;
            }
            return relative;
        }

        /// <summary>A TemplateContainer holding a fresh copy of the tree.</summary>
        public TemplateContainer Instantiate()
        {
            var container = new TemplateContainer(name);
            CloneTree(container);
            return container;
        }

        /// <summary>Adds a fresh copy of the tree's top elements to target.</summary>
        public void CloneTree(VisualElement target)
        {
            if (target == null) throw new ArgumentNullException(nameof(target));
            if (document == null) return;
            foreach (var child in document.Elements())
            {
                var element = Build(child);
                if (element != null) target.Add(element);
            }
        }

        private static readonly HashSet<string> declarations = new HashSet<string> { "Template", "Style", "AttributeOverrides" };

        private VisualElement Build(XElement xml)
        {
            string tag = xml.Name.LocalName;
            if (declarations.Contains(tag)) return null;
            VisualElement element;
            string templateName = (string)xml.Attribute("template");
            if (tag == "Instance" || (tag == "TemplateContainer" && templateName != null))
            {
                if (templateName == null || !templates.TryGetValue(templateName, out var templatePath))
                    throw new InvalidDataException($"UXML file {path}: Instance of undeclared template '{templateName}'");
                var template = LoadFile(templatePath);
                element = new TemplateContainer(template.name);
                template.CloneTree(element);
            }
            else
            {
                element = Create(ElementTypes.Find(tag) ?? throw new InvalidDataException($"UXML file {path}: no VisualElement type named '{tag}'"));
            }
            ApplyAttributes(element, xml);
            foreach (var child in xml.Elements())
            {
                var built = Build(child);
                if (built != null) element.Add(built);
            }
            return element;
        }

        private VisualElement Create(Type type)
        {
            try
            {
                return (VisualElement)Activator.CreateInstance(type);
            }
            catch (TargetInvocationException e)
            {
                var inner = e.InnerException ?? e;
                throw new InvalidOperationException($"UXML file {path}: constructing {type.Name} failed: {inner.GetType().Name}: {inner.Message}", inner);
            }
        }

        private void ApplyAttributes(VisualElement element, XElement xml)
        {
            string low = null, high = null, value = null;
            foreach (var attribute in xml.Attributes())
            {
                if (attribute.IsNamespaceDeclaration) continue;
                string v = attribute.Value;
                switch (attribute.Name.LocalName)
                {
                    case "name": element.name = v; break;
                    case "class":
                        foreach (var c in v.Split(new[] { ' ', '\t', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries)) element.AddToClassList(c);
                        break;
                    case "text":
                        if (element is TextElement text) text.text = v;
                        break;
                    case "tooltip": element.tooltip = v; break;
                    case "enabled":
                        if (bool.TryParse(v, out var enabled)) element.SetEnabled(enabled);
                        break;
                    case "style": ApplyInlineStyle(element, v); break;
                    case "low-value": low = v; break;
                    case "high-value": high = v; break;
                    case "value": value = v; break;
                }
            }
            if (element is SliderInt slider)
            {
                if (low != null) slider.lowValue = ParseInt(low);
                if (high != null) slider.highValue = ParseInt(high);
                if (value != null) slider.SetValueWithoutNotify(ParseInt(value));
            }
        }

        private int ParseInt(string s)
        {
            if (float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var f)) return (int)Math.Round(f);
            throw new InvalidDataException($"UXML file {path}: '{s}' is not a number");
        }

        /// <summary>
        /// Only display and visibility are taken from the inline style attribute and any other
        /// property is dropped, whereas Unity applies every USS property written inline.
        /// </summary>
        private static void ApplyInlineStyle(VisualElement element, string css)
        {
            foreach (var (property, value) in StyleSheets.Declarations(css))
            {
                if (property == "display" && value == "none") element.style.display = DisplayStyle.None;
                else if (property == "display" && value == "flex") element.style.display = DisplayStyle.Flex;
                else if (property == "visibility" && value == "hidden") element.style.visibility = Visibility.Hidden;
                else if (property == "visibility" && value == "visible") element.style.visibility = Visibility.Visible;
            }
        }
    }

    /// <summary>Finds the element type of a UXML tag: the stand-in's controls, else a type of that name deriving from VisualElement.</summary>
    internal static class ElementTypes
    {
        private static readonly Dictionary<string, Type> cache = new Dictionary<string, Type>
        {
            ["VisualElement"] = typeof(VisualElement),
            ["TextElement"] = typeof(TextElement),
            ["Label"] = typeof(Label),
            ["Button"] = typeof(Button),
            ["ScrollView"] = typeof(ScrollView),
            ["SliderInt"] = typeof(SliderInt),
            ["TemplateContainer"] = typeof(TemplateContainer),
        };

        internal static Type Find(string tag)
        {
            if (cache.TryGetValue(tag, out var type)) return type;
            type = Search(tag, AppDomain.CurrentDomain.GetAssemblies());
            if (type == null)
            {
                // The game's assembly may not be loaded yet: load what the program references, then look again.
                var entry = Assembly.GetEntryAssembly();
                if (entry != null)
                    foreach (var name in entry.GetReferencedAssemblies())
                        try { Assembly.Load(name); } catch (Exception) { /* not loadable: skip */ }
                type = Search(tag, AppDomain.CurrentDomain.GetAssemblies());
            }
            if (type == null && tag.Contains('.') && cache.TryGetValue(tag.Substring(tag.LastIndexOf('.') + 1), out var builtin)
                && builtin.FullName == tag) type = builtin;
            if (type != null) cache[tag] = type;
            return type;
        }

        private static Type Search(string tag, Assembly[] assemblies)
        {
            Type bySimpleName = null;
            foreach (var assembly in assemblies)
            {
                if (assembly.IsDynamic) continue;
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                foreach (var t in types)
                {
                    if (t.IsAbstract || t.IsGenericTypeDefinition || !typeof(VisualElement).IsAssignableFrom(t)) continue;
                    if (t.GetConstructor(Type.EmptyTypes) == null) continue;
                    if (t.FullName == tag) return t;
                    if (bySimpleName == null && t.Name == tag) bySimpleName = t;
                }
            }
            return bySimpleName;
        }
    }

    /// <summary>The USS rules of every loaded style sheet: single-class selectors setting display or visibility.</summary>
    internal static class StyleSheets
    {
        private static readonly HashSet<string> loaded = new HashSet<string>(StringComparer.Ordinal);
        private static readonly List<(string className, string property, string value)> rules = new List<(string, string, string)>();
        private static readonly Regex ruleRegex = new Regex(@"([^{}]+)\{([^{}]*)\}", RegexOptions.Compiled);
        private static readonly Regex classSelector = new Regex(@"^\.([A-Za-z_\-][A-Za-z0-9_\-]*)$", RegexOptions.Compiled);

        internal static void LoadFile(string fullPath)
        {
            if (!loaded.Add(fullPath)) return;
            if (!File.Exists(fullPath)) throw new FileNotFoundException($"USS file not found: {fullPath}", fullPath);
            Load(File.ReadAllText(fullPath));
        }

        internal static void Load(string uss)
        {
            uss = Regex.Replace(uss, @"/\*.*?\*/", "", RegexOptions.Singleline);
            foreach (Match m in ruleRegex.Matches(uss))
            {
                var classNames = new List<string>();
                foreach (var selector in m.Groups[1].Value.Split(','))
                {
                    var sm = classSelector.Match(selector.Trim());
                    if (sm.Success) classNames.Add(sm.Groups[1].Value);
                }
                // Rules whose selectors are not all of the single-class form, such as type, name,
                // descendant or pseudo-class selectors, are skipped entirely here; Unity's USS
                // matches all of those.
                if (classNames.Count == 0) continue;
                foreach (var (property, value) in Declarations(m.Groups[2].Value))
                {
                    // Only display and visibility declarations are kept, so a class rule setting
                    // any other property has no effect in this stub, unlike Unity.
                    if (property != "display" && property != "visibility") continue;
                    foreach (var c in classNames) rules.Add((c, property, value));
                }
            }
        }

        internal static IEnumerable<(string property, string value)> Declarations(string css)
        {
            foreach (var declaration in css.Split(';'))
            {
                int colon = declaration.IndexOf(':');
                if (colon < 0) continue;
                var value = declaration.Substring(colon + 1).Replace("!important", "").Trim().ToLowerInvariant();
                yield return (declaration.Substring(0, colon).Trim().ToLowerInvariant(), value);
            }
        }

        /// <summary>The value the last rule for one of these classes gives the property, or null.</summary>
        internal static string Lookup(List<string> classes, string property)
        {
            if (classes.Count == 0) return null;
            // The last matching rule in load order wins, with no specificity ranking because only
            // single-class selectors are stored, and Unity resolves by specificity before source
            // order.
            for (int i = rules.Count - 1; i >= 0; i--)
                if (rules[i].property == property && classes.Contains(rules[i].className)) return rules[i].value;
            return null;
        }
    }
}
