// Stand-in for Unity's API: VisualElement, a node of a real element tree (no layout, no rendering).
// The public child API (Add, Insert, indexer, Children...) works on contentContainer, which is the element
// itself except for ScrollView; parent and the internal hierarchy list are the physical tree.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UIElements
{
    public class VisualElement : CallbackEventHandler
    {
        public class UxmlFactory : UxmlFactory<VisualElement> { }

        internal readonly List<VisualElement> hierarchyChildren = new List<VisualElement>();
        private readonly List<string> classes = new List<string>();
        private readonly InlineStyle inlineStyle = new InlineStyle();
        private VisualElementScheduler scheduler;

        /// <summary>Set on the root element of an enabled UIDocument: the tree is then on the screen.</summary>
        internal UIDocument ownerDocument;

        /// <summary>Structural elements (a ScrollView's content container) are left out of the screen dump.</summary>
        internal bool structural;

        internal List<string> drawing;
        internal bool repaintPending;

        public string name { get; set; } = "";

        public object userData { get; set; }

        public string tooltip { get; set; } = "";

        public VisualElement parent { get; private set; }

        public IStyle style => inlineStyle;

        internal InlineStyle inline => inlineStyle;

        public virtual VisualElement contentContainer => this;

        public Action<MeshGenerationContext> generateVisualContent { get; set; }

        /// <summary>There is no layout: every element sits at the origin.</summary>
        public Matrix4x4 worldTransform => Matrix4x4.identity;

        public IVisualElementScheduler schedule => scheduler ??= new VisualElementScheduler(this);

        // ---- classes ---------------------------------------------------------------------------

        public IEnumerable<string> GetClasses() => classes.ToList();

        public void AddToClassList(string className)
        {
            if (!string.IsNullOrEmpty(className) && !classes.Contains(className)) classes.Add(className);
        }

        public void RemoveFromClassList(string className) => classes.Remove(className);

        public void ToggleInClassList(string className) => EnableInClassList(className, !ClassListContains(className));

        public void EnableInClassList(string className, bool enable)
        {
            if (enable) AddToClassList(className);
            else RemoveFromClassList(className);
        }

        public bool ClassListContains(string cls) => classes.Contains(cls);


        // ---- enabled ---------------------------------------------------------------------------

        public bool enabledSelf { get; private set; } = true;

        public bool enabledInHierarchy => enabledSelf && (parent == null || parent.enabledInHierarchy);

        public void SetEnabled(bool value) => enabledSelf = value;

        // ---- children --------------------------------------------------------------------------

        public int childCount => contentContainer == this ? hierarchyChildren.Count : contentContainer.childCount;

        public VisualElement this[int key] => contentContainer == this ? hierarchyChildren[key] : contentContainer[key];

        /// <summary>A snapshot of the children of the content container.</summary>
        public IEnumerable<VisualElement> Children() =>
            contentContainer == this ? hierarchyChildren.ToList() : contentContainer.Children();

        public void Add(VisualElement child)
        {
            if (child == null) throw new ArgumentNullException(nameof(child));
            var target = contentContainer;
            if (target == this) HierarchyInsert(hierarchyChildren.Count, child);
            else target.Add(child);
        }

        public void Insert(int index, VisualElement element)
        {
            if (element == null) throw new ArgumentNullException(nameof(element));
            var target = contentContainer;
            if (target == this) HierarchyInsert(index, element);
            else target.Insert(index, element);
        }

        public void Remove(VisualElement element)
        {
            var target = contentContainer;
            if (target != this)
            {
                target.Remove(element);
                return;
            }
            if (element == null || element.parent != this) throw new ArgumentException("This VisualElement is not my child");
            HierarchyRemoveAt(hierarchyChildren.IndexOf(element));
        }

        public void RemoveAt(int index)
        {
            var target = contentContainer;
            if (target == this) HierarchyRemoveAt(index);
            else target.RemoveAt(index);
        }

        public void Clear()
        {
            var target = contentContainer;
            if (target != this)
            {
                target.Clear();
                return;
            }
            while (hierarchyChildren.Count > 0) HierarchyRemoveAt(hierarchyChildren.Count - 1);
        }

        public int IndexOf(VisualElement element) =>
            contentContainer == this ? hierarchyChildren.IndexOf(element) : contentContainer.IndexOf(element);

        public void RemoveFromHierarchy()
        {
            if (parent != null) parent.HierarchyRemoveAt(parent.hierarchyChildren.IndexOf(this));
        }

        /// <summary>Moves the element to the end of its parent's children.</summary>
        public void BringToFront()
        {
            if (parent == null) return;
            parent.hierarchyChildren.Remove(this);
            parent.hierarchyChildren.Add(this);
        }

        internal void HierarchyInsert(int index, VisualElement child)
        {
            if (child == this) throw new ArgumentException("Cannot add an element to itself");
            for (var p = this; p != null; p = p.parent)
                if (p == child) throw new ArgumentException("Cannot add an ancestor as a child");
            if (child.parent == this && hierarchyChildren.IndexOf(child) < index) index--;
            child.RemoveFromHierarchy();
            if (index < 0 || index > hierarchyChildren.Count) throw new ArgumentOutOfRangeException(nameof(index));
            hierarchyChildren.Insert(index, child);
            child.parent = this;
        }

        internal void HierarchyRemoveAt(int index)
        {
            var child = hierarchyChildren[index];
            hierarchyChildren.RemoveAt(index);
            child.parent = null;
        }

        // ---- drawing ---------------------------------------------------------------------------

        /// <summary>Asks for generateVisualContent to run again at the next repaint (end of frame, or the screen dump).</summary>
        public void MarkDirtyRepaint()
        {
            repaintPending = true;
            UIRuntime.RequestRepaint(this);
        }

        internal void Repaint()
        {
            repaintPending = false;
            var ctx = new MeshGenerationContext();
            try
            {
                generateVisualContent?.Invoke(ctx);
            }
            catch (Exception e)
            {
                Engine.LogException(e);
            }
            drawing = ctx.painter2D.records;
        }

        // ---- events, display -------------------------------------------------------------------

        /// <summary>Sends the event to this element (AtTarget) and, if it bubbles, to each ancestor (BubbleUp).</summary>
        public override void SendEvent(EventBase e)
        {
            var path = new List<VisualElement> { this };
            if (e.Bubbles)
                for (var p = parent; p != null; p = p.parent) path.Add(p);
            e.target = this;
            for (int i = 0; i < path.Count; i++)
            {
                e.propagationPhase = i == 0 ? PropagationPhase.AtTarget : PropagationPhase.BubbleUp;
                e.currentTarget = path[i];
                path[i].HandleEvent(e);
            }
            e.propagationPhase = PropagationPhase.None;
            e.currentTarget = null;
        }

        /// <summary>Resolved display: the inline style if set, else the last USS class rule, else flex.</summary>
        internal bool IsDisplayedSelf
        {
            get
            {
                var d = inlineStyle.display;
                if (d.keyword == StyleKeyword.Undefined) return d.value != DisplayStyle.None;
                return StyleSheets.Lookup(classes, "display") != "none";
            }
        }

        /// <summary>Resolved visibility: the inline style if set, else the last USS class rule, else visible.</summary>
        internal bool IsVisibleSelf
        {
            get
            {
                var v = inlineStyle.visibility;
                if (v.keyword == StyleKeyword.Undefined) return v.value != Visibility.Hidden;
                return StyleSheets.Lookup(classes, "visibility") != "hidden";
            }
        }

        /// <summary>Displayed and visible, and so are all its ancestors.</summary>
        internal bool IsShown
        {
            get
            {
                for (var e = this; e != null; e = e.parent)
                    if (!e.IsDisplayedSelf || !e.IsVisibleSelf) return false;
                return true;
            }
        }

        internal VisualElement Root
        {
            get
            {
                var e = this;
                while (e.parent != null) e = e.parent;
                return e;
            }
        }

        /// <summary>Whether the element is in the tree of an enabled UIDocument (Unity: attached to a panel).</summary>
        internal bool IsOnScreen
        {
            get
            {
                var doc = Root.ownerDocument;
                return !ReferenceEquals(doc, null) && UIDocument.enabledDocuments.Contains(doc);
            }
        }

        public override string ToString() => string.IsNullOrEmpty(name) ? GetType().Name : $"{GetType().Name} {name}";
    }

    /// <summary>The base of the nested UxmlFactory classes of custom elements; the UXML loader makes elements with their parameterless constructor.</summary>
    public class UxmlFactory<TCreatedType> where TCreatedType : VisualElement, new()
    {
        public virtual VisualElement Create() => new TCreatedType();
    }

    public static class UQueryExtensions
    {
        /// <summary>The first element of type T (and name, if given) among e and its descendants, depth-first.</summary>
        public static T Q<T>(this VisualElement e, string name = null, string className = null) where T : VisualElement
        {
            if (e == null) throw new ArgumentNullException(nameof(e));
            if (e is T t && (string.IsNullOrEmpty(name) || e.name == name) && (string.IsNullOrEmpty(className) || e.ClassListContains(className))) return t;
            foreach (var child in e.hierarchyChildren)
            {
                var found = child.Q<T>(name, className);
                if (found != null) return found;
            }
            return null;
        }

        public static VisualElement Q(this VisualElement e, string name = null, string className = null) => e.Q<VisualElement>(name, className);
    }
}
