// Stand-in for Script#'s System.Html: the browser window's timers and size, the document's body, its
// elements and the console. Timers run on a virtual clock that the host's part (Page) advances.
using System.Collections.Generic;
using System.Linq;

namespace System.Html
{
	public class Element
	{
		public readonly string Tag;
		public string Text;
		public readonly Dictionary<string, string> Attributes = new Dictionary<string, string>();
		public readonly Dictionary<string, string> Css = new Dictionary<string, string>();
		public Element Parent;
		public readonly List<Element> Children = new List<Element>();

		public Element(string tag) { Tag = tag; }
	}

	public static class Document
	{
		public static Element Body = new Element("body");
	}

	public static class Window
	{
		public static int InnerWidth = 1024, InnerHeight = 768;
		internal static int Now, LastId;
		internal static readonly SortedDictionary<(int Due, int Id), Action> Timers = new SortedDictionary<(int Due, int Id), Action>();

		public static int SetTimeout(Action callback, int milliseconds)
		{
			Timers.Add((Now + milliseconds, ++LastId), callback);
			return LastId;
		}

		public static void ClearTimeout(int id)
		{
			Timers.Remove(Timers.Keys.FirstOrDefault(key => key.Id == id));
		}
	}

	public static class Console
	{
		public static void Log(string message) { System.Console.WriteLine(message); }
	}
}
