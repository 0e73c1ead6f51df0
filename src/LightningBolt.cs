using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One lightning bolt: a jagged line from start to end that fades out step by step. Made by
/// LightningController, which destroys it once IsComplete.
/// </summary>
public class LightningBolt : MonoBehaviour
{
    private LineRenderer lineRenderer;
    private List<Vector2> points = new List<Vector2>();
    private int generations;
    private float maxOffset;
    private float fadeStep;
    private float thickness;
    private Color color;

    public bool IsComplete { get; private set; }

    public void Initialize(int generations, bool firstLightning, string sortingLayer, float expansion)
    {
        lineRenderer = GetComponent<LineRenderer>();
        lineRenderer.sortingLayerName = sortingLayer;
        this.generations = generations;
        // Expansion -1..2 lets the split points stray 1 to 4 units from the straight line.
        maxOffset = 2f + expansion;
        // A normal bolt fades in 20 steps, the opening one in 50.
        fadeStep = firstLightning ? 0.02f : 0.05f;
    }

    public void ActivateBolt(Vector2 start, Vector2 end, Color color, float thickness)
    {
        this.color = color;
        this.thickness = thickness;
        IsComplete = false;

        points.Clear();
        points.Add(start);
        points.Add(end);

        // Each generation moves every segment's midpoint sideways; the stray halves each time.
        float offset = maxOffset;
        for (int g = 0; g < generations; g++)
        {
            for (int i = points.Count - 1; i > 0; i--)
            {
                Vector2 a = points[i - 1];
                Vector2 b = points[i];
                Vector2 normal = new Vector2(a.y - b.y, b.x - a.x) / Vector2.Distance(a, b);
                points.Insert(i, (a + b) / 2 + normal * Random.Range(-offset, offset));
            }
            offset /= 2;
        }
    }

    public void UpdateBolt()
    {
        color.a = Mathf.Max(color.a - fadeStep, 0f);
        IsComplete = color.a <= 0f;
    }

    public void Draw()
    {
        lineRenderer.positionCount = points.Count;
        for (int i = 0; i < points.Count; i++)
        {
            lineRenderer.SetPosition(i, points[i]);
        }
        lineRenderer.startColor = color;
        lineRenderer.endColor = color;
        lineRenderer.startWidth = thickness;
        lineRenderer.endWidth = thickness;
    }
}
