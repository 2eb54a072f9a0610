/// <summary>
/// Where a scene stands on screen.
/// </summary>
public enum Place
{
	Left,
	Middle,
	Right
}
