// Stand-in for the UniRate rating prompt plug-in: no store page opens.
public class UniRate
{
	static UniRate instance;
	public static UniRate Instance => instance ??= new UniRate();

	public void RateIfNetworkAvailable() { }
}
