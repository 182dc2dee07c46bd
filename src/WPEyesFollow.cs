/*
 * Attaches one flirting, mouse-following pair of eyes to the page, deferred by 2000 ms after
 * EyesOn. When the mouse stops, the eyes look at a Donation heading after 3 s. They then wander to
 * random table cells in #content through one rescheduled timer, _nxtTmr. EyesOff cancels that
 * timer and removes the eyes.
 */
using System;
using System.Html;
using System.Runtime.CompilerServices;
using Nsb.Classes;
using PnxDollops;
using jQueryApi;

namespace WPEyes
{
	public class WPEyesFollow : EyesFollow
	{
		private static WPEyesFollow _eyes;
		private static Action _showEyes;

		private static jQueryObject Donation
		{
			get
			{
				// Targets the first h3 whose text contains "Donation"; with none on the page,
				// MoveNext skips it and wanders on to the cells.
				return jQuery.Select("h3:contains('Donation')");
			}
		}

		private jQueryObject RandomPlace
		{
			get
			{
				var allTd = jQuery.Select("td", jQuery.Select("#content"));
				var num = Formulas.RandomOf(allTd.Length - 1);
				return allTd.Eq(num);
			}
		}

		private int _nxtTmr;

        [PreserveName, PreserveCase]
		public static void Init(WpOptions opts)
		{
			Inform.Debug("EyesFollow loaded");
			EyesOn();
		}

		public static void EyesOn()
		{
			// The delegate is built once and reused on later calls.
			_showEyes = _showEyes ?? (Action)delegate
			                   {
								_eyes = new WPEyesFollow();
								_eyes.Flirting(true);
								_eyes.Element.AppendTo(Document.Body);
								_eyes.FollowMouse();
			                   };
			DomElement.Defer(_showEyes, 2000);
		}

		public static void EyesOff()
		{
			if (_eyes != null)
			{
				Window.ClearTimeout(_eyes._nxtTmr);
				_eyes.HideEyes();
				_eyes.Element.Remove();
				_eyes = null;
			}
		}

		public override void WhenMouseStops()
		{
			MoveNext(3000, Donation);
		}

		void MoveNext(int ms, jQueryObject el)
        {
            // Clearing first keeps a single chain running. While tracking is unfinished, the same
            // element is retried after the same delay.
            Window.ClearTimeout(_nxtTmr);
	        _nxtTmr= Window.SetTimeout(delegate
			{
				if (TrackingDone)
				{
					if (el.Length > 0) MoveToElement(el);
                    MoveNext(Formulas.RandomOf(6000) + 3000, RandomPlace);
				}
				else MoveNext(ms, el);
            }, ms);
        }
	}
}
