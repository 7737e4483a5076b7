// Stand-in for the engine's Mesh: a plain holder of vertex data and sub-mesh triangles, with real bounds, normals and combining.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private Vector3[] mVertices = new Vector3[0], mNormals = new Vector3[0];
        private Vector4[] mTangents = new Vector4[0];
        private Vector2[] mUv = new Vector2[0], mUv2 = new Vector2[0];
        private Color[] mColors = new Color[0];
        private BoneWeight[] mBoneWeights = new BoneWeight[0];
        private Matrix4x4[] mBindposes = new Matrix4x4[0];
        private List<int[]> subMeshes = new List<int[]> { new int[0] };
        private Bounds mBounds;

        private static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

        public Vector3[] vertices { get { return Copy(mVertices); } set { mVertices = Copy(value); } }
        public Vector3[] normals { get { return Copy(mNormals); } set { mNormals = Copy(value); } }
        public Vector4[] tangents { get { return Copy(mTangents); } set { mTangents = Copy(value); } }
        public Vector2[] uv { get { return Copy(mUv); } set { mUv = Copy(value); } }
        public Vector2[] uv1 { get { return uv2; } set { uv2 = value; } }
        public Vector2[] uv2 { get { return Copy(mUv2); } set { mUv2 = Copy(value); } }
        public Color[] colors { get { return Copy(mColors); } set { mColors = Copy(value); } }
        public BoneWeight[] boneWeights { get { return Copy(mBoneWeights); } set { mBoneWeights = Copy(value); } }
        public Matrix4x4[] bindposes { get { return Copy(mBindposes); } set { mBindposes = Copy(value); } }
        public int vertexCount { get { return mVertices.Length; } }
        public Bounds bounds { get { return mBounds; } set { mBounds = value; } }

        public int subMeshCount
        {
            get { return subMeshes.Count; }
            set
            {
                while (subMeshes.Count < value) subMeshes.Add(new int[0]);
                if (value < subMeshes.Count) subMeshes.RemoveRange(value, subMeshes.Count - value);
            }
        }

        // All sub-meshes' triangles in order; setting them makes one sub-mesh.
        public int[] triangles
        {
            get { List<int> all = new List<int>(); foreach (int[] s in subMeshes) all.AddRange(s); return all.ToArray(); }
            set { subMeshes = new List<int[]> { Copy(value) }; RecalculateBounds(); }
        }


        public void Clear() { Clear(true); }
        /// <summary>
        /// The keepVertexLayout argument is ignored here. In Unity it only decides whether the
        /// vertex attribute layout is kept, and the vertex data and triangles are cleared either
        /// way.
        /// </summary>
        public void Clear(bool keepVertexLayout)
        {
            mVertices = new Vector3[0]; mNormals = new Vector3[0]; mTangents = new Vector4[0];
            mUv = new Vector2[0]; mUv2 = new Vector2[0]; mColors = new Color[0];
            mBoneWeights = new BoneWeight[0];
            subMeshes = new List<int[]> { new int[0] };
            mBounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            if (mVertices.Length == 0) { mBounds = new Bounds(); return; }
            Vector3 min = mVertices[0], max = mVertices[0];
            foreach (Vector3 v in mVertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            mBounds.SetMinMax(min, max);
        }

        // Each vertex gets the normalized sum of the (area-weighted) face normals of its triangles.
        public void RecalculateNormals()
        {
            Vector3[] n = new Vector3[mVertices.Length];
            foreach (int[] s in subMeshes)
                for (int i = 0; i + 2 < s.Length; i += 3)
                {
                    Vector3 f = Vector3.Cross(mVertices[s[i + 1]] - mVertices[s[i]], mVertices[s[i + 2]] - mVertices[s[i]]);
                    n[s[i]] += f; n[s[i + 1]] += f; n[s[i + 2]] += f;
                }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            mNormals = n;
        }


        public void CombineMeshes(CombineInstance[] combine) { CombineMeshes(combine, true, true); }
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes) { CombineMeshes(combine, mergeSubMeshes, true); }
        /// <summary>
        /// With mergeSubMeshes true, this stub appends every sub-mesh of each mesh and ignores
        /// subMeshIndex. Unity takes only the sub-mesh that subMeshIndex names, in both modes.
        /// </summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            List<Vector3> v = new List<Vector3>(), nrm = new List<Vector3>();
            List<Vector4> tan = new List<Vector4>();
            List<Vector2> uv0 = new List<Vector2>(), uv1 = new List<Vector2>();
            List<Color> col = new List<Color>();
            List<BoneWeight> bw = new List<BoneWeight>();
            List<int[]> subs = new List<int[]>();
            List<int> merged = new List<int>();
            foreach (CombineInstance ci in combine)
            {
                Mesh m = ci.mesh;
                if (m == null) continue;
                Matrix4x4 mat = useMatrices ? ci.transform : Matrix4x4.identity;
                int offset = v.Count, count = m.mVertices.Length;
                foreach (Vector3 p in m.mVertices) v.Add(mat.MultiplyPoint3x4(p));
                AddChannel(nrm, m.mNormals, count, offset, p => mat.MultiplyVector(p).normalized);
                AddChannel(tan, m.mTangents, count, offset, t => { Vector3 d = mat.MultiplyVector(t).normalized; return new Vector4(d.x, d.y, d.z, t.w); });
                AddChannel(uv0, m.mUv, count, offset, p => p);
                AddChannel(uv1, m.mUv2, count, offset, p => p);
                AddChannel(col, m.mColors, count, offset, c => c);
                AddChannel(bw, m.mBoneWeights, count, offset, b => b);
                for (int s = 0; s < m.subMeshes.Count; s++)
                {
                    if (mergeSubMeshes == false && s != ci.subMeshIndex) continue;
                    int[] src = m.subMeshes[s], dst = new int[src.Length];
                    for (int i = 0; i < src.Length; i++) dst[i] = src[i] + offset;
                    if (mergeSubMeshes) merged.AddRange(dst); else subs.Add(dst);
                }
            }
            Clear();
            mVertices = v.ToArray(); mNormals = nrm.ToArray(); mTangents = tan.ToArray();
            mUv = uv0.ToArray(); mUv2 = uv1.ToArray(); mColors = col.ToArray(); mBoneWeights = bw.ToArray();
            subMeshes = mergeSubMeshes ? new List<int[]> { merged.ToArray() } : (subs.Count > 0 ? subs : new List<int[]> { new int[0] });
            RecalculateBounds();
        }

        // Appends one mesh's channel; a channel that only some meshes have is padded with defaults.
        private static void AddChannel<T>(List<T> dst, T[] src, int count, int offset, Func<T, T> map)
        {
            if (src.Length == 0 && dst.Count == 0) return;
            while (dst.Count < offset) dst.Add(default(T));
            for (int i = 0; i < count; i++) dst.Add(i < src.Length ? map(src[i]) : default(T));
        }
    }

    public struct BoneWeight
    {
        public int boneIndex0, boneIndex1, boneIndex2, boneIndex3;
    }

    public struct CombineInstance
    {
        public Mesh mesh;
        public int subMeshIndex;
        public Matrix4x4 transform;
    }
}
