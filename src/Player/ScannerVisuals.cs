/*
 * Builds a triangle-fan mesh for the scan cone. Vertex 0 is the origin and the given points follow
 * in order, with one triangle from the origin to each pair of neighbouring points. The vertex and
 * index arrays are reallocated only when the point count changes. The same Mesh is refilled on
 * each call.
 */
using UnityEngine;

namespace Player
{
    [RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
    public class ScannerVisuals : MonoBehaviour
    {
        Mesh _mesh;
        Vector3[] _verts;
        int[] _tris;

        [SerializeField] Material material;

        void Awake()
        {
            _mesh = new Mesh();
            var mr = GetComponent<MeshRenderer>();
            if (mr)
            {
                mr.material = material;
            }

            GetComponent<MeshFilter>().mesh = _mesh;
        }

        public void BuildMesh(Vector3[] points, Vector3 scanOrigin)
        {
            int pointCount = points.Length;

            // Example: 33 points need 34 vertices and 32 triangles, i.e. 96 indices.
            if (_verts == null || _verts.Length != pointCount + 1)
            {
                _verts = new Vector3[pointCount + 1];
            }
            if (_tris == null || _tris.Length != (pointCount - 1) * 3)
            {
                _tris = new int[(pointCount - 1) * 3];
            }

            System.Array.Clear(_verts, 0, _verts.Length);
            System.Array.Clear(_tris,  0, _tris.Length);

            _verts[0] = scanOrigin;
            for (int i = 0; i < pointCount; i++)
            {
                _verts[i + 1] = points[i];
            }

            int tri = 0;
            // pointCount must be at least 1, because pointCount - 1 sizes the triangle array.
            for (int i = 1; i < pointCount; i++)
            {
                // Each triangle uses the origin plus points i and i + 1, shifted by one past the
                // origin vertex.
                _tris[tri++] = 0;
                _tris[tri++] = i;
                _tris[tri++] = i + 1;
            }

            // Clearing first means the new indices are never checked against the previous vertex
            // array.
            _mesh.Clear();
            _mesh.vertices  = _verts;
            _mesh.triangles = _tris;
            _mesh.RecalculateNormals();
        }

        public void DiscardMesh() => _mesh.Clear();
    }
}
