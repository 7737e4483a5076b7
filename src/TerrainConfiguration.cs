/// <summary>
/// Holds terrain settings as process-wide statics, shared by every reader. Heights and thresholds
/// such as max Y 256, sky 255, snow caps 128, snow 138, default density 128 and the two cave layers
/// are const, so they compile into callers and changes need a rebuild. Water level, vegetation and
/// tree densities, density factors and noise frequency factors are mutable statics.
/// CONF_MOUNTAIN_DENS_FAKTOR, CONF_TEMPERATURE_FAKTOR and CONF_HUMIDITY_FAKTOR have no initializer
/// and start at 0.
/// </summary>
public class TerrainConfiguration
{
    public static int CONF_WATER_LEVEL = 32; // the height of the "sea"
    public const int CONF_MAX_Y = 256;
    public const int CONF_GROUND_LEVEL = 0;
    public const int CONF_SNOW_CAPS_LEVEL = 128;
	public const int CONF_SNOW_LEVEL = 138;
    public const int CONF_SKY_LEVEL = 255;
    public static float CONF_OVERALL_VEG_DENS = 0.5f; // in percent
    public static float CONF_TREE_DENS = 0.5f; // in percent
    public const float CONF_HILLFLATTER = 1.0f; // factor for HillDens
    public const float CONF_MOUNTAIN_FLATTER = 1.0f; // factor for MountainDens
    public static float CONF_HILL_DENS_FAKTOR = 1.0f;
    public static float CONF_OCEAN_DENS_FAKTOR = 1.0f;
    public static float CONF_RIVER_DENS_FAKTOR = 1.0f;
    public static float CONF_MOUNTAIN_DENS_FAKTOR;
    public static float CONF_CAVES_DENS_FAKTOR = 1.0f;
    // Denominators / Frequency
    public static float CONF_BASE_TERRAIN_FAKTOR = 0.004f;
    public static float CONF_BASE_OCEAN_FAKTOR = 0.009f;
    public static float CONF_BASE_RIVER_FAKTOR = 0.0008f;
    public static float CONF_BASE_MOUNTAIN_FAKTOR = 0.001f;
    public static float CONF_HIGH_MOUNTAIN_FAKTOR = 0.002f;
    public static float CONF_BASE_HILL_FAKTOR = 0.006f;
    public static float CONF_HIGH_HILL_FAKTOR = 0.008f;
    public static float CONF_BASE_CAVE_FAKTOR = 0.002f;
    public static float CONF_BASE_TEMP_FAKTOR = 0.0005f;
    public static float CONF_BASE_HUMI_FAKTOR = 0.0005f;
    public static float CONF_TEMPERATURE_FAKTOR;
    public static float CONF_HUMIDITY_FAKTOR;
	public const int CONF_DEFAULT_DENSITY = 128;
    public const float CONF_CAVE_LAYER = -0.7f;
    public const float CONF_INNER_CAVE_LAYER = -0.59999996f;
}
