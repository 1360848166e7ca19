/*
 * Core contracts and result codes for a 2D triangulation library, grouped by namespace. Geometry
 * interfaces describe input polygons, edges and segments; meshing interfaces turn a polygon or a
 * point list into an IMesh, with optional constraint and quality options. IO, smoothing, logging
 * and legacy Voronoi interfaces work with those meshes. The enums report outcomes of point
 * location, vertex insertion and direction search, and classify vertices and numbering schemes.
 */
namespace TriangleNet
{
    /// <summary>
    /// Internal, like InsertVertexResult below, so other assemblies cannot see these codes.
    /// </summary>
    internal enum FindDirectionResult
    {
        Within = 0,
        Leftcollinear = 1,
        Rightcollinear = 2,
    }

    /// <summary>
    /// Each predicate returns a double rather than a bool, so callers read the value itself; the
    /// two FindCircumcenter overloads differ only by the added offconstant argument.
    /// </summary>
    public interface IPredicates
    {
        double CounterClockwise(TriangleNet.Geometry.Point a, TriangleNet.Geometry.Point b, TriangleNet.Geometry.Point c);
        double InCircle(TriangleNet.Geometry.Point a, TriangleNet.Geometry.Point b, TriangleNet.Geometry.Point c, TriangleNet.Geometry.Point p);
        /// <summary>
        /// Returns the circumcenter and also writes xi and eta through ref, so callers must pass
        /// assignable variables.
        /// </summary>
        TriangleNet.Geometry.Point FindCircumcenter(TriangleNet.Geometry.Point org, TriangleNet.Geometry.Point dest, TriangleNet.Geometry.Point apex, ref double xi, ref double eta);
        TriangleNet.Geometry.Point FindCircumcenter(TriangleNet.Geometry.Point org, TriangleNet.Geometry.Point dest, TriangleNet.Geometry.Point apex, ref double xi, ref double eta, double offconstant);
    }

    /// <summary>
    /// Successful is 0, so a default-initialized result reads as success.
    /// </summary>
    internal enum InsertVertexResult
    {
        Successful = 0,
        Encroaching = 1,
        Violating = 2,
        Duplicate = 3,
    }

    /// <summary>
    /// A point on an edge or a vertex is reported separately rather than as InTriangle.
    /// </summary>
    public enum LocateResult
    {
        InTriangle = 0,
        OnEdge = 1,
        OnVertex = 2,
        Outside = 3,
    }

    public enum NodeNumbering
    {
        None = 0,
        Linear = 1,
        /// <summary>
        /// CuthillMcKee names the well-known reordering that reduces the bandwidth of node
        /// adjacency.
        /// </summary>
        CuthillMcKee = 2,
    }

    public enum VertexType
    {
        InputVertex = 0,
        SegmentVertex = 1,
        FreeVertex = 2,
        DeadVertex = 3,
        UndeadVertex = 4,
    }
}

namespace TriangleNet.Geometry
{
    using System.Collections.Generic;

    /// <summary>
    /// Endpoints are int indices rather than points, plus an integer label.
    /// </summary>
    public interface IEdge
    {
        int P0 { get; }
        int P1 { get; }
        int Label { get; }
    }

    public interface IPolygon
    {
        List<Vertex> Points { get; }
        List<ISegment> Segments { get; }
        List<Point> Holes { get; }
        List<RegionPointer> Regions { get; }
        bool HasPointMarkers { get; set; }
        bool HasSegmentMarkers { get; set; }

        /// <summary>
        /// Obsolete, so calls compile with a warning; the Add(Contour, ...) overloads below cover
        /// both the bool-hole and point-hole forms.
        /// </summary>
        [System.Obsolete("Use polygon.Add(contour) method instead.")]
        void AddContour(IEnumerable<Vertex> points, int marker, bool hole, bool convex);

        [System.Obsolete("Use polygon.Add(contour) method instead.")]
        void AddContour(IEnumerable<Vertex> points, int marker, Point hole);

        Rectangle Bounds();
        void Add(Vertex vertex);
        /// <summary>
        /// Add(segment, true) and Add(segment, 3) pick different overloads: a bool binds here, an
        /// int binds to the index form.
        /// </summary>
        void Add(ISegment segment, bool insert = false);
        void Add(ISegment segment, int index);
        void Add(Contour contour, bool hole = false);
        void Add(Contour contour, Point hole);
    }

    public interface ISegment : IEdge
    {
        Vertex GetVertex(int index);
        ITriangle GetTriangle(int index);
    }
}

namespace TriangleNet.IO
{
    public interface IFileFormat
    {
        bool IsSupported(string file);
    }

    /// <summary>
    /// Both format kinds inherit IsSupported, so a caller can test a path before calling Import or
    /// Read; Write goes either to a file name or to an open Stream.
    /// </summary>
    public interface IMeshFormat : IFileFormat
    {
        TriangleNet.Meshing.IMesh Import(string filename);
        void Write(TriangleNet.Meshing.IMesh mesh, string filename);
        void Write(TriangleNet.Meshing.IMesh mesh, System.IO.Stream stream);
    }

    public interface IPolygonFormat : IFileFormat
    {
        TriangleNet.Geometry.IPolygon Read(string filename);
        void Write(TriangleNet.Geometry.IPolygon polygon, string filename);
        void Write(TriangleNet.Geometry.IPolygon polygon, System.IO.Stream stream);
    }
}

namespace TriangleNet.Logging
{
    public interface ILogItem
    {
        System.DateTime Time { get; }
        LogLevel Level { get; }
        string Message { get; }
        string Info { get; }
    }

    /// <summary>
    /// Values rise with severity, so comparing against Warning keeps warnings and errors.
    /// </summary>
    public enum LogLevel
    {
        Info = 0,
        Warning = 1,
        Error = 2,
    }
}

namespace TriangleNet.Meshing
{
    using System.Collections.Generic;

    public interface IConstraintMesher
    {
        IMesh Triangulate(TriangleNet.Geometry.IPolygon polygon);
        IMesh Triangulate(TriangleNet.Geometry.IPolygon polygon, ConstraintOptions options);
    }

    public interface IMesh
    {
        ICollection<TriangleNet.Geometry.Vertex> Vertices { get; }
        IEnumerable<TriangleNet.Geometry.Edge> Edges { get; }
        ICollection<TriangleNet.Topology.SubSegment> Segments { get; }
        ICollection<TriangleNet.Topology.Triangle> Triangles { get; }
        IList<TriangleNet.Geometry.Point> Holes { get; }
        TriangleNet.Geometry.Rectangle Bounds { get; }
        void Renumber();
        /// <summary>
        /// Renumber and Refine return void, so both act on this mesh instance instead of producing
        /// a new one.
        /// </summary>
        void Refine(QualityOptions quality, bool delaunay);
    }

    public interface IQualityMesher
    {
        IMesh Triangulate(TriangleNet.Geometry.IPolygon polygon, QualityOptions quality);
        IMesh Triangulate(TriangleNet.Geometry.IPolygon polygon, ConstraintOptions options, QualityOptions quality);
    }

    /// <summary>
    /// Takes a raw vertex list, unlike the polygon-based meshers above.
    /// </summary>
    public interface ITriangulator
    {
        IMesh Triangulate(IList<TriangleNet.Geometry.Vertex> points, Configuration config);
    }
}

namespace TriangleNet.Smoothing
{
    public interface ISmoother
    {
        void Smooth(TriangleNet.Meshing.IMesh mesh);
        void Smooth(TriangleNet.Meshing.IMesh mesh, int limit);
    }
}

namespace TriangleNet.Voronoi.Legacy
{
    using System.Collections.Generic;

    public interface IVoronoi
    {
        TriangleNet.Geometry.Point[] Points { get; }
        ICollection<VoronoiRegion> Regions { get; }
        IEnumerable<TriangleNet.Geometry.IEdge> Edges { get; }
    }
}
