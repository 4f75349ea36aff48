// Stand-in for the UniRate rating prompt plug-in: records that a rating was asked for.
public class UniRate
{
	static UniRate instance;
	public static UniRate Instance => instance ??= new UniRate();

	/// <summary>True once RateIfNetworkAvailable has been called.</summary>
	public bool ratePrompted;

	public void RateIfNetworkAvailable() { ratePrompted = true; }
}
