// Stand-in for Triangle.NET: the type names that the game's TriangleNet interface file refers to; no meshing.
namespace TriangleNet
{
    public class Configuration { }
}

namespace TriangleNet.Geometry
{
    public class Point { }
    public class Vertex : Point { }
    public class Rectangle { }
    public class Contour { }
    public class RegionPointer { }
    public class Edge { }
    public interface ITriangle { }
}

namespace TriangleNet.Topology
{
    public class SubSegment { }
    public class Triangle : TriangleNet.Geometry.ITriangle { }
}

namespace TriangleNet.Meshing
{
    public class ConstraintOptions { }
    public class QualityOptions { }
}

namespace TriangleNet.Voronoi.Legacy
{
    public class VoronoiRegion { }
}
