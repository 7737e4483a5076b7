using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Named values read from &lt;property name="..." value="..." param1="..."/&gt; nodes.
/// </summary>
public class DynamicProperties
{
    public Dictionary<string, string> Values = new Dictionary<string, string>();
    public Dictionary<string, string> Params1 = new Dictionary<string, string>();

    /// <summary>A later node of the same name replaces the earlier value.</summary>
    public void Add(XmlNode _propertyNode)
    {
        XmlElement e = (XmlElement)_propertyNode;
        string name = e.GetAttribute("name");
        Values[name] = e.GetAttribute("value");
        if (e.HasAttribute("param1"))
            Params1[name] = e.GetAttribute("param1");
    }
}
