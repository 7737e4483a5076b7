using System.Collections.Generic;

/// <summary>
/// Named groups of entity classes, each with its draw weight, from entitygroups.xml.
/// </summary>
public class EntityGroups
{
	public static Dictionary<string, List<SEntityClassAndProb>> list = new Dictionary<string, List<SEntityClassAndProb>>();
}
