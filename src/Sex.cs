/// <summary>
/// The player's sex, from the scenario's SEX setting; it picks the _H or _F variant of a scene.
/// </summary>
public enum Sex
{
	Male,
	Female
}
