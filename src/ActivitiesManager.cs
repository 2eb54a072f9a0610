/*
 * Loads the activities XML into a static Activities that every caller shares, then sends an
 * OnScenarioLoaded message to this GameObject. getActivityById reads that static field, so Load
 * must run first.
 */
using UnityEngine;
using System.IO;
using System.Xml.Serialization;

public class ActivitiesManager : MonoBehaviour {
	public static Activities activities;
	
	public ActivitiesManager() {
	}
	
	public void Load(string filename)
	{
		string filepath;
		// In the editor, the file sits in an XML subfolder of the data path.
		if(Application.isEditor) {
			filepath = Application.dataPath + "/XML/" + filename;
		} else {
			filepath = Application.dataPath + "/" + filename;
		}		
		
		var serializer = new XmlSerializer(typeof(Activities));
	    FileStream stream = new FileStream(filepath, FileMode.Open, FileAccess.Read, FileShare.Read);			
		activities = (Activities)serializer.Deserialize(stream);
		stream.Close();
		
		gameObject.SendMessage("OnScenarioLoaded", "activities", SendMessageOptions.DontRequireReceiver);
	}
	
	public static Activity getActivityById(string id) {
		foreach(Group group in activities.groups) {
			// Groups are scanned in order, so the first group holding a matching id wins. If no
			// group matches, the method returns null.
			Activity findActivity = group.activities.Find(delegate(Activity obj) {
				return obj.id == id;
			});
			
			if(findActivity!=null) {
				return findActivity;
			}	
		}
		return null;
	}
}
