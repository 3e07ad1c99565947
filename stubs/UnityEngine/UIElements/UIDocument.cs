// Stand-in for Unity's API: UIDocument, a component whose rootVisualElement is built from its
// VisualTreeAsset when it is enabled (or on first access while enabled). Disabling it takes its tree off the
// screen; enabling it again builds a fresh tree, as in Unity.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UIElements
{
    public class UIDocument : MonoBehaviour
    {
        /// <summary>The documents whose OnEnable has run and OnDisable not since: their trees are on the screen.</summary>
        internal static readonly List<UIDocument> enabledDocuments = new List<UIDocument>();

        /// <summary>The UXML the document shows (set by the scene builder, like Unity's inspector).</summary>
        public VisualTreeAsset visualTreeAsset;

        private TemplateContainer m_Root;

        /// <summary>The document's tree; null while the document is disabled and was never built.</summary>
        public VisualElement rootVisualElement
        {
            get
            {
                if (m_Root == null && enabled && gameObject.activeInHierarchy) Build();
                return m_Root;
            }
        }

        private void OnEnable()
        {
            if (m_Root == null) Build();
            if (!enabledDocuments.Contains(this)) enabledDocuments.Add(this);
        }

        private void OnDisable()
        {
            enabledDocuments.Remove(this);
            if (m_Root == null) return;
            m_Root.ownerDocument = null;
            m_Root = null;
        }

        private void Build()
        {
            m_Root = new TemplateContainer(visualTreeAsset != null ? visualTreeAsset.name : null) { name = gameObject.name + "-container" };
            m_Root.ownerDocument = this;
            if (visualTreeAsset != null) visualTreeAsset.CloneTree(m_Root);
        }

        /// <summary>The tree if it is built, without building it.</summary>
        internal VisualElement BuiltRoot => m_Root;

        /// <summary>The enabled documents in the order their GameObjects were created (then component order).</summary>
        internal static List<UIDocument> InDocumentOrder()
        {
            var order = new Dictionary<GameObject, int>();
            int i = 0;
            foreach (var go in Engine.SceneObjects()) order[go] = i++;
            return enabledDocuments
                .Where(d => d != null && d.m_Root != null && order.ContainsKey(d.gameObject))
                .OrderBy(d => order[d.gameObject])
                .ThenBy(d => d.gameObject.components.IndexOf(d))
                .ToList();
        }
    }
}
