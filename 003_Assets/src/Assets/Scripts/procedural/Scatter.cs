/*
 * Places random copies of the listed prefabs at random points on a mesh surface, orients them from
 * interpolated normals and tangents, and merges them into one combined child. Start picks a count
 * and calls Generate on this object's MeshFilter when GenerateOnStart is set. Generate fills a
 * temporary container, combines it through MeshCombiner and destroys it. It also empties the
 * objects list afterwards.
 */
using UnityEngine;
using System.Collections.Generic;
namespace procedural
{
    public class Scatter : MonoBehaviour
    {
        public List<GameObject> objects = new List<GameObject>();
        public int CountMin;
        public int CountMax;
        public bool GenerateOnStart = true;
        public float PositionOffset;
        [Range(0, 1)]
        public float UseNormals;
        [Range(0, 10)]
        public float ScaleRandomness;
        [Range(0, 1)]
        public float RotRandomness;

        // Use this for initialization
        void Start()
        {
            // The integer Range excludes its maximum, so CountMin 2 and CountMax 5 give 2, 3 or 4.
            int scatterCount = Random.Range(CountMin, CountMax);
            if (GenerateOnStart)
                Generate(scatterCount, GetComponent<MeshFilter>());
        }
        public void Generate(int count, MeshFilter target)
        {
            int[] faces = target.sharedMesh.triangles;
            Vector3[] vertices = (target.sharedMesh.vertices);
            Vector3[] normals = (target.sharedMesh.normals);
            Vector4[] tangents = (target.sharedMesh.tangents);

            GameObject container = new GameObject("Scatter_" + name);
            container.transform.parent = transform;

            for (int i = 0; i < count; i++)
            {
                // Picks a triangle and turns it into the index of its first vertex: 12 indices
                // give Range(0,4), so the result is 0, 3, 6 or 9.
                int faceIdx = Random.Range(0, faces.Length / 3) * 3;
                int vi1 = faces[faceIdx];
                int vi2 = faces[faceIdx + 1];
                int vi3 = faces[faceIdx + 2];
                Vector3 vert1 = vertices[vi1];
                Vector3 vert2 = vertices[vi2];
                Vector3 vert3 = vertices[vi3];
                Vector3 norm1 = normals[vi1];
                Vector3 norm2 = normals[vi2];
                Vector3 norm3 = normals[vi3];
                // Assigning the Vector4 tangent to a Vector3 drops its w component.
                Vector3 tan1 = tangents[vi1];
                Vector3 tan2 = tangents[vi2];
                Vector3 tan3 = tangents[vi3];
                // The nested lerps form a convex combination, so the point stays inside the
                // triangle; with both factors 0.5 it is halfway from the vert1–vert2 midpoint to
                // vert3.
                Vector3 position = Vector3.Lerp(Vector3.Lerp(vert1, vert2, Random.value), vert3, Random.value);
                Vector3 Normal = Vector3.Lerp( Vector3.Lerp(norm1,norm2, Random.value),norm3,Random.value);
                Vector3 tangent = Vector3.Lerp(Vector3.Lerp(tan1, tan2, Random.value), tan3, Random.value);
                int objectIndex = Random.Range(0, objects.Count);
                GameObject obj = Instantiate(objects[objectIndex]);
                obj.name = "Scatter"+ objects[objectIndex].name;
                Vector3 scale = target.transform.localScale;
                Vector3 pos = target.transform.TransformPoint(position);
                Vector3 dir = target.transform.TransformDirection(tangent);
                Vector3 normDir = target.transform.TransformDirection(Normal);
                // The tangent becomes the forward axis and the normal becomes the up axis.
                Quaternion normalRot = Quaternion.LookRotation(dir, normDir);
                // A UseNormals of 0 keeps the prefab's own rotation, and 1 aligns the object fully
                // with the surface.
                Quaternion fixedRot = Quaternion.Lerp(obj.transform.rotation,normalRot,UseNormals);
                obj.transform.rotation= Quaternion.Lerp(fixedRot, RandomQuat(), RotRandomness);
                obj.transform.position = pos+normDir*PositionOffset;
                // The scale factor falls between 1-ScaleRandomness and 1+ScaleRandomness; 0.5
                // gives 0.5 to 1.5.
                obj.transform.localScale *= 1 + (Random.value*2-1) * ScaleRandomness;
                obj.transform.parent = container.transform;
            }
            objects.Clear();
            var child = MeshCombiner.CombineChildren(container.transform);
            child.parent = transform;
            child.name = "CombinedScatter_" + name;
            Destroy(container);
        }
        Quaternion RandomQuat()
        {
            // Random points in a cube, normalized, give the forward and up directions of an
            // arbitrary rotation.
            Vector3 dir = new Vector3((Random.value * 2 - 1), (Random.value * 2 - 1), (Random.value * 2 - 1)).normalized;
            Vector3 dirUp = new Vector3((Random.value * 2 - 1), (Random.value * 2 - 1), (Random.value * 2 - 1)).normalized;
            return Quaternion.LookRotation(dir,dirUp);
        }
    }
}
