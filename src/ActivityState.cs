/// <summary>
/// Holds an activity id with its priority, availability and drawn flag.
/// </summary>
public class ActivityState {
	public string id;
	public int priority;
	public bool available;
	public bool drawn;
}
