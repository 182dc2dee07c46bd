// The start: plays the page's part on the stand-in page. Builds a page with a "Donation" heading and a
// #content table of cells, runs WPEyesFollow.Init, moves the pointer through the x,y points given as
// arguments, lets it rest, then calls EyesOff, printing a line after each step.
using System;
using jQueryApi;
using PnxDollops;
using WPEyes;

Page.Reset();
var body = System.Html.Document.Body;
jQuery.FromHtml("<h3 style='top:100px;left:600px;width:300px'>Donation</h3>").AppendTo(body);
var content = jQuery.FromHtml("<table id='content' style='top:300px;left:100px'/>").AppendTo(body);
for (int i = 0; i < 3; i++)
	jQuery.FromHtml("<td style='top:" + i * 100 + "px;left:" + i * 200 + "px;width:150px'>cell</td>").AppendTo(content);

WPEyesFollow.Init(new WpOptions());
var eyes = jQuery.Select("div");
Step("Init", 2000);
foreach (string point in args.Length > 0 ? args : new[] { "300,200", "700,500" })
{
	string[] xy = point.Split(',');
	if (xy.Length == 2 && int.TryParse(xy[0], out int x) && int.TryParse(xy[1], out int y))
	{
		Page.MoveMouse(x, y);
		Step("pointer at " + point, 1500);
	}
	else Console.Error.WriteLine("skipped '" + point + "': not x,y");
}
Step("pointer resting", 3000);
Step("pointer resting", 9000);
WPEyesFollow.EyesOff();
Step("EyesOff", 500);

void Step(string what, int ms)
{
	Page.Advance(ms);
	if (eyes.Length == 0) eyes = jQuery.Select("div");
	jQueryPosition box = eyes.Eq(1).GetOffset(), left = eyes.Eq(2).Position(), right = eyes.Eq(3).Position();
	Console.WriteLine($"{Page.Now,6} ms  {what,-20} displayed: {Page.Displayed(eyes),-5}  box: {box.Left},{box.Top}"
		+ $"  pupils: {left.Left},{left.Top} {right.Left},{right.Top}");
}
