/*
 * Stores one texture rectangle per block face in a six-slot array: slot 0 top, 1 bottom, 2 north,
 * 3 west, 4 south, 5 east, as the six-face constructor assigns them. The three-rectangle
 * constructor puts the same side rectangle into slots 2 to 5.
 */
using UnityEngine;

public class BlockUVCoordinates
{
    private readonly Rect[] blockFaceUvCoordinates = new Rect[6];

    public BlockUVCoordinates(Rect topUvCoordinates, Rect sideUvCoordinates, Rect bottomUvCoordinates)
    {
        this.BlockFaceUvCoordinates[0] = topUvCoordinates;
        this.BlockFaceUvCoordinates[1] = bottomUvCoordinates;
        this.BlockFaceUvCoordinates[2] = sideUvCoordinates;
        this.BlockFaceUvCoordinates[4] = sideUvCoordinates;
        this.BlockFaceUvCoordinates[3] = sideUvCoordinates;
        this.BlockFaceUvCoordinates[5] = sideUvCoordinates;
    }

    public BlockUVCoordinates(
        Rect topUvCoordinates,
        Rect bottomUvCoordinates,
        Rect northUvCoordinates,
        Rect southUvCoordinates,
        Rect westUvCoordinates,
        Rect eastUvCoordinates)
    {
        this.BlockFaceUvCoordinates[0] = topUvCoordinates;
        this.BlockFaceUvCoordinates[1] = bottomUvCoordinates;
        this.BlockFaceUvCoordinates[2] = northUvCoordinates;
        this.BlockFaceUvCoordinates[4] = southUvCoordinates;
        this.BlockFaceUvCoordinates[3] = westUvCoordinates;
        this.BlockFaceUvCoordinates[5] = eastUvCoordinates;
    }

    public Rect[] BlockFaceUvCoordinates
    {
        // Hands out the array itself, so writes through it change what this object holds.
        get => this.blockFaceUvCoordinates;
    }
}
