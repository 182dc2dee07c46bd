// Stand-in only: the host's part of the stand-in page, which the example and the tests play in place of
// the browser and the person at it.
using System.Collections.Generic;
using System.Html;
using System.Linq;
using jQueryApi;

public static class Page
{
	// A fresh page: empty body, no timers, no handlers, the clock at 0 and a 1024x768 viewport.
	public static void Reset()
	{
		Document.Body = new Element("body");
		Window.Timers.Clear();
		jQuery.MouseMoveHandlers.Clear();
		Window.Now = 0;
		Window.InnerWidth = 1024;
		Window.InnerHeight = 768;
	}

	public static int Now { get { return Window.Now; } }

	// Lets ms of page time pass, running timers (those set by timers included) in the order they fall due.
	public static void Advance(int ms)
	{
		int end = Window.Now + ms;
		while (Window.Timers.Count > 0 && Window.Timers.Keys.First().Due <= end)
		{
			var next = Window.Timers.First();
			Window.Timers.Remove(next.Key);
			Window.Now = next.Key.Due;
			next.Value();
		}
		Window.Now = end;
	}

	// Moves the pointer to page x,y.
	public static void MoveMouse(int x, int y)
	{
		foreach (jQueryEventHandler handler in jQuery.MouseMoveHandlers.ToArray())
			handler(new jQueryEvent { PageX = x, PageY = y });
	}

	public static string Css(jQueryObject el, string name)
	{
		return el.Elements[0].Css.GetValueOrDefault(name);
	}

	// In the body, with display none on neither it nor an ancestor.
	public static bool Displayed(jQueryObject el)
	{
		for (Element e = el.Elements[0]; e != null && e.Css.GetValueOrDefault("display") != "none"; e = e.Parent)
			if (e == Document.Body) return true;
		return false;
	}
}
