/*
 * Plain data classes that XmlSerializer fills from an activities root element: group elements with
 * id and name attributes, each listing activity elements.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

[XmlRoot("activities")]
public class Activities
{
	[XmlElement("group")]
	public List<Group> groups;	
}

public class Group
{
	[XmlAttribute("id")]
	public string id;
	[XmlAttribute("name")]
	public string name;
	[XmlElement("activity")]
	public List<Activity> activities;
}

public class Activity
{
	[XmlAttribute("id")]
	public string id;
	[XmlAttribute("name")]
	public string name;
    [XmlAttribute("nrjUsed")]
    public int nrjUsed;
    [XmlAttribute("nrjGiven")]
    public int nrjGiven;
    [XmlAttribute("scene")]
	public string scene;
	/// <summary>
	/// Having no attribute, drawn maps to a child element of that name.
	/// </summary>
	public bool drawn;
}
