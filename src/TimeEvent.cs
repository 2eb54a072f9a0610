/// <summary>
/// Ties an activity id to a week, day and dayTime slot.
/// </summary>
public class TimeEvent {
	
	public int week;
	public int day;
	public int dayTime;
	public string activityId;
	
}
