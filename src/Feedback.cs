/// <summary>
/// The outcome an activity's scene shows: good, bad, or a rise of mental load, fatigue or pain.
/// </summary>
public enum Feedback
{
	None,
	Bad,
	Good,
	MentalIncrease,
	FatigueIncrease,
	PainIncrease
}
