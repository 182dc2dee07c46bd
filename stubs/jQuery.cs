// Stand-in for Script#'s jQueryApi: building, selecting, placing and animating elements of the stand-in
// page with plain layout (an element's page offset is the sum of its own and its ancestors' CSS
// top/left), and the document's mousemove binding.
using System;
using System.Collections.Generic;
using System.Html;
using System.Linq;
using System.Text.RegularExpressions;

namespace jQueryApi
{
	public enum EffectEasing { Linear }

	public class jQueryPosition { public int Top, Left; }

	public class jQueryEvent { public int PageX, PageY; }

	public delegate void jQueryEventHandler(jQueryEvent e);

	public static class jQuery
	{
		// The stand-in binds mousemove on the document alone.
		internal static readonly List<jQueryEventHandler> MouseMoveHandlers = new List<jQueryEventHandler>();

		public static jQueryObject Document { get { return new jQueryObject(); } }

		// One element: <tag name='value' .../> or <tag name='value' ...>text</tag>.
		public static jQueryObject FromHtml(string html)
		{
			Match m = Regex.Match(html, @"^<(\w+)((?:\s+\w+='[^']*')*)\s*(?:/>|>([^<]*)</\1>)$");
			var e = new Element(m.Groups[1].Value) { Text = m.Groups[3].Value };
			foreach (Match a in Regex.Matches(m.Groups[2].Value, @"(\w+)='([^']*)'"))
				e.Attributes[a.Groups[1].Value] = a.Groups[2].Value;
			foreach (Match d in Regex.Matches(e.Attributes.GetValueOrDefault("style", ""), @"([\w-]+)\s*:\s*([^;]*)"))
				e.Css[d.Groups[1].Value] = d.Groups[2].Value.Trim();
			return new jQueryObject(e);
		}

		public static jQueryObject Select(string selector)
		{
			return Select(selector, new jQueryObject(System.Html.Document.Body));
		}

		// tag, #id or tag:contains('text'), among the context's descendants in document order.
		public static jQueryObject Select(string selector, jQueryObject context)
		{
			Match m = Regex.Match(selector, @"^(#?)(\w+)(?::contains\('([^']*)'\))?$");
			return new jQueryObject(context.Elements.SelectMany(Descendants).Where(e =>
				(m.Groups[1].Value == "#" ? e.Attributes.GetValueOrDefault("id") : e.Tag) == m.Groups[2].Value
				&& TextOf(e).Contains(m.Groups[3].Value)).ToArray());
		}

		private static IEnumerable<Element> Descendants(Element e)
		{
			return e.Children.SelectMany(c => Descendants(c).Prepend(c));
		}

		private static string TextOf(Element e)
		{
			return e.Text + string.Concat(e.Children.Select(TextOf));
		}
	}

	public class jQueryObject
	{
		internal readonly Element[] Elements;

		internal jQueryObject(params Element[] elements) { Elements = elements; }

		public int Length { get { return Elements.Length; } }

		public jQueryObject Eq(int index)
		{
			// A negative index gives an empty selection here, unlike jQuery, where eq(-1) picks
			// the last element.
			return new jQueryObject(Elements.Skip(index).Take(index < 0 ? 0 : 1).ToArray());
		}

		public jQueryObject AppendTo(jQueryObject target) { return AppendTo(target.Elements[0]); }

		public jQueryObject AppendTo(Element parent)
		{
			Remove();
			foreach (Element e in Elements)
			{
				e.Parent = parent;
				parent.Children.Add(e);
			}
			return this;
		}

		public jQueryObject Append(jQueryObject child)
		{
			child.AppendTo(Elements[0]);
			return this;
		}

		public jQueryObject Remove()
		{
			foreach (Element e in Elements)
			{
				e.Parent?.Children.Remove(e);
				e.Parent = null;
			}
			return this;
		}

		public jQueryObject CSS(string name, string value)
		{
			foreach (Element e in Elements) e.Css[name] = value;
			return this;
		}

		// A CSS value, else an attribute, in whole px.
		private static int Px(Element e, string name)
		{
			return Px(e.Css.GetValueOrDefault(name) ?? e.Attributes.GetValueOrDefault(name) ?? "0");
		}

		private static int Px(string value)
		{
			return (int)double.Parse(value.Replace("px", ""), System.Globalization.CultureInfo.InvariantCulture);
		}

		public jQueryPosition Position()
		{
			return new jQueryPosition { Top = Px(Elements[0], "top"), Left = Px(Elements[0], "left") };
		}

		public jQueryPosition GetOffset()
		{
			var p = new jQueryPosition();
			for (Element e = Elements[0]; e != null; e = e.Parent)
			{
				p.Top += Px(e, "top");
				p.Left += Px(e, "left");
			}
			return p;
		}

		public int GetWidth() { return Px(Elements[0], "width"); }

		// Moves the named px properties linearly over the duration, a step every 13ms, then calls back once.
		public jQueryObject Animate(Dictionary properties, int duration, EffectEasing easing, Action callback)
		{
			int start = Window.Now;
			var from = Elements.Select(e => properties.Keys.ToDictionary(name => name, name => Px(e, name))).ToArray();
			Action step = null;
			step = delegate
			{
				double f = System.Math.Min(1, (Window.Now - start) / System.Math.Max(duration, 1.0));
				for (int i = 0; i < Elements.Length; i++)
					foreach (var p in properties)
						Elements[i].Css[p.Key] = (int)(from[i][p.Key] + (Px((string)p.Value) - from[i][p.Key]) * f) + "px";
				if (f < 1) Window.SetTimeout(step, 13);
				else callback();
			};
			Window.SetTimeout(step, 13);
			return this;
		}

		/// <summary>
		/// This shows the elements at once and ignores the duration, unlike jQuery, whose fadeIn
		/// animates opacity over that time; FadeOut below likewise hides at once.
		/// </summary>
		public jQueryObject FadeIn(int duration) { return CSS("display", "block"); }

		public jQueryObject FadeOut(int duration) { return CSS("display", "none"); }

		public jQueryObject MouseMove(jQueryEventHandler handler)
		{
			jQuery.MouseMoveHandlers.Add(handler);
			return this;
		}

		/// <summary>
		/// This removes the handler whatever eventName is given, unlike jQuery, which unbinds it
		/// only from the named event.
		/// </summary>
		public jQueryObject Unbind(string eventName, jQueryEventHandler handler)
		{
			jQuery.MouseMoveHandlers.Remove(handler);
			return this;
		}

		// The stand-in page does not scroll.
		public int GetScrollTop() { return 0; }
	}
}
