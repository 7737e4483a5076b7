/// <summary>
/// Holds per-block properties such as friction, hardness, light and solidity flags, and keeps a
/// static registry of blocks by name. The static constructor creates the registry and placeholder
/// Air, Water and Lava instances. Each block built with an id then registers itself under that id,
/// and the ids "water" and "lava" also replace the matching placeholder. GetBlockByName returns
/// null for an unknown name.
/// </summary>
public class Block2 {
    public static Block2 Air;
    public static Block2 Water;
    public static Block2 Lava;
    public static System.Collections.Generic.Dictionary<string, Block2> AllBlocks;
    public float Friction;
    public float Hardness;
    public StepSound StepSound;
    public bool IsSolid;
    public bool IsOpaque;
    public int LightOpacity;
    public bool IsNotSolid;
    public string DisplayName;
    public string Material;
    public string Texture;
    public string DropName;
    public int LightValue;
    public bool IsTransparent;
    public int MaxDamage = 6;
    public int Durability;
    public float Weight = 1f;
    private string id;
    private float frictionXZ = 1f;
    private float frictionY = 1f;
    public bool IsFlammable;
    public bool IsLiquid;
    public bool IsPlant;
    public int Mass;

    /// <summary>
    /// Leaves id null and does not register the instance; the static placeholders are built this
    /// way.
    /// </summary>
    public Block2() {
    }

    public Block2(string _id) {
        id = _id;
        IsOpaque = true;
        IsSolid = true;
        StepSound = StepSound.stone;
        LightOpacity = 0;
        Durability = 2;
        if (id.Equals("water")) {
            Water = this;
        }
        if (id.Equals("lava")) {
            Lava = this;
        }
        // Assigning through the indexer means a later block with the same id replaces the earlier
        // one instead of throwing.
        AllBlocks[_id] = this;
    }

    static Block2() {
        AllBlocks = new System.Collections.Generic.Dictionary<string, Block2>();
        Air = new Block2();
        Water = new Block2();
        Lava = new Block2();
    }

    public void SetFriction(float _xz, float _y) {
        frictionXZ = _xz;
        frictionY = _y;
    }

    public static Block2 GetBlockByName(string _name) {
        if (!AllBlocks.ContainsKey(_name)) {
            return null;
        }
        return AllBlocks[_name];
    }

    public float GetFrictionXZ() {
        return frictionXZ;
    }

    public float GetFrictionY() {
        return frictionY;
    }
}
