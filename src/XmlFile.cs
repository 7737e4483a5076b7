using System.IO;
using System.Xml;
using UnityEngine;

/// <summary>
/// A loaded xml document with the name it came from.
/// </summary>
public class XmlFile
{
	public XmlDocument XmlDoc;

	public string Filename;

	/// <summary>
	/// A config by name, from the data folder's Data/Config.
	/// </summary>
	public XmlFile(string _name) : this(GameUtils.GetDataPath(GameConstants.ConfigFolder), _name + GameConstants.XmlFileExtension)
	{
	}

	public XmlFile(string _directory, string _filename)
	{
		Filename = _filename;
		XmlDoc = new XmlDocument();
		XmlDoc.Load(Path.Combine(_directory, _filename));
	}

	/// <summary>
	/// A text asset; with none (missing art) the document stays empty.
	/// </summary>
	public XmlFile(TextAsset _asset)
	{
		XmlDoc = new XmlDocument();
		if (_asset != null)
		{
			Filename = _asset.name;
			XmlDoc.LoadXml(_asset.text);
		}
	}
}
