using System.Collections.Generic;
using System.IO;
using System.Html;
using Awaiter;
using jQueryApi;
using Nsb.Classes;
using PnxDollops;
using WPEyes;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test runs on a fresh stand-in page: a "Donation" heading and a #content table of three cells.
public class EyesFollowTests
{
	/// <summary>
	/// These are the pupil positions, left pupil then right as Pupils formats them, that the tests
	/// expect while the eyes stare.
	/// </summary>
	private const string Crossed = "13,13 43,13";

	public EyesFollowTests()
	{
		Page.Reset();
		jQuery.FromHtml("<h3 style='top:100px;left:600px;width:300px'>Donation</h3>").AppendTo(Document.Body);
		var content = jQuery.FromHtml("<table id='content' style='top:300px;left:100px'/>").AppendTo(Document.Body);
		for (int i = 0; i < 3; i++)
			jQuery.FromHtml("<td style='top:" + i * 100 + "px;left:" + i * 200 + "px;width:150px'>cell</td>").AppendTo(content);
	}

	/// <summary>
	/// FollowMouse must come before MoveMouse, because MoveMouse calls only handlers already bound;
	/// the 2 s of page time let the box settle.
	/// </summary>
	private static EyesFollow Following(bool flirting, int x, int y)
	{
		var eyes = EyesFollow.BodyEyes(flirting);
		eyes.FollowMouse();
		Page.MoveMouse(x, y);
		Page.Advance(2000);
		return eyes;
	}

	/// <summary>
	/// These are CSS top/left values relative to the pupils' parents, not page offsets, formatted
	/// as "left,top left,top" for comparisons and assertion messages.
	/// </summary>
	private static string Pupils(EyesFollow eyes)
	{
		jQueryPosition left = eyes.Pupil1.Position(), right = eyes.Pupil2.Position();
		return left.Left + "," + left.Top + " " + right.Left + "," + right.Top;
	}

	// The eyes' box has settled near page point x,y: 34px left of it and some 51px above.
	private static void AssertNear(jQueryObject box, int x, int y)
	{
		// Example: a box at left 466 with the pointer at x 500 gives 466 + 34 - 500 = 0, inside
		// the ±12 tolerance.
		Assert.InRange(box.GetOffset().Left + 34 - x, -12, 12);
		Assert.InRange(box.GetOffset().Top + 51 - y, -12, 12);
	}

	[Fact]
	public void InitPutsEyesOnThePageTwoSecondsLaterFollowingThePointer()
	{
		var output = new StringWriter();
		System.Console.SetOut(output);
		WPEyesFollow.Init(new WpOptions());
		Assert.Equal("EyesFollow loaded", output.ToString().Trim());
		// No div exists at 1999 ms, so the pointer is moved only after the 2000 ms mark, when the
		// eyes are expected to be there to hear it.
		Page.Advance(1999);
		Assert.Equal(0, jQuery.Select("div").Length);
		Page.Advance(1);
		Page.MoveMouse(500, 400);
		Page.Advance(1500);
		Assert.True(Page.Displayed(jQuery.Select("div")));
		AssertNear(jQuery.Select("div").Eq(1), 500, 400);
	}

	[Fact]
	public void FollowingEasesTheBoxTowardThePointerWithinTheViewportAndStopsOnceSettled()
	{
		var eyes = Following(false, 500, 400);
		jQueryPosition left = eyes.Pupil1.Position(), right = eyes.Pupil2.Position();
		Assert.True(left.Left > 11 && left.Top > 11 && right.Left < 46 && right.Top > 11, Pupils(eyes));

		eyes = Following(false, 1020, 400);
		// Near the right edge the box is expected to stop inside the viewport: a width of 1024
		// minus 69 gives left 955.
		Assert.Equal(1024 - 69, eyes.EyeBalls.GetOffset().Left);
		Assert.True(eyes.Pupil1.Position().Left > 11 && eyes.Pupil1.Position().Top > 11 && eyes.Pupil2.Position().Left > 46, Pupils(eyes));
		// Moving the box by hand and waiting 1 s checks that settled eyes no longer animate, since
		// any further step would overwrite top.
		eyes.EyeBalls.CSS("top", "0px");
		Page.Advance(1000);
		Assert.Equal("0px", Page.Css(eyes.EyeBalls, "top"));

		// After a reset the clock starts at 0, so a single 20 ms tick shows the first eased step
		// toward 1000,500.
		Page.Reset();
		eyes = EyesFollow.BodyEyes(false);
		eyes.FollowMouse();
		Page.MoveMouse(1000, 500);
		Page.Advance(Actor.TickMs);
		Assert.Equal("86,24", eyes.EyeBalls.GetOffset().Left + "," + eyes.EyeBalls.GetOffset().Top);
	}

	[Fact]
	public void RestingPointerSendsTheEyesToTheDonationHeadingThenToACell()
	{
		WPEyesFollow.Init(new WpOptions());
		Page.Advance(2000);
		Page.MoveMouse(200, 600);
		Page.Advance(3000);
		var box = jQuery.Select("div").Eq(1);
		AssertNear(box, 200, 600);
		Page.Advance(1500);
		// The heading's point is 699,118: its left 600 plus 99, and its top 100 plus MarginBottom,
		// which the MoveToElement test below ties to MouseY.
		AssertNear(box, 699, 118);
		// The eyes wander on to a random cell every 3 to 9 s; look until they rest at one.
		bool atCell = false;
		for (int t = 0; t < 12000 && !atCell; t += 100)
		{
			Page.Advance(100);
			// This undoes the box-to-point offset, then measures from 149,318, where cell 0 is
			// expected; (x + 100) / 200 picks the nearest cell, e.g. x 195 gives cell 1, and cell
			// i is expected at i*200, i*100 from there.
			int x = box.GetOffset().Left + 34 - 149, y = box.GetOffset().Top + 51 - 318, cell = (x + 100) / 200;
			atCell = System.Math.Abs(x - cell * 200) < 12 && System.Math.Abs(y - cell * 100) < 12;
		}
		Assert.True(atCell);
	}

	[Fact]
	public void EyesOnTwiceShowsOnePairAndEyesOffRemovesIt()
	{
		WPEyesFollow.EyesOn();
		Page.Advance(1000);
		// The second call is expected to replace the first one's pending 2 s wait rather than add
		// a second pair, so nothing shows at 2000 ms and the four divs appear at 3000.
		WPEyesFollow.EyesOn();
		Page.Advance(1999);
		Assert.Equal(0, jQuery.Select("div").Length);
		Page.Advance(1);
		var eyes = jQuery.Select("div");
		Assert.Equal(4, eyes.Length);
		WPEyesFollow.EyesOff();
		Assert.Equal(0, jQuery.Select("div").Length);
		// The earlier selection still holds the removed elements; Displayed is false because they
		// no longer hang under the body.
		Assert.False(Page.Displayed(eyes));
	}

	[Fact]
	public void BodyEyesAddsEyesToTheBody()
	{
		EyesFollow.BodyEyes(false);
		Assert.Equal(4, jQuery.Select("div").Length);
	}

	[Fact]
	public void MoveToElementSettlesAtTheElementThenStaresWhenFlirting()
	{
		var eyes = EyesFollow.BodyEyes(true).MoveToElement(jQuery.Select("h3"));
		// The target is set before any time passes: the heading's left plus 99, and its top plus
		// MarginBottom.
		Assert.Equal(600 + 99, eyes.MouseX);
		Assert.Equal(100 + eyes.MarginBottom, eyes.MouseY);
		var seen = new List<string>();
		// Pupils are sampled every 50 ms because the crossed stare is expected only for a while,
		// not at the end.
		for (int t = 0; t < 3000; t += 50)
		{
			Page.Advance(50);
			seen.Add(Pupils(eyes));
		}
		AssertNear(eyes.EyeBalls, 699, 118);
		Assert.Contains(Crossed, seen);
	}

	[Fact]
	public void StareCrossesThePupilsThenPutsThemBack()
	{
		var eyes = Following(false, 500, 400);
		string before = Pupils(eyes);
		eyes.Stare(350);
		Page.Advance(400);
		Assert.Equal(Crossed, Pupils(eyes));
		Page.Advance(1000);
		Assert.Equal(before, Pupils(eyes));
	}

	[Fact]
	public void HideEyesHidesThemAfter200msUnlessThePointerMovesMeanwhile()
	{
		var eyes = Following(false, 500, 400);
		eyes.HideEyes();
		Page.Advance(150);
		// A move 150 ms into the 200 ms hide delay is expected to cancel the hide; the second
		// HideEyes, with no move after it, does hide them.
		Page.MoveMouse(300, 300);
		Page.Advance(100);
		Assert.True(Page.Displayed(eyes.Element));
		eyes.HideEyes();
		Page.Advance(200);
		Assert.False(Page.Displayed(eyes.Element));
		Assert.NotEqual("300,300", eyes.MouseX + "," + eyes.MouseY);
		Assert.NotEqual("0,0", eyes.MouseX + "," + eyes.MouseY);
	}

	[Fact]
	public void DestroyRemovesTheEyesAndStopsTheirTimers()
	{
		var eyes = EyesFollow.BodyEyes(false);
		eyes.FollowMouse();
		Page.MoveMouse(500, 400);
		Page.Advance(100);
		eyes.Destroy();
		// The offset is taken after Destroy; if it is unchanged 3 s later, no timer is still
		// moving the box.
		int left = eyes.EyeBalls.GetOffset().Left;
		Page.Advance(3000);
		Assert.Equal(left, eyes.EyeBalls.GetOffset().Left);
		Assert.Equal(0, jQuery.Select("div").Length);
	}

	// The rules the eyes rest on: the Await chain, RandomOf and nested stares.

	[Fact]
	public void AwaitRunsStepsInOrderAWaitingStepHoldingTheRestUntilDoneAndSleepItsTime()
	{
		string log = "";
		Await held = null;
		// Trace: "a" runs at Commit, AddAw then holds the chain until held.Done(), "b" follows at
		// once, Sleep puts the next step 100 ms later, and only then does "c" run.
		new Await().AddFn(() => log += "a").AddAw(aw => held = aw).AddFn(s => log += s, "b")
			.Sleep(100).AddDx(aw => log += "c").Commit();
		Assert.Equal("a", log);
		held.Done();
		Assert.Equal("ab", log);
		Page.Advance(99);
		Assert.Equal("ab", log);
		Page.Advance(1);
		Assert.Equal("abc", log);
	}

	[Fact]
	public void RandomOfGivesEveryWholeNumberFromZeroToN()
	{
		var seen = new SortedSet<int>();
		// With 300 draws, one of three values is missed with a chance of about 3 × (2/3)^300, so
		// the test does not flake in practice.
		for (int i = 0; i < 300; i++)
			seen.Add(Formulas.RandomOf(2));
		Assert.Equal(new[] { 0, 1, 2 }, seen);
	}

	[Fact]
	public void NestedStaresUnwindInOrderAndThePupilsFollowOnlyOutsideAStare()
	{
		var eyes = Following(false, 500, 400);
		string before = Pupils(eyes);
		eyes.Stare(1000);
		Page.Advance(400);
		// A short stare starts inside a long one, and a pointer move during the stares is expected
		// not to move the crossed pupils; once both end, the pupils return, and a later move to
		// 100,100 moves them again.
		eyes.Stare(100);
		Page.MoveMouse(500, 410);
		Page.Advance(500);
		Assert.Equal(Crossed, Pupils(eyes));
		Page.Advance(1000);
		Assert.Equal(before, Pupils(eyes));
		Page.MoveMouse(100, 100);
		Page.Advance(2000);
		Assert.NotEqual(before, Pupils(eyes));
	}
}
