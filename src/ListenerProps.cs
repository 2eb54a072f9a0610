/// <summary>
/// Holds a listener type and name, with an empty constructor.
/// </summary>
public class ListenerProps {
	public string type;
	public string name;

	public ListenerProps()
	{
	}
}
