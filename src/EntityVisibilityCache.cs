/*
 * Memoizes the owner's CanSee answer per entity id, visible and not visible alike, until
 * ClearCache; a cache miss that finds a client-controlled entity visible also stamps Time.time,
 * read back by GetLastClientTime.
 */
using System.Collections.Generic;
using UnityEngine;

public class EntityVisibilityCache
{
    private Entity2 owner;
    private float lastClientSeenTime;
    private HashSet<int> seenIds = new HashSet<int>();
    private HashSet<int> unseenIds = new HashSet<int>();

    public EntityVisibilityCache(Entity2 _e)
    {
        owner = _e;
    }

    public bool CanSeeEntity(Entity _e)
    {
        if (_e == null)
        {
            return false;
        }

        // Cached answers never expire on their own, so a target moving into or out of sight keeps
        // its old result until ClearCache.
        if (seenIds.Contains(_e.entityId))
        {
            return true;
        }

        if (unseenIds.Contains(_e.entityId))
        {
            return false;
        }

        var canSeeTarget = owner.CanSee(_e);
        if (canSeeTarget)
        {
            seenIds.Add(_e.entityId);
            if (_e.IsClientControlled())
            {
                lastClientSeenTime = Time.time;
            }
        }
        else
        {
            unseenIds.Add(_e.entityId);
        }

        return canSeeTarget;
    }

    public float GetLastClientTime()
    {
        return lastClientSeenTime;
    }

    public void ClearCache()
    {
        seenIds.Clear();
        unseenIds.Clear();
    }
}
