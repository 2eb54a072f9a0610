/*
 * Deserializes a scenario XML file into the shared static scenario and sends OnScenarioLoaded to
 * components on the same object. GetTextById then returns the data of the first text whose id
 * matches, or null when none does. Load must run before any lookup.
 */
using System.Xml.Schema;
using System.Xml.Serialization;
using System.IO;
using UnityEngine;

public class ScenarioManager : MonoBehaviour
{
	public static Scenario scenario = null;

	public ScenarioManager()
	{
	}

	public void Load(string filename)
	{
		string path;

		if(Application.isEditor)
		{
			path = Application.dataPath + "/XML/" + filename;
		} else
		{
			path = Application.dataPath + "/" + filename;
		}

		XmlSerializer serializer = new XmlSerializer(typeof(Scenario));
		FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
		scenario = (Scenario)serializer.Deserialize(fileStream);
		fileStream.Close();

		gameObject.SendMessage("OnScenarioLoaded", "scenario", SendMessageOptions.DontRequireReceiver);
	}

	public static string GetTextById(string id)
	{
		Text text = scenario.texts.Find(delegate(Text obj)
		{
			return obj.id == id;
		});

		if(text != null)
		{
			return text.data;
		} else
		{
			return null;
		}
	}
}
