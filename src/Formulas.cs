using System;

namespace Nsb.Classes
{
	public static class Formulas
	{
		/// <summary>A whole number from 0 to n, both included.</summary>
		public static int RandomOf(int n)
		{
			return Number.ParseInt(Math.Random() * (n + 1));
		}
	}
}
