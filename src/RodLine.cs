/*
 * Builds the fishing line through a list of transforms, either as a LineRenderer that LateUpdate
 * keeps on the points, or as an Obi rope generated from them. The line renderer path reuses or
 * adds the component and stores the points; the Obi path places this object midway between the
 * first and last point, builds a blueprint with one control point per transform, and pins each
 * particle group to its transform with an attachment.
 */
using UFS3;
using UnityEngine;
using UnityEngine.Rendering.HighDefinition;

public class RodLine : MonoBehaviour
{
    private Obi.ObiRope obiRope;
    private LineRenderer lineRenderer;
    Transform[] points;

    public void GenerateLineRendererRope(Transform[] points, float thickness)
    {
        // Fewer than two points logs an error and leaves the line unchanged.
        if (points.Length < 2)
        {
            Debug.LogError("LineRenderer requires at least two points.");
            return;
        }

        this.points = points;

        if (lineRenderer == null)
        {
            lineRenderer = gameObject.GetComponent<LineRenderer>();
            if (lineRenderer == null)
            {
                lineRenderer = gameObject.AddComponent<LineRenderer>();
            }
        }

// Set the number of points in the LineRenderer
        lineRenderer.positionCount = points.Length;
        lineRenderer.startWidth = thickness;
        lineRenderer.endWidth = thickness;

// Update the LineRenderer's points with the given points
        for (int i = 0; i < points.Length; i++)
        {
            lineRenderer.SetPosition(i, points[i].position);
        }
    }

    void LateUpdate()
    {
        if (lineRenderer == null)
        {
            return;
        }

        // Uses the points stored by GenerateLineRendererRope; destroyed transforms are skipped and
        // keep their last position.
        for (int i = 0; i < this.points.Length; i++)
        {
            Transform point = this.points[i];
            if (point)
            {
                lineRenderer.SetPosition(i, point.position);
            }
        }
    }

    public void GenerateObiRope(Transform[] points, float thickness)
    {
        if (points.Length < 2)
        {
            Debug.LogError("Rope line Must have more than two points");
            return;
        }

        obiRope = GetComponent<Obi.ObiRope>();

        var rodTip = points[0];
        var guideTarget = points[points.Length - 1];
        // Sets the local frame: origin at the midpoint, local X from the rod tip toward the last
        // point, so control points are placed relative to the rope itself.
        transform.position = Vector3.Lerp(rodTip.position, guideTarget.position, 0.5f);
        transform.rotation = Quaternion.FromToRotation(Vector3.right, guideTarget.position - rodTip.position);
        Obi.ObiRopeBlueprint blueprint = ScriptableObject.CreateInstance<Obi.ObiRopeBlueprint>();
        int group = Obi.ObiUtils.MakeFilter(Obi.ObiUtils.CollideWithEverything, 0);

        for (int i = 0; i < points.Length; ++i)
        {
            // Index of the next point, clamped, so for the last point current is the point itself
            // and its direction is the zero vector.
            var current = points[Mathf.Clamp(i+1,0,points.Length-1)];

            Vector3 pos = transform.InverseTransformPoint(points[i].position);
            var direction = (transform.InverseTransformPoint(current.position) - pos).normalized;

            blueprint.path.AddControlPoint(pos, -direction, direction, Vector3.up, 0.001f, 0.01f, thickness, group,
                Color.white, points[i].name);
        }

        blueprint.path.FlushEvents();

// generate the particle representation of the rope (wait until done).
        blueprint.GenerateImmediate();

        var extrudedRenderer = gameObject.AddComponent<Obi.ObiRopeExtrudedRenderer>();
        for (int i = 0; i < points.Length; ++i)
        {
            // One attachment per point pairs group i with points[i], relying on the blueprint
            // having one group per control point.
            var attach = gameObject.AddComponent<Obi.ObiParticleAttachment>();
            attach.target = points[i];
            attach.particleGroup = blueprint.groups[i];
        }

        // Loaded by name from a Resources folder.
        extrudedRenderer.section = Resources.Load<Obi.ObiRopeSection>("DefaultRopeSection");
        obiRope.ropeBlueprint = blueprint;
    }
}
