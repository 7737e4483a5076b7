/*
 * Reads a binary model table from the resource "Textures/Atlases/models" into a map of mesh data
 * keyed by name, then attaches the diffuse and normal atlas textures passed in. The stream is a
 * uint count followed by that many entries. Each entry is a name string, a MeshBuilder payload and
 * a uint-counted list of Bounds. Cleanup unloads both textures.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class TextureAtlasExternalModels : TextureAtlas
{
    public Dictionary<string, MeshBoundsData> Meshes = new Dictionary<string, MeshBoundsData>();

    public bool LoadModels(Texture2D _atlas, Texture2D _atlasN)
    {
        try
        {
            // If the resource is missing or is not a TextAsset, ta is null and ta.bytes throws.
            // The catch turns that into false.
            TextAsset ta = Resources.Load("Textures/Atlases/models") as TextAsset;
            Stream s = new MemoryStream(ta.bytes);
            BinaryReader br = new BinaryReader(s);

            uint meshCount = br.ReadUInt32();
            for (int loop=0; loop<meshCount; loop++)
            {
                string meshName = br.ReadString();
                MeshBoundsData meshDesc = new MeshBoundsData();
                meshDesc.Deserialize(br);
                // The indexer overwrites existing keys, so a repeated name keeps the last entry
                // read.
                Meshes[meshName] = meshDesc;
            }
            s.Close();

            // The textures are assigned only after every mesh has parsed. After a failure neither
            // is set, though Meshes may still hold the entries read before it.
            diffuseTexture = _atlas;
            normalTexture = _atlasN;
            return true;
        }
        catch (Exception _e)
        {
            Debug.LogError("Loading model file. " + _e.Message);
            Debug.LogError(_e.StackTrace);
            return false;
        }
    }

    public override void Cleanup()
    {
        if (diffuseTexture != null)
        {
            Resources.UnloadAsset(diffuseTexture);
            diffuseTexture = null;
        }
        if (normalTexture != null)
        {
            Resources.UnloadAsset(normalTexture);
            normalTexture = null;
        }
    }
}

public class MeshBoundsData : MeshBuilder
{
    public Bounds[] BoundingBoxes = new Bounds[0];

    /// <summary>
    /// Writes the base fields, then the count, then each bound. Deserialize reads them in the same
    /// order, so the two must change together.
    /// </summary>
    public override void Serialize(BinaryWriter _bw)
    {
        base.Serialize(_bw);

        _bw.Write((uint)BoundingBoxes.Length);
        foreach (Bounds mp in BoundingBoxes)
        {
            BoundsUtil.WriteBounds(_bw, mp);
        }
    }

    public override void Deserialize(BinaryReader _br)
    {
        base.Deserialize(_br);

        uint midPointCount = _br.ReadUInt32();
        // A count of zero gives an empty array.
        BoundingBoxes = new Bounds[midPointCount];
        for (int loop = 0; loop < midPointCount; loop++)
        {
            BoundingBoxes[loop] = BoundsUtil.ReadBounds(_br);
        }
    }
}
