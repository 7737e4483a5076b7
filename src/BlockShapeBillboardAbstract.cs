/*
 * Base for billboard shapes: it declares no cube face as drawn or full, and sets the downward
 * offset that subclasses subtract from their base heights.
 */
using UnityEngine;


public class BlockShapeBillboardAbstract : BlockShape
{   
    protected float yPosSubtract = 0.1f;

	public BlockShapeBillboardAbstract()
	{
        this.drawOuterFace = false;
        this.baseSide = 0;
        
        // Without sinking the offset is 0, so bases stay at their computed height.
        if (!GameConstants.sinkBillboards)
        {
            this.yPosSubtract = 0.0f;
        }
	}

    public override bool isRenderInnerDecoration()
    {
        return true;
    }

    public override bool isRenderFace(BlockValue _blockValue, BlockFace _face, BlockValue _adjBlockValue)
    {
        return false;
    }

    public override int getFacesDrawnFullBitfield(BlockValue _blockValue)
    {
        return 0;
    }
}
