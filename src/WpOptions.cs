namespace PnxDollops
{
	/// <summary>The options the page hands to Init; nothing in them is read.</summary>
	public class WpOptions
	{
	}
}
