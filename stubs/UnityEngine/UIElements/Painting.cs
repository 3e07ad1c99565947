// Stand-in for Unity's API: generateVisualContent's MeshGenerationContext with a Painter2D that records
// what it is asked to draw, and the element scheduler (schedule.Execute(..).Every(ms)). Both are driven once
// a frame, after LateUpdate, through Engine.lateFrameHooks with the unscaled time.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace UnityEngine.UIElements
{
    public class MeshGenerationContext
    {
        internal MeshGenerationContext()
        {
            painter2D = new Painter2D();
        }

        public Painter2D painter2D { get; }
    }

    public enum ArcDirection { Clockwise, CounterClockwise }

    /// <summary>Records each filled or stroked path as one line, e.g. "move (80, 80) arc (80, 80) r80 0..180 fill RGBA(...)".</summary>
    public class Painter2D
    {
        internal readonly List<string> records = new List<string>();
        private readonly StringBuilder path = new StringBuilder();

        public Color strokeColor { get; set; } = Color.black;

        public Color fillColor { get; set; } = Color.white;

        public void BeginPath() => path.Clear();

        public void MoveTo(Vector2 pos) => Segment($"move {P(pos)}");

        public void Arc(Vector2 center, float radius, float startAngle, float endAngle, ArcDirection direction = ArcDirection.Clockwise) =>
            Segment($"arc {P(center)} r{F(radius)} {F(startAngle)}..{F(endAngle)}" + (direction == ArcDirection.CounterClockwise ? " ccw" : ""));

        public void Fill() => records.Add(Path() + "fill " + fillColor);

        private void Segment(string s) => path.Append(s).Append(' ');

        private string Path() => path.ToString();

        private static string F(float v) => v.ToString("0.##", CultureInfo.InvariantCulture);

        private static string P(Vector2 v) => $"({F(v.x)}, {F(v.y)})";
    }

    public interface IVisualElementScheduledItem
    {
        IVisualElementScheduledItem Every(long intervalMs);
    }

    public interface IVisualElementScheduler
    {
        IVisualElementScheduledItem Execute(Action timerUpdateEvent);
    }

    internal sealed class VisualElementScheduler : IVisualElementScheduler
    {
        private readonly VisualElement owner;

        internal VisualElementScheduler(VisualElement owner) { this.owner = owner; }

        public IVisualElementScheduledItem Execute(Action timerUpdateEvent)
        {
            var item = new ScheduledItem(owner, timerUpdateEvent);
            UIRuntime.Schedule(item);
            return item;
        }
    }

    /// <summary>Runs once at the first UI update, then every interval if one is set, while its element is on the screen.</summary>
    internal sealed class ScheduledItem : IVisualElementScheduledItem
    {
        private readonly Action action;
        private long interval;
        private double lastRun = double.NaN;

        internal ScheduledItem(VisualElement element, Action action)
        {
            this.element = element;
            this.action = action;
        }

        private readonly VisualElement element;

        internal bool done;

        public IVisualElementScheduledItem Every(long intervalMs)
        {
            interval = Math.Max(0, intervalMs);
            return this;
        }

        internal void Tick(double now)
        {
            if (done || !element.IsOnScreen) return;
            if (!double.IsNaN(lastRun) && (interval <= 0 || now + 1e-6 < lastRun + interval)) return;
            lastRun = now;
            if (interval <= 0) done = true;
            try
            {
                action?.Invoke();
            }
            catch (Exception e)
            {
                Engine.LogException(e);
            }
        }
    }

    /// <summary>The UI part of the frame: scheduled items, then repaints of elements that asked for one.</summary>
    internal static class UIRuntime
    {
        private static readonly List<ScheduledItem> items = new List<ScheduledItem>();
        private static readonly List<VisualElement> dirty = new List<VisualElement>();
        private static bool hooked;

        private static void Hook()
        {
            if (hooked) return;
            hooked = true;
            Engine.lateFrameHooks.Add(Update);
        }

        internal static void Schedule(ScheduledItem item)
        {
            Hook();
            items.Add(item);
        }

        internal static void RequestRepaint(VisualElement element)
        {
            Hook();
            if (!dirty.Contains(element)) dirty.Add(element);
        }

        internal static void Update(double nowMs)
        {
            foreach (var item in items.ToList()) item.Tick(nowMs);
            items.RemoveAll(i => i.done);
            foreach (var element in dirty.ToList())
            {
                if (!element.repaintPending || !element.IsOnScreen)
                {
                    // Drawn when it is next shown on the screen (the dump draws pending elements).
                    dirty.Remove(element);
                    continue;
                }
                if (!element.IsShown) continue;
                dirty.Remove(element);
                element.Repaint();
            }
        }
    }
}
