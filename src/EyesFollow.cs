/*
 * Draws a pair of eyes as absolutely positioned divs and steers them toward a target point. MoveTo
 * sets the target, starts acting, waits for tracking to settle, then lets the eyes stare if
 * flirting is on. Each Follow call eases the eyeball box toward the target, and Track then aims
 * both pupils at it. Follow snapshots positions before and after Track and stops acting once
 * nothing moved. Stare saves a pose, animates the pupils with following off, and PopPupils
 * restores both.
 */
using System;
using System.Collections.Generic;
using System.Html;
using System.Runtime.CompilerServices;
using jQueryApi;
using Awaiter;
using Nsb.Classes;

namespace WPEyes
{
	[IgnoreNamespace]
	public class EyesFollow : Nsb.Classes.Actor
	{
	    /// <summary>
	    /// Inside the 17px radius a pupil shifts by distance / 1.7, so at distance 17 it reaches
	    /// 10px, the same fixed shift used beyond the radius, and it never jumps.
	    /// </summary>
	    private const double PupilOffsetDivisor = 1.7;
		private static string PluginPath = "/wp-content/plugins/wordpress-eyesfollow-plugin/Eyes";

	    private static readonly string EyeballsImg = PluginPath + "/eye2.gif";
	    private static readonly string PupilsImg = PluginPath + "/pupils.gif";

	    public readonly jQueryObject EyeBalls;
	    public readonly jQueryObject Pupil1;
	    public readonly jQueryObject Pupil2;
	    private readonly EyesPoint _here;
	    /// <summary>
	    /// Poses pushed by Stare and popped last-in-first-out by PopPupils.
	    /// </summary>
	    private readonly List<EyesPoint> _pointStack;
	    private readonly EyesPoint _afterPt;
	    private readonly EyesPoint _beforePt;

	    private double _angle1, _angle2, _fx, _fy;
	    public double EyesOffsetHorz;
	    private bool _doFlirting; 
		private int _d1, _d2;
		public int MarginBottom;


		[AlternateSignature]
		public static extern EyesFollow BodyEyes();

		public EyesFollow()
		{
		    _here = new EyesPoint(0, 0);
		    _pointStack = new List<EyesPoint>();
            EyesOffsetHorz = .333;
            MarginBottom = 18;
        
			_afterPt = new EyesPoint(0, 0);
			_beforePt = new EyesPoint(0, 0);

            // The container starts hidden, and the pupil boxes sit inside the 69x34 eyeball box,
            // so pupil CSS positions are relative to it.
            var eyes = jQuery.FromHtml("<div style='position:absolute;top:0px;left:0px;width:69px;height:34px;display:none'/>");

            Element = eyes;
            EyeBalls = jQuery.FromHtml("<div style='position:absolute;top:0px;left:0px;width:69px;height:34px;'/>").AppendTo(eyes);
            Pupil1 = jQuery.FromHtml("<div style='position:absolute;top:13px;left:13px;width:12px;height:13px;'/>").AppendTo(EyeBalls);
            Pupil2 = jQuery.FromHtml("<div style='position:absolute;top:13px;left:26px;width:12px;height:13px;'/>").AppendTo(EyeBalls);
            EyeBalls.Append(jQuery.FromHtml("<img src='" + EyeballsImg + "' width='69' height='34'/>"));
            Pupil1.Append(jQuery.FromHtml("<img src='" + PupilsImg + "' width='13' height='13'/>"));
            Pupil2.Append(jQuery.FromHtml("<img src='" + PupilsImg + "' width='13' height='13'/>"));
			FadeIn = 900;
			FadeOut = 500;
		}

		public static EyesFollow BodyEyes(bool flirting)
		{
			// Called through the parameterless signature, flirting arrives undefined, so
			// Script.IsValue makes it default to true.
			EyesFollow eyes = new EyesFollow().Flirting(!Script.IsValue(flirting) ? true : flirting);
			eyes.Element.AppendTo(Document.Body);
			return eyes;
		}

        public EyesFollow MoveTo(int x, int y)
        {
            new Await()
                .AddDx((l) =>
                {
                    _here.Y=MouseY = y;
                    _here.X=MouseX = x;
                    StartActing();
                })
                .AddAw(WaitTrackingDoneAw)
                .AddFn(Flirt)
                .Commit();

            return this;
        }

        public EyesFollow MoveToElement(jQueryObject el)
        {
            // Aims a third of the way across the element (EyesOffsetHorz) and 18px below its top;
            // a 300px-wide element at left 100 gives x = 199.
            return MoveTo(el.GetOffset().Left + Number.ParseInt(el.GetWidth() * EyesOffsetHorz),
                        el.GetOffset().Top + MarginBottom);
        }

		public EyesFollow HideEyes()
		{
			Acting = false;
		    // After 200 ms the hide goes ahead only if Acting is still false, sending the eyes to
		    // a random point in the window and fading them out.
		    Window.SetTimeout(delegate
		    {
				if (Acting == false)
				{
					UnfollowMouse();
					MoveTo(
                        Number.ParseInt(Math.Random() * Window.InnerWidth), 
                        Number.ParseInt(Math.Random() * Window.InnerHeight));
					Element.FadeOut(FadeOut);
				}
			}, 200);

            return this;
		}

        public void Flirt()
        {
            if (_doFlirting)
               Stare(350);
        }

        public EyesFollow Flirting(bool flirting)
        {
            _doFlirting = flirting;
            return this;
        }

		public void Stare(int ms)
		{
			// Holds the left pupil at (13,13) and the right at (9,13) in its own eye's frame for
			// ms, then PopPupils restores the saved pose with 145 as its animation time.
			new Await()
                .AddFn(PushEyes)
				.AddDx((l) =>
					{
						MovePupil(Pupil1, 13, 13, 200);
						MovePupil(Pupil2, 9, 13, 200);
					})
				.AddAw(WaitTrackingDoneAw)
				.Sleep(ms)
				.AddFn(PopPupils, 145)
				.Commit();
		}

		public void Destroy()
		{
			Element.Remove();
			ResetTimers();
		}

	    private void MovePupil(jQueryObject pupil, int x, int y, int ms)
		{
			// With IsFollowable off, Track leaves the animated pupils alone; TrackingDone stays
			// false until the animation's callback sets it.
			IsFollowable = false;
			TrackingDone = false;
		    // Right-pupil coordinates are relative to the right eye, 34px further right, so x 9
		    // becomes 43.
		    if (pupil==Pupil2) x += 34;
            pupil.Animate(new Dictionary("top", y+"px", "left", x+"px"), ms, jQueryApi.EffectEasing.Linear, () => { TrackingDone = true; });
		}

		private void PushEyes()
		{
			_pointStack.Add(new EyesPoint(_here.X,_here.Y).Collect(this));
		}

		private void PopPupils(int ms)
		{
			if (_pointStack.Count > 0)
			{
				var pt = _pointStack[_pointStack.Count - 1];
				_pointStack.RemoveAt(_pointStack.Count - 1);
				
				// The pose is restored only when no pupil animation is running. The followable
				// flag is restored either way, and an empty stack does nothing.
				if(TrackingDone)
				{
					MovePupil(Pupil1, pt.LeftPupilLeft, pt.LeftPupilTop, ms);
					MovePupil(Pupil2, pt.RightPupilLeft, pt.RightPupilTop, ms);
				}

				IsFollowable = pt.Followable;
			}
		}

		protected override bool TrackingDone
		{
			get { return base.TrackingDone; }
			set { base.TrackingDone = value; }
		}

		protected override void Follow()
		{
	        // Each call closes 12% of the gap, and the -2 makes _fy settle where the gap times
	        // 0.12 equals 2, about 17px above the target. Example: _fy 0 and MouseY 100 give 0 +
	        // 12 - 2 = 10.
	        _fy += (MouseY - _fy) * .12 - 2;
	        _fx += (MouseX - _fx) * .12;

			_beforePt.Collect(this);

			Track();

			_afterPt.Collect(this);

			// Both snapshots keep X and Y at 0, so only rendered positions decide. Acting stops
			// once the integer pixels no longer change.
			TrackingDone = _beforePt.Compare(_afterPt);
			if (TrackingDone) StopActing();
		}

		private void Track()
		{
			int yScroll = 0; // ignore scroll

		    int wy = Window.InnerHeight + DomElement.DocumentScrollTop();
		    int wx = Window.InnerWidth;

		    // The 69x34 box is placed 34px up and left of the eased point and clamped to the
		    // visible area, with the upper clamp applied last.
		    int eyesTop = (int)Math.Floor(_fy - 34);
            if (eyesTop <= 0) eyesTop = 0;
			if (eyesTop >= wy - 34) eyesTop = wy - 34;

			int eyesLeft = (int)Math.Floor(_fx - 34);
			if (eyesLeft <= 0) eyesLeft = 0;
			if (eyesLeft >= wx - 69) eyesLeft = wx - 69;

            int eTop = eyesTop + yScroll;
            int eLeft = eyesLeft;

			EyeBalls.CSS("top", eTop + "px");
            EyeBalls.CSS("left", eLeft + "px");

			if (!IsFollowable) return;

			int radius = 17;

			// The eye centres lie 17px in and down from the box corner, at 17 across for the left
			// eye and 52 across for the right.
			int q1T = eTop + radius;
			int q1L = eLeft + radius;
			int q2T = eTop + radius;
			int q2L = eLeft + 52;

			int ydist1 = MouseY + yScroll - q1T;
			int xdist1 = MouseX - q1L;

			_d1 = (int) Math.Sqrt(ydist1 * ydist1 + xdist1 * xdist1);
            int ydist2 = MouseY + yScroll - q2T;
			int xdist2 = MouseX - q2L;

			_d2 = (int) Math.Sqrt(ydist2 * ydist2 + xdist2 * xdist2);

			_angle1 = Math.Atan2(ydist1, xdist1) * 180 / Math.PI;
			_angle2 = Math.Atan2(ydist2, xdist2)*180/Math.PI;

			var br = EyeBalls.GetOffset();

			// Each pupil corner is its eye centre minus 6 plus the shift toward the mouse.
			// Example: mouse 50px straight right gives angle 0, so top = q1T - 6 and left = q1L +
			// 4.
			int q1Td = (int) (_d1 < radius
			            	?  q1T - 6 + (_d1/PupilOffsetDivisor*Math.Sin(_angle1*Math.PI/180))
			            	: q1T - 6 + 10*Math.Sin(_angle1*Math.PI/180));

			int q1Ld = (int) (_d1 < radius
                            ? q1L - 6 + (_d1 / PupilOffsetDivisor * Math.Cos(_angle1 * Math.PI / 180))
        	            	: q1L - 6 + 10*Math.Cos(_angle1*Math.PI/180));

			int q2Td = (int) (_d2 < radius 
			            ? q2T - 6 + (_d2 / PupilOffsetDivisor * Math.Sin(_angle2 * Math.PI / 180))
            	    	: q2T - 6 + 10*Math.Sin(_angle2*Math.PI/180));

			int q2Ld = (int) (_d2 < radius
                ? q2L - 6 + (_d2 / PupilOffsetDivisor * Math.Cos(_angle2 * Math.PI / 180))
	            : q2L - 6 + 10*Math.Cos(_angle2*Math.PI/180));

			// Subtracting the eyeball box's offset turns these into positions inside the box.
			Pupil1.CSS("top", (q1Td - br.Top) + "px");
		    Pupil1.CSS("left", (q1Ld - br.Left) + "px");
		    Pupil2.CSS("top", (q2Td - br.Top) + "px");
		    Pupil2.CSS("left", (q2Ld - br.Left) + "px");
		}

	}

}
