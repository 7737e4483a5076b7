/*
 * Tints every material on the object's meshes and skinned meshes grey by the world light level,
 * once a game has started. It rechecks at most every 0.5 seconds. Brightness is the larger of the
 * block at the object's position and the block above it. Materials are repainted when that value
 * differs from the last one applied, or when the number of MeshFilters or SkinnedMeshRenderers
 * changes. EnableHitColor switches to a red-only tint, and Update restores grey when its countdown
 * ends.
 */
using UnityEngine;
using System;

// UpdateLightOnAllMaterials
public class UpdateLightOnAllMaterials : MonoBehaviour
{
    float lastLightValueSet = -1f;
    private float hitColorTime;
    float lastValueChange = -1f;
    private float lastCheck;
    private int numMeshFilters;
    private int numSkins;
    private float updateTime = 0.5f;
    private MeshFilter[] meshFilters;
    private SkinnedMeshRenderer[] SkinnedMeshRenderers;
    GameManager GameManager;

    protected virtual void Awake()
	{
        GameManager = (GameManager) FindObjectOfType(typeof(GameManager));
	}

    public void Reset()
    {
        lastCheck = 0.0f;
        // With lastCheck at 0, the next Update after the first half second of play passes the
        // throttle, and the forgotten value forces a repaint.
        lastLightValueSet = -1f;
    }

    protected void Update()
    {
        if (GameManager == null || GameManager.World == null || !GameManager.gameStatsManager.IsGameStarted())
        {
            return;
        }

        // This countdown runs every frame, ahead of the throttle, so the grey tint comes back
        // without waiting for the next check.
        if (hitColorTime > 0.0f)
        {
            hitColorTime -= Time.deltaTime;
            if (hitColorTime <= 0.0f)
            {
                UpdateMaterials(new Color(lastValueChange, lastValueChange, lastValueChange));
            }
        }

        if (Time.time - lastCheck < updateTime)
        {
            return;
        }
        lastCheck = Time.time;

        bool isDirty = false;

        if (!isDirty)
        {
            lastValueChange = Math.Max(GameManager.World.GetLightBrightness(World.worldToBlockPos(transform.position)),
                                       GameManager.World.GetLightBrightness(World.worldToBlockPos(transform.position + Vector3.up)));
            // Example: a reading of 0.6 against 0.4 last applied marks the object dirty.
            isDirty = lastValueChange != lastLightValueSet;
        }

        // If the light is unchanged, the component arrays are refetched so that added or removed
        // parts trigger a repaint. Otherwise they are nulled so UpdateMaterials fetches fresh
        // ones.
        if (!isDirty)
        {
            meshFilters = gameObject.GetComponentsInChildren<MeshFilter>();
            isDirty = meshFilters.Length != numMeshFilters;

            SkinnedMeshRenderers = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
            isDirty |= SkinnedMeshRenderers.Length != numSkins;
        }
        else
        {
            meshFilters = null;
            SkinnedMeshRenderers = null;
        }

        if (isDirty)
        {
            bool result = false;
            if (hitColorTime <= 0.0f)
            {
                result = UpdateMaterials(new Color(lastValueChange, lastValueChange, lastValueChange));
            }
            else
            {
                // While a hit is active, the brightness goes only into the red channel.
                result = UpdateMaterials(new Color(lastValueChange, 0.0f, 0.0f));
            }

            if (result)
            {
                // This is recorded only when at least one mesh or skin was painted. An object with
                // neither stays dirty and retries at every check.
                lastLightValueSet = lastValueChange;
            }
        }
    }

    [RPC]
    public void EnableHitColor()
    {
        UpdateMaterials(new Color(lastValueChange, 0.0f, 0.0f));
        // Paints red at once and starts a countdown of GameConstants.MinimumStep seconds, which
        // Update ends by repainting grey.
        hitColorTime = GameConstants.MinimumStep;
    }

    public void DisableHitColor()
    {
        // Repaints grey but leaves hitColorTime running.
        UpdateMaterials(new Color(lastValueChange, lastValueChange, lastValueChange));
    }

    private bool UpdateMaterials(Color colorTint)
    {
        bool result = false;

        if (meshFilters == null)
        {
            meshFilters = gameObject.GetComponentsInChildren<MeshFilter>();
        }
        // The counts are stored so that Update can detect a change in the number of children.
        numMeshFilters = meshFilters.Length;

        foreach (MeshFilter mf in meshFilters)
        {
            // Renderer.materials gives this renderer its own material instances, so the tint does
            // not change shared materials.
            foreach (Material mat in mf.renderer.materials)
            {
                mat.color = colorTint;
            }
            result = true;
        }

        if (SkinnedMeshRenderers == null)
        {
            SkinnedMeshRenderers = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
        }
        numSkins = SkinnedMeshRenderers.Length;

        foreach (SkinnedMeshRenderer skin in SkinnedMeshRenderers)
        {
            foreach (Material material in skin.renderer.materials)
            {
                material.color = colorTint;
            }
            result = true;
        }

        return result;
    }
}
