using System;
using System.Collections.Generic;
using System.Html;
using jQueryApi;

namespace Nsb.Classes
{
	public static class DomElement
	{
		/// <summary>Timer of each deferred action that still waits.</summary>
		private static readonly Dictionary<Action, int> Deferred = new Dictionary<Action, int>();

		/// <summary>
		/// Runs fn after ms; deferring the same fn again while it waits replaces the waiting one.
		/// </summary>
		public static void Defer(Action fn, int ms)
		{
			if (Deferred.ContainsKey(fn))
				Window.ClearTimeout(Deferred[fn]);
			Deferred[fn] = Window.SetTimeout(delegate
			{
				Deferred.Remove(fn);
				fn();
			}, ms);
		}

		public static int DocumentScrollTop()
		{
			return jQuery.Document.GetScrollTop();
		}
	}
}
