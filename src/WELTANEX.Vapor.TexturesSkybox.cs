// TexturesSkybox
using System;
using UnityEngine;

public class TexturesSkybox
{
    public string clouds;
    public string sun;
    public string moon;

    public bool LoadSkybox(XmlFile _xmlFile)
    {
        bool result = false;
        try
        {
        }
        catch (Exception ex)
        {
            // On any exception this logs the XML file's name with the message, logs a line saying
            // texture loading was aborted, and returns false.
            Debug.LogError("Loading and parsing texture xml " + _xmlFile.Filename + " (" + ex.Message + ")");
            Debug.LogError("Loading of textures aborted due to errors!");
            return false;
        }
        return result;
    }
}
