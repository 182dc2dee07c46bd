using System.Html;

namespace Nsb.Classes
{
	public static class Inform
	{
		/// <summary>Writes the message to the page's console.</summary>
		public static void Debug(string message)
		{
			Console.Log(message);
		}
	}
}
