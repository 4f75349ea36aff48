/// <summary>
/// A gate on named game events: GateKeeper opens it, and drops it, once CheckState returns true for
/// an event. By default that is any of the events it was made with; subclasses decide for
/// themselves.
/// </summary>
public class GateTrigger
{
	protected string[] mEvents;

	public GateTrigger(params string[] args)
	{
		mEvents = args;
	}

	public virtual bool CheckState(string eventName)
	{
		return System.Array.IndexOf(mEvents, eventName) >= 0;
	}
}
