/*
 * XmlSerializer model of a scenario document: a scenario root holding repeated setting, text,
 * init, callback, listener and activity elements. Conditional logic is written as nested if
 * elements mapped to Action. An Action's condition and true/false attributes stay raw strings, and
 * each Action can hold further if elements, so branches nest to any depth.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;

[XmlRoot("scenario")]
public class Scenario
{
    [XmlElement("setting")]
    public List<Setting> settings;
	
	[XmlElement("text")]
    public List<Text> texts;

    [XmlElement("init")]
    public List<Init> inits;
	
	[XmlElement("callback")]
    public List<Callback> callbacks;
	
	[XmlElement("listener")]
    public List<Listener> listeners;
	
	[XmlElement("activity")]
    public List<ActivityProps> activities;
}

public class Setting
{
	[XmlAttribute("id")]
    public string id;
	[XmlAttribute("value")]
    public string value;
}

public class Text
{
	[XmlAttribute("id")]
    public string id;
	[XmlText]
	public string data;
}

public class Init
{
	[XmlAttribute("method")]
    public string method;
}

public class Listener
{
	[XmlAttribute("id")]
    public string id;
	/// <summary>
	/// XmlElement on an array maps each repeated if child directly, with no wrapping element around
	/// them.
	/// </summary>
	[XmlElement("if")]
	public Action[] actions;
}

public class Callback
{
	[XmlAttribute("id")]
    public string id;
	[XmlElement("if")]
	public Action[] actions;
}

public class ActivityProps
{
	[XmlAttribute("id")]
    public string id;
	[XmlAttribute("available")]
    public string available;
	/// <summary>
	/// priority is parsed as an integer, so a non-numeric value makes deserialization fail. The
	/// other attributes, available included, stay strings.
	/// </summary>
	[XmlAttribute("priority")]
    public int priority;
	[XmlAttribute("popup")]
	public string popup;
	
	[XmlElement("click")]
	public Click click;
	[XmlElement("noclick")]
	public NoClick noclick;
}

public class Click
{
	[XmlElement("if")]
	public Action[] actions;
}

public class NoClick
{
	[XmlElement("if")]
	public Action[] actions;
}

public class Action
{
	[XmlAttribute("condition")]
    public string condition;
	[XmlAttribute("true")]
    public string actionsTrue;
	[XmlAttribute("false")]
    public string actionsFalse;
	[XmlElement("if")]
	public Action[] actions;
}
