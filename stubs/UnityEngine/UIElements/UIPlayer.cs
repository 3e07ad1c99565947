// Stand-in for Unity's part of UI Toolkit that a person would do: click, slide, hover and look at the
// screen. Used by the headless player. Elements are found by name in document order (the enabled
// UIDocuments in GameObject creation order, each tree depth-first); only displayed elements count (the
// element and all its ancestors displayed and visible).
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine.UIElements
{
    internal static class UIPlayer
    {
        /// <summary>A ClickEvent on the index-th (1-based) displayed element named name. Null on success, else why not.</summary>
        internal static string Click(string name, int index)
        {
            var refusal = Find(name, index, out var element);
            if (refusal != null) return refusal;
            using (var evt = ClickEvent.GetPooled()) element.SendEvent(evt);
            return null;
        }

        /// <summary>Sets the value of the index-th displayed SliderInt named name (clamped to its range, ChangeEvent if it changes).</summary>
        internal static string Slide(string name, int index, int value)
        {
            var refusal = Find(name, index, out var element);
            if (refusal != null) return refusal;
            if (!(element is SliderInt slider)) return $"{name} is not a slider ({element.GetType().Name})";
            slider.value = value;
            return null;
        }

        /// <summary>A PointerEnterEvent (enter) or PointerLeaveEvent to the displayed element named name; it does not bubble.</summary>
        internal static string Hover(string name, bool enter) => Hover(name, 1, enter);

        internal static string Hover(string name, int index, bool enter)
        {
            var refusal = Find(name, index, out var element);
            if (refusal != null) return refusal;
            if (enter)
                using (var evt = PointerEnterEvent.GetPooled()) element.SendEvent(evt);
            else
                using (var evt = PointerLeaveEvent.GetPooled()) element.SendEvent(evt);
            return null;
        }

        /// <summary>The displayed UI of every enabled UIDocument that shows something, one line an element.</summary>
        internal static void Screen(TextWriter w)
        {
            foreach (var doc in UIDocument.InDocumentOrder())
            {
                var root = doc.BuiltRoot;
                if (root == null || !root.IsDisplayedSelf || !root.IsVisibleSelf) continue;
                var lines = new StringWriter();
                foreach (var child in root.hierarchyChildren.ToArray()) Dump(lines, child, 1);
                if (lines.GetStringBuilder().Length > 0) w.Write($"[{doc.gameObject.name}]{w.NewLine}{lines}");
            }
        }

        private static void Dump(TextWriter w, VisualElement e, int depth)
        {
            if (!e.IsDisplayedSelf || !e.IsVisibleSelf) return;
            if (e.structural)
            {
                foreach (var child in e.hierarchyChildren.ToArray()) Dump(w, child, depth);
                return;
            }
            var line = new StringBuilder();
            line.Append(' ', depth * 2).Append(e.GetType().Name);
            if (!string.IsNullOrEmpty(e.name)) line.Append('#').Append(e.name);
            if (e is TextElement text) line.Append(" \"").Append(Escape(text.text)).Append('"');
            var classes = string.Join(".", e.GetClasses());
            if (classes.Length > 0) line.Append(" .").Append(classes);
            if (!e.enabledSelf) line.Append(" (disabled)");
            if (e is SliderInt slider) line.Append(" value=").Append(slider.value);
            var image = e.style.backgroundImage;
            if (image.keyword == StyleKeyword.Undefined && (image.value.sprite != null || image.value.texture != null))
                line.Append(" bg=").Append(Path.GetFileNameWithoutExtension(image.value.ToString()));
            if (e.style.width.keyword == StyleKeyword.Undefined) line.Append(" width=").Append(e.style.width.value);
            w.WriteLine(line.ToString());
            if (e.generateVisualContent != null)
            {
                if (e.drawing == null || e.repaintPending) e.Repaint();
                foreach (var record in e.drawing) w.WriteLine(new string(' ', (depth + 1) * 2) + "draw " + record);
            }
            foreach (var child in e.hierarchyChildren.ToArray()) Dump(w, child, depth + 1);
        }

        private static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\r", "").Replace("\n", "\\n").Replace("\"", "\\\"");

        /// <summary>Finds the index-th displayed element named name; returns why not, or null.</summary>
        private static string Find(string name, int index, out VisualElement found)
        {
            found = null;
            if (index < 1) return $"no element number {index}: numbers start at 1";
            int total = 0, shown = 0;
            foreach (var doc in UIDocument.InDocumentOrder())
            {
                var root = doc.BuiltRoot;
                if (root == null) continue;
                var stack = new Stack<VisualElement>();
                stack.Push(root);
                while (stack.Count > 0)
                {
                    var e = stack.Pop();
                    for (int i = e.hierarchyChildren.Count - 1; i >= 0; i--) stack.Push(e.hierarchyChildren[i]);
                    if (e.name != name) continue;
                    total++;
                    if (!e.IsShown) continue;
                    if (++shown == index) found = e;
                }
                if (found != null) break;
            }
            if (found == null)
            {
                if (total == 0) return $"no displayed element named {name}";
                if (shown == 0) return $"{name} is not displayed";
                return $"no displayed element named {name} number {index} (only {shown} displayed)";
            }
            if (!found.enabledInHierarchy) return $"{name} is disabled";
            return null;
        }
    }
}
