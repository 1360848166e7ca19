/*
 * Builds an Obi rope blueprint in code as a vertical chain of control points hanging down from the
 * origin, then generates its particles immediately and flushes path events before returning it.
 */
using System;
using Obi;
using UnityEngine;

public static class ObiBlueprintGenerator
{
    /// <summary>
    /// Creates an in-memory rope blueprint with points + 1 control points running straight down and
    /// evenly spaced over spaceBeetweenPoints, and returns it (null below two points).
    /// </summary>
    public static ObiRopeBlueprint GenerateObiRope(int points, float thickness, float spaceBeetweenPoints)
    {
        if (points < 2)
        {
            Debug.LogError("Rope line Must have more than two points");
            return null;
        }
        ObiRopeBlueprint instance = ScriptableObject.CreateInstance<ObiRopeBlueprint>();
        string fileName = $"Assets/Blueprints/ObiRopeBlueprint_{DateTime.Now:yyyyMMdd_HHmmss}.asset";
        // The filter collides with every category and puts the rope's particles in category 0.
        int particleMask = ObiUtils.MakeFilter(ObiUtils.CollideWithEverything, 0);

        // Spacing divides the total length by the point count; e.g. 10 points over 2 units gives
        // 0.2, so points run from y 0 to y −2.
        var spaceBeetweenEachPoint = spaceBeetweenPoints / points;
        for (int i = 0; i <= points; i++)
        {
            int next = Mathf.Clamp(i + 1, 0, points);
            string name = $"p{i}";
            if (i == 0) name = "start";
            if (i == points) name = "end";
            var position = new Vector3(0, i * -spaceBeetweenEachPoint, 0);

            Vector3 nextPos = new Vector3(0, next * -spaceBeetweenEachPoint, 0);

            var vector = (nextPos - position).normalized / spaceBeetweenEachPoint;

            // Each point gets zero tangents, a downward normal, fixed small masses, and the given
            // thickness and collision filter.
            instance.path.AddControlPoint(position,
                Vector3.zero,
                Vector3.zero,
                Vector3.down,
                0.001f,
                0.01f,
                thickness,
                particleMask,
                Color.white,
                name);

        }
        instance.pooledParticles = 200;
        instance.GenerateImmediate();
        instance.path.FlushEvents();
        return instance;
    }
}
