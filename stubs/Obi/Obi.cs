// Stand-in for Obi Rope (namespace Obi): solvers, ropes, blueprints and attachments hold what is set; nothing is simulated.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Obi
{
    public static class ObiUtils
    {
        public const int CollideWithEverything = 0x0000ffff;

        /// <summary>Collision filter: the mask in the high 16 bits, the category as one bit in the low 16.</summary>
        public static int MakeFilter(int mask, int category) => (mask << 16) | (1 << category);
    }

    public class ObiSolver : MonoBehaviour
    {
    }

    /// <summary>Steps the solvers in its list (here it only holds them).</summary>
    public class ObiUpdater : MonoBehaviour
    {
        public List<ObiSolver> solvers = new List<ObiSolver>();
    }

    public class ObiParticleGroup : ScriptableObject
    {
    }

    /// <summary>The rope's control points, in the order added.</summary>
    [Serializable]
    public class ObiPath
    {
        internal List<Vector3> positions = new List<Vector3>();
        internal List<string> names = new List<string>();

        public int AddControlPoint(Vector3 position, Vector3 inTangentVector, Vector3 outTangentVector, Vector3 normal,
            float mass, float rotationalMass, float thickness, int filter, Color color, string name)
        {
            positions.Add(position);
            names.Add(name);
            return positions.Count - 1;
        }

        public void FlushEvents()
        {
        }
    }

    public class ObiRopeBlueprint : ScriptableObject
    {
        public ObiPath path = new ObiPath();
        public int pooledParticles = 100;
        public List<ObiParticleGroup> groups = new List<ObiParticleGroup>();

        /// <summary>Builds one particle group per control point, named after it.</summary>
        public void GenerateImmediate()
        {
            groups.Clear();
            foreach (string n in path.names)
            {
                ObiParticleGroup g = CreateInstance<ObiParticleGroup>();
                g.name = n;
                groups.Add(g);
            }
        }
    }

    public class ObiRopeSection : ScriptableObject
    {
    }

    public class ObiRope : MonoBehaviour
    {
        public ObiRopeBlueprint ropeBlueprint;
        public float stretchingScale = 1f;
    }

    public class ObiRopeCursor : MonoBehaviour
    {
    }

    public class ObiParticleAttachment : MonoBehaviour
    {
        public Transform target;
        public ObiParticleGroup particleGroup;
    }

    public class ObiRopeExtrudedRenderer : MonoBehaviour
    {
        public ObiRopeSection section;
    }
}
