/*
 * Merges every SkinnedMeshRenderer under a transform into one skinned mesh on that transform,
 * packs their main textures into a single atlas and remaps the UVs onto it. First it zeroes the
 * local pose of the transform and each of its ancestors, so renderer matrices are measured from an
 * untransformed root, and it restores the saved poses at the end. Each source mesh's bone indices
 * are shifted by the bone count of the renderers before it, and bones are appended in that same
 * order. Bind poses are rebuilt from the combined bone list. Source renderers are disabled but
 * left in place.
 */
using UnityEngine;
using System.Collections.Generic;

// CWeightList, CVertexWeight, SkinnedMeshCombiner
class CWeightList
{
    public Transform transform;
    public System.Collections.ArrayList weights;

    public CWeightList ()
    {
        weights = new System.Collections.ArrayList();
    }
}

class CVertexWeight
{
    public int index;
    public Vector3 localPosition;
    public float weight;

    public CVertexWeight (int i, Vector3 p, float w)
    {
        index = i;
        localPosition = p;
        weight = w;
    }
}

public class SkinnedMeshCombiner : MonoBehaviour
{
    /// <summary>
    /// Runs once when the object starts and combines the skinned children of this component's own
    /// transform.
    /// </summary>
    protected void Start()
    {
        CombineMeshes(transform);
    }

    public static void CombineMeshes(Transform _transform)
    {
        // These three parallel lists hold the pose of _transform and then each ancestor, in walk
        // order. The restore loop at the end reads them back by the same index.
        List<Vector3> localPositionOfTransforms = new List<Vector3>();
        List<Vector3> localScaleOfTransforms = new List<Vector3>();
        List<Quaternion> localRotationOfTransforms = new List<Quaternion>();

        Transform root = _transform;
        while (root != null)
        {
            localPositionOfTransforms.Add(root.localPosition);
            localRotationOfTransforms.Add(root.localRotation);
            localScaleOfTransforms.Add(root.localScale);
            // With identity poses up the whole chain, each renderer's localToWorldMatrix carries
            // only offsets inside the root, and no outside position, rotation or scale is baked
            // into the combined vertices.
            root.localPosition = new Vector3(0, 0, 0);
            root.localScale = new Vector3(1, 1, 1);
            root.localRotation = Quaternion.identity;
            root = root.parent;
        }

        SkinnedMeshRenderer[] renderers = _transform.GetComponentsInChildren<SkinnedMeshRenderer>();
        List<Transform> combinedBonesHierarchy = new List<Transform>();
        List<BoneWeight> combinedBoneWeights = new List<BoneWeight>();
        List<CombineInstance> combine = new List<CombineInstance>();

        List<Texture2D> textures = new List<Texture2D>();
        int numberOfSubmeshes = 0;
        foreach (SkinnedMeshRenderer renderer in renderers)
        {
            numberOfSubmeshes += renderer.sharedMesh.subMeshCount;
        }
        // The array is filled by renderer index i, with one vertex count per renderer, and the UV
        // loop reads it the same way.
        int[] numberOfVerticesInMesh = new int[numberOfSubmeshes];

        // Example: renderer A has 20 bones and B has 15. A bone index of 3 in B's weights becomes
        // 23, which points at B's fourth bone in the concatenated list.
        int boneOffset = 0;
        for (int i = 0; i < renderers.Length; i++)
        {
            SkinnedMeshRenderer renderer = renderers[i];
            BoneWeight[] weights = renderer.sharedMesh.boneWeights;
            foreach (BoneWeight weight in weights)
            {
                // BoneWeight is a struct, so editing this copy leaves the source mesh's weights
                // unchanged.
                BoneWeight weightCopy = weight;
                weightCopy.boneIndex0 += boneOffset;
                weightCopy.boneIndex1 += boneOffset;
                weightCopy.boneIndex2 += boneOffset;
                weightCopy.boneIndex3 += boneOffset;
                combinedBoneWeights.Add(weightCopy);
            }
            boneOffset += renderer.bones.Length;
            Transform[] bones = renderer.bones;
            foreach (Transform bone in bones)
            {
                combinedBonesHierarchy.Add(bone);
            }

            if (renderer.material.mainTexture != null)
            {
                // The `as` cast yields null when the main texture is not a Texture2D.
                textures.Add(renderer.renderer.material.mainTexture as Texture2D);
            }
            else
            {
                // Keeps one atlas rect per mesh so the UV loop below stays aligned.
                Texture2D blank = new Texture2D(1, 1);
                blank.SetPixel(0, 0, Color.white);
                blank.Apply();
                textures.Add(blank);
            }

            CombineInstance ci = new CombineInstance();
            ci.mesh = renderer.sharedMesh;
            // Records this mesh's vertex count so the UV loop can tell where its vertices end in
            // the merged mesh.
            numberOfVerticesInMesh[i] = ci.mesh.vertexCount;
            ci.transform = renderer.transform.localToWorldMatrix;
            combine.Add(ci);

            // Hides the source so only the combined renderer draws. Its GameObject and mesh stay
            // in place.
            renderer.gameObject.GetComponent<SkinnedMeshRenderer>().enabled = false;
        }

        List<Matrix4x4> bindPoses = new List<Matrix4x4>();
        for (int i = 0; i < combinedBonesHierarchy.Count; i++)
        {
            // The root and its ancestors are at identity here, so the second factor is identity
            // and each bind pose equals the bone's current worldToLocalMatrix.
            bindPoses.Add(combinedBonesHierarchy[i].worldToLocalMatrix * _transform.worldToLocalMatrix);
        }

        SkinnedMeshRenderer r = _transform.gameObject.AddComponent<SkinnedMeshRenderer>();
        r.sharedMesh = new Mesh();
        // Merging submeshes gives one submesh. Vertices are appended in renderer order, which
        // matches the order of the bone weights and the texture list.
        r.sharedMesh.CombineMeshes(combine.ToArray(), true, true);
        Texture2D atlas = new Texture2D(128, 128);
        // PackTextures returns one rect per input texture, in input order, in 0–1 atlas UV space.
        Rect[] rects = atlas.PackTextures(textures.ToArray(), 0);

        Vector2[] uvs = r.sharedMesh.uv;
        Vector2[] atlasUvs = new Vector2[uvs.Length];
        int numTextures = 0;
        int submesh = 0;
        // numTextures is the index of the current source mesh and submesh is the first vertex of
        // that mesh. Example with meshes of 100 and 50 vertices: vertices 0–99 use rect 0. At i =
        // 100, the test 100 >= 100 + 0 holds, so submesh becomes 100 and numTextures becomes 1.
        // Vertices 100–149 then use rect 1.
        for (int i = 0; i < atlasUvs.Length; i++)
        {
            if (i >= numberOfVerticesInMesh[numTextures] + submesh)
            {
                submesh += numberOfVerticesInMesh[numTextures];
                numTextures++;
            }
            // Mathf.Lerp clamps t to 0–1, so tiling UVs outside that range land on the rect's
            // edges.
            atlasUvs[i].x = Mathf.Lerp(rects[numTextures].xMin, rects[numTextures].xMax, uvs[i].x);
            atlasUvs[i].y = Mathf.Lerp(rects[numTextures].yMin, rects[numTextures].yMax, uvs[i].y);
        }

        Material m = new Material(Shader.Find("Transparent/Cutout/VertexLit"));
        m.mainTexture = atlas;
        m.mainTexture.filterMode = FilterMode.Point;
        r.sharedMesh.uv = atlasUvs;
        r.sharedMaterial = m;
        // The bone order must match the shifted indices in combinedBoneWeights and the order of
        // bindPoses.
        r.bones = combinedBonesHierarchy.ToArray();
        r.sharedMesh.boneWeights = combinedBoneWeights.ToArray();
        r.sharedMesh.bindposes = bindPoses.ToArray();
        r.sharedMesh.RecalculateBounds();

        // Walks the same parent chain and restores each saved pose by the same index it was stored
        // under.
        root = _transform;
        int index = 0;
        while (root != null)
        {
            root.localPosition = localPositionOfTransforms[index];
            root.localScale = localScaleOfTransforms[index];
            root.localRotation = localRotationOfTransforms[index++];
            root = root.parent;
        }
    }
}
