using System;
using System.Collections.Generic;
using System.Html;

namespace Awaiter
{
	/// <summary>
	/// A chain of steps run in order. Each step gets this Await and calls Done() when the next one may
	/// run; Commit() starts the chain, which runs at once until a step waits.
	/// </summary>
	public class Await
	{
		private readonly List<Action<Await>> _steps = new List<Action<Await>>();
		private int _next;

		/// <summary>Runs fn and goes on.</summary>
		public Await AddDx(Action<Await> fn)
		{
			_steps.Add(delegate(Await aw) { fn(aw); aw.Done(); });
			return this;
		}

		/// <summary>Runs fn and waits until it calls Done().</summary>
		public Await AddAw(Action<Await> fn)
		{
			_steps.Add(fn);
			return this;
		}

		public Await AddFn(Action fn)
		{
			return AddDx(delegate { fn(); });
		}

		public Await AddFn<T>(Action<T> fn, T arg)
		{
			return AddDx(delegate { fn(arg); });
		}

		public Await Sleep(int ms)
		{
			return AddAw(delegate(Await aw) { Window.SetTimeout(aw.Done, ms); });
		}

		public void Done()
		{
			if (_next < _steps.Count)
				_steps[_next++](this);
		}

		public void Commit()
		{
			Done();
		}
	}
}
