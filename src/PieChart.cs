/*
 * Draws a filled pie chart with the UI Toolkit vector painter. Each entry in Values is a share out
 * of 100, drawn in dictionary order as a wedge of a 360-degree turn, starting from angle 0 around
 * the centre point (Radius, Radius). Assigning Values requests a repaint, and the
 * generateVisualContent callback redraws every wedge.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Scripting;
using UnityEngine.UIElements;

public class PieChart : VisualElement
{
    private float m_Radius = 80;

    public Dictionary<Color, float> Values
    {
        get => values;
        set
        {
            values = value;
            // Only replacing the whole dictionary triggers this repaint, and the Radius setter
            // never does, so in-place edits show only at the next repaint.
            MarkDirtyRepaint();
        }
    }

    public float Radius
    {
        get => m_Radius;
        set => m_Radius = value;
    }

    public float diameter => m_Radius * 2;

    private Dictionary<Color, float> values = new Dictionary<Color, float>();

    public PieChart()
    {
        // This single default share fills the whole circle until Values is assigned.
        values.Add(Color.green, 100);
        generateVisualContent += DrawCanvas;
    }

    private void DrawCanvas(MeshGenerationContext ctx)
    {
        var painter = ctx.painter2D;
        painter.strokeColor = Color.white;
        painter.fillColor = Color.white;

        float startAngle = 0;
        float endAngle = 0;
        foreach (var kvp in Values)
        {
            var color = kvp.Key;
            var value = kvp.Value;

            // Calculate the end angle for the current value
            endAngle += 360 * (value / 100);

            // Draw the arc for the current value
            painter.fillColor = color;
            painter.BeginPath();
            // Starting the path at the centre makes Fill close the arc into a wedge rather than a
            // chord segment.
            painter.MoveTo(new Vector2(m_Radius, m_Radius));
            painter.Arc(new Vector2(m_Radius, m_Radius), m_Radius, startAngle, endAngle);
            painter.Fill();

            // Update the start angle for the next value
            startAngle = endAngle;
        }
    }

    [Preserve]
    public new class UxmlFactory : UxmlFactory<PieChart>
    {
    }
}
