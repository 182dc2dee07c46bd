using System.Collections.Generic;
using System.Html;
using jQueryApi;

namespace Nsb.Classes
{
	/// <summary>
	/// Something on the page that acts on the window's timers: a loop of ticks that calls Follow()
	/// while Acting, optionally heading for the pointer.
	/// </summary>
	public class Actor
	{
		/// <summary>Milliseconds between two ticks of the actor loop.</summary>
		public const int TickMs = 20;
		/// <summary>Milliseconds the pointer rests before WhenMouseStops is called.</summary>
		public const int MouseRestMs = 250;

		public jQueryObject Element;
		public int FadeIn, FadeOut;
		/// <summary>Where the actor heads.</summary>
		public int MouseX, MouseY;
		public bool Acting;
		public bool IsFollowable = true;

		private bool _trackingDone;
		private int _loopTmr, _restTmr;
		private readonly List<int> _waitTmrs = new List<int>();

		protected virtual bool TrackingDone
		{
			get { return _trackingDone; }
			set { _trackingDone = value; }
		}

		protected virtual void Follow()
		{
		}

		public virtual void WhenMouseStops()
		{
		}

		public void StartActing()
		{
			if (!Acting) Element.FadeIn(FadeIn);
			Acting = true;
			TrackingDone = false;
			if (_loopTmr == 0) _loopTmr = Window.SetTimeout(Tick, TickMs);
		}

		public void StopActing()
		{
			Window.ClearTimeout(_loopTmr);
			_loopTmr = 0;
		}

		private void Tick()
		{
			_loopTmr = 0;
			if (!Acting) return;
			_loopTmr = Window.SetTimeout(Tick, TickMs);
			Follow();
		}

		public void FollowMouse()
		{
			jQuery.Document.MouseMove(MouseMoved);
		}

		public void UnfollowMouse()
		{
			jQuery.Document.Unbind("mousemove", MouseMoved);
			Window.ClearTimeout(_restTmr);
		}

		private void MouseMoved(jQueryEvent e)
		{
			MouseX = e.PageX;
			MouseY = e.PageY;
			StartActing();
			Window.ClearTimeout(_restTmr);
			_restTmr = Window.SetTimeout(WhenMouseStops, MouseRestMs);
		}

		/// <summary>Goes on with aw once TrackingDone is true, looking again each tick.</summary>
		public void WaitTrackingDoneAw(Awaiter.Await aw)
		{
			if (TrackingDone)
			{
				aw.Done();
				return;
			}
			int tmr = 0;
			tmr = Window.SetTimeout(delegate
			{
				_waitTmrs.Remove(tmr);
				WaitTrackingDoneAw(aw);
			}, TickMs);
			_waitTmrs.Add(tmr);
		}

		/// <summary>Clears every timer the actor holds.</summary>
		public void ResetTimers()
		{
			StopActing();
			Window.ClearTimeout(_restTmr);
			foreach (int tmr in _waitTmrs)
				Window.ClearTimeout(tmr);
			_waitTmrs.Clear();
		}
	}
}
