/*
 * Maps an XML index of scenarios to objects, each with an id, filename, title and two text blocks.
 * ScenariosManager loads that file the same way the scenario loader does, publishes the result in
 * a static field and sends OnScenariosLoaded.
 */
using System.Collections.Generic;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.IO;
using UnityEngine;

[XmlRoot("scenarios")]
public class Scenarios
{
	[XmlElement("scenario")]
	public List<ScenarioInfo> scenarios;

	public Scenarios()
	{
	}
}

public class ScenarioInfo
{
	[XmlAttribute("id")]
	public string id;
	[XmlAttribute("filename")]
	public string filename;
	[XmlAttribute("title")]
	public string title;
	[XmlElement("briefing")]
	public Briefing briefing;
	[XmlElement("info")]
	public Briefing info;

	public ScenarioInfo()
	{
	}
}

public class Briefing
{
	/// <summary>
	/// The element's inner text becomes data, so each text block holds plain text.
	/// </summary>
	[XmlText]
	public string data;

	public Briefing()
	{
	}
}

public class ScenariosManager : MonoBehaviour
{
	public static Scenarios scenarios = null;
	
	public ScenariosManager()
	{
	}
	
	public void Load(string filename)
	{
		string path;
		
		// Editor runs read from an XML subfolder of the data path, while other builds read from
		// the data path itself.
		if (Application.isEditor)
		{
			path = Application.dataPath + "/XML/" + filename;
		}
		else
		{
			path = Application.dataPath + "/" + filename;
		}
		
		XmlSerializer serializer = new XmlSerializer(typeof(Scenarios));
		FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
		scenarios = (Scenarios)serializer.Deserialize(fileStream);
		fileStream.Close();
		
		gameObject.SendMessage("OnScenariosLoaded", "scenarios", SendMessageOptions.DontRequireReceiver);
	}
}
