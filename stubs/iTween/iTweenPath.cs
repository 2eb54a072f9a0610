// Stand-in for iTween's iTweenPath: a named path of points set in the scene, looked up by name.
using System.Collections.Generic;
using UnityEngine;

public class iTweenPath : MonoBehaviour
{
	static readonly Dictionary<string, iTweenPath> _paths = new Dictionary<string, iTweenPath>();

	public string pathName = "";
	public List<Vector3> nodes = new List<Vector3>();

	void Awake()
	{
		_paths[pathName] = this;
	}

	public static Vector3[] GetPath(string requestedName)
	{
		iTweenPath path;
		return _paths.TryGetValue(requestedName, out path) ? path.nodes.ToArray() : null;
	}
}
