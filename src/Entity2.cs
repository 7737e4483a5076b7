using UnityEngine;

/// <summary>
/// An entity that acts: players and creatures.
/// </summary>
public class Entity2 : Entity
{
    public Inventory inventory = new Inventory();
    public Bag bag = new Bag();
    public bool isEntityInvulnerable;
    public float height = 1.8f;

    public Vector3 getHeadPosition()
    {
        return position + new Vector3(0f, height * 0.9f, 0f);
    }

    public Vector3 getBellyPosition()
    {
        return position + new Vector3(0f, height * 0.5f, 0f);
    }
    public float BlockStepsInputX;
    public float BlockStepsInputY;
}
