// Stand-in for the Unity engine: Mesh (vertices and their bounds) and MeshFilter, which holds one.
namespace UnityEngine
{
    public class Mesh : Object
    {
        Vector3[] points = new Vector3[0];

        public Bounds bounds { get; private set; }

        /// <summary>A copy of the vertices, both ways, as in Unity.</summary>
        public Vector3[] vertices
        {
            get { return (Vector3[])points.Clone(); }
            set
            {
                points = (Vector3[])value.Clone();
                if (points.Length == 0)
                {
                    bounds = new Bounds(Vector3.zero, Vector3.zero);
                    return;
                }
                Bounds b = new Bounds(points[0], Vector3.zero);
                foreach (Vector3 point in points)
                    b.Encapsulate(point);
                bounds = b;
            }
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }

        public Mesh mesh
        {
            get { return sharedMesh; }
            set { sharedMesh = value; }
        }
    }
}
