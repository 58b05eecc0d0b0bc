/*
 * Walks every MeshFilter under root, including root itself, and appends each mesh's vertices,
 * already baked into world space, to shared lists, shifting its triangle indices past the vertices
 * added before it. The first renderer found gives the one material. The result is a new object at
 * the origin with no parent, and root is left untouched.
 */
using System.Collections.Generic;
using UnityEngine;

// Merges the meshes under a root into one mesh on a new object (world space, the first renderer's material).
public static class MeshCombiner
{
    public static Transform CombineChildren(Transform root)
    {
        var vertices = new List<Vector3>();
        var normals = new List<Vector3>();
        var tangents = new List<Vector4>();
        var uvs = new List<Vector2>();
        var triangles = new List<int>();
        Material material = null;

        foreach (MeshFilter filter in root.GetComponentsInChildren<MeshFilter>())
        {
            Mesh mesh = filter.sharedMesh;
            if (mesh == null)
                continue;

            Transform t = filter.transform;
            // Index shift for this mesh's triangles. For example, after a 24-vertex cube, this
            // mesh's index 0 becomes 24.
            int offset = vertices.Count;
            Vector3[] meshVertices = mesh.vertices;
            Vector3[] meshNormals = mesh.normals;
            Vector4[] meshTangents = mesh.tangents;
            Vector2[] meshUvs = mesh.uv;
            for (int i = 0; i < meshVertices.Length; i++)
            {
                vertices.Add(t.TransformPoint(meshVertices[i]));
                // Missing normals, tangents or UVs get defaults so every list stays as long as the
                // vertex list, which Mesh requires.
                normals.Add(i < meshNormals.Length ? t.TransformDirection(meshNormals[i]) : Vector3.up);
                Vector3 tangent = i < meshTangents.Length ? t.TransformDirection(meshTangents[i]) : Vector3.right;
                // w keeps the source tangent's handedness sign, or 1 when the mesh has none.
                tangents.Add(new Vector4(tangent.x, tangent.y, tangent.z, i < meshTangents.Length ? meshTangents[i].w : 1f));
                uvs.Add(i < meshUvs.Length ? meshUvs[i] : Vector2.zero);
            }
            // mesh.triangles covers every submesh, so all of them land in the single submesh drawn
            // with the one material.
            foreach (int index in mesh.triangles)
                triangles.Add(offset + index);

            var renderer = filter.GetComponent<MeshRenderer>();
            if (material == null && renderer != null)
                material = renderer.sharedMaterial;
        }

        var combined = new Mesh();
        combined.name = root.name + "_Combined";
        // Past 65535 vertices, 16-bit indices cannot reach every vertex, so 32-bit indices are
        // used.
        if (vertices.Count > 65535)
            combined.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
        combined.vertices = vertices.ToArray();
        combined.normals = normals.ToArray();
        combined.tangents = tangents.ToArray();
        combined.uv = uvs.ToArray();
        combined.triangles = triangles.ToArray();
        combined.RecalculateBounds();

        var result = new GameObject(root.name + "_Combined");
        result.AddComponent<MeshFilter>().sharedMesh = combined;
        result.AddComponent<MeshRenderer>().sharedMaterial = material;
        return result.transform;
    }
}
