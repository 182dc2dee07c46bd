// Stand-in for Script#'s mscorlib additions: its compiler's attributes, Script, Number, Dictionary and Math.
using System.Collections.Generic;

namespace System.Runtime.CompilerServices
{
	// Directives to Script#'s compiler; nothing to do here.
	public sealed class IgnoreNamespaceAttribute : Attribute { }
	public sealed class AlternateSignatureAttribute : Attribute { }
	public sealed class PreserveNameAttribute : Attribute { }
	public sealed class PreserveCaseAttribute : Attribute { }
}

namespace System
{
	public static class Script
	{
		public static bool IsValue(object o) { return o != null; }
	}

	public static class Number
	{
		// As JavaScript's parseInt does with a number: truncates toward zero.
		public static int ParseInt(double n) { return (int)System.Math.Truncate(n); }
	}

	// A script object built from name/value pairs.
	public class Dictionary : Dictionary<string, object>
	{
		public Dictionary(params object[] nameValuePairs)
		{
			for (int i = 0; i < nameValuePairs.Length; i += 2)
				this[(string)nameValuePairs[i]] = nameValuePairs[i + 1];
		}
	}
}

// Script#'s Math, in the global namespace so that it takes System.Math's place in the project's files.
public static class Math
{
	private static readonly System.Random Generator = new System.Random();
	public const double PI = System.Math.PI;
	public static double Random() { return Generator.NextDouble(); }
	public static double Floor(double d) { return System.Math.Floor(d); }
	public static double Sqrt(double d) { return System.Math.Sqrt(d); }
	public static double Atan2(double y, double x) { return System.Math.Atan2(y, x); }
	public static double Sin(double a) { return System.Math.Sin(a); }
	public static double Cos(double a) { return System.Math.Cos(a); }
}
