// Stand-in for the Unity engine (Mesh, MeshFilter): plain replacement so the project's code runs outside Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Holds vertex data; bounds and normals are computed as in Unity.
    public class Mesh : Object
    {
        private Vector3[] verts = new Vector3[0];
        private readonly List<int[]> subMeshes = new List<int[]>();

        public Vector3[] vertices
        {
            get { return (Vector3[])verts.Clone(); }
            set
            {
                verts = (Vector3[])value.Clone();
                RecalculateBounds();
            }
        }

        private Vector2[] uvs = new Vector2[0];
        private Vector3[] norms = new Vector3[0];

        // Arrays are copied in and out, as in Unity.
        public Vector2[] uv
        {
            get { return (Vector2[])uvs.Clone(); }
            set { uvs = (Vector2[])value.Clone(); }
        }

        public Vector3[] normals
        {
            get { return (Vector3[])norms.Clone(); }
            set { norms = (Vector3[])value.Clone(); }
        }

        public Bounds bounds { get; set; }

        public int subMeshCount
        {
            get { return subMeshes.Count; }
        }

        public int[] triangles
        {
            get
            {
                var all = new List<int>();
                foreach (var t in subMeshes)
                {
                    all.AddRange(t);
                }
                return all.ToArray();
            }
            set
            {
                subMeshes.Clear();
                // Indices are not checked against the vertex count in this stub; Unity rejects a
                // triangle array that refers to vertices out of range and logs an error.
                subMeshes.Add((int[])value.Clone());
            }
        }

        public int[] GetTriangles(int submesh)
        {
            return (int[])subMeshes[submesh].Clone();
        }

        public void SetTriangles(int[] triangles, int submesh)
        {
            while (subMeshes.Count <= submesh)
            {
                // This stub grows the submesh list to fit the index; Unity logs an error for a
                // submesh index at or past subMeshCount and adds no submeshes.
                subMeshes.Add(new int[0]);
            }
            subMeshes[submesh] = (int[])triangles.Clone();
        }

        public void RecalculateBounds()
        {
            if (verts.Length == 0)
            {
                bounds = new Bounds(new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));
                return;
            }
            Vector3 min = verts[0], max = verts[0];
            foreach (var v in verts)
            {
                min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
                max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
            }
            bounds = new Bounds(
                new Vector3((min.x + max.x) / 2f, (min.y + max.y) / 2f, (min.z + max.z) / 2f),
                new Vector3(max.x - min.x, max.y - min.y, max.z - min.z));
        }

        // Each vertex normal is the normalised sum of its triangles' face normals.
        public void RecalculateNormals()
        {
            var sum = new double[verts.Length, 3];
            foreach (var tris in subMeshes)
            {
                for (int i = 0; i + 2 < tris.Length; i += 3)
                {
                    Vector3 a = verts[tris[i]], b = verts[tris[i + 1]], c = verts[tris[i + 2]];
                    double ux = b.x - a.x, uy = b.y - a.y, uz = b.z - a.z;
                    double vx = c.x - a.x, vy = c.y - a.y, vz = c.z - a.z;
                    double nx = uy * vz - uz * vy, ny = uz * vx - ux * vz, nz = ux * vy - uy * vx;
                    for (int k = 0; k < 3; k++)
                    {
                        sum[tris[i + k], 0] += nx;
                        sum[tris[i + k], 1] += ny;
                        sum[tris[i + k], 2] += nz;
                    }
                }
            }
            var result = new Vector3[verts.Length];
            for (int i = 0; i < verts.Length; i++)
            {
                double len = Math.Sqrt(sum[i, 0] * sum[i, 0] + sum[i, 1] * sum[i, 1] + sum[i, 2] * sum[i, 2]);
                result[i] = len > 0
                    ? new Vector3((float)(sum[i, 0] / len), (float)(sum[i, 1] / len), (float)(sum[i, 2] / len))
                    : new Vector3(0f, 0f, 0f);
            }
            norms = result;
        }

        internal Mesh Copy()
        {
            var m = new Mesh { verts = verts, uvs = uvs, norms = norms, bounds = bounds, name = name };
            m.subMeshes.AddRange(subMeshes);
            return m;
        }
    }

    public class MeshFilter : Component
    {
        private Mesh shared;
        [NonSerialized] private bool instanced; // a clone makes its own copy again

        public Mesh sharedMesh
        {
            get { return shared; }
            set { shared = value; instanced = false; }
        }

        // As in Unity: the first read gives this filter its own copy of the shared mesh.
        public Mesh mesh
        {
            get
            {
                if (!instanced)
                {
                    // The copy keeps the shared mesh's name in this stub, whereas Unity names the
                    // instance after it with " Instance" added.
                    shared = shared == null ? new Mesh() : shared.Copy();
                    instanced = true;
                }
                return shared;
            }
            set
            {
                shared = value;
                instanced = true;
            }
        }
    }
}
