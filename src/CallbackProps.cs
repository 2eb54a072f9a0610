/// <summary>
/// Holds a callback name, with an empty parameterless constructor.
/// </summary>
public class CallbackProps {

	public string name;
	
	public CallbackProps()
	{
	}
}
