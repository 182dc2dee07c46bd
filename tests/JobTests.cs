using System;
using System.IO;
using jQueryApi;
using PnxDollops;
using WPEyes;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests
{
    public JobTests()
    {
        Page.Reset();
        jQuery.FromHtml("<h3 style='top:100px;left:600px;width:300px'>Donation</h3>").AppendTo(System.Html.Document.Body);
    }

    [Fact]
    public void InitPutsEyesOnThePageThatFollowThePointer()
    {
        var output = new StringWriter();
        Console.SetOut(output);
        WPEyesFollow.Init(new WpOptions());
        Assert.Equal("EyesFollow loaded", output.ToString().Trim());

        Page.Advance(2000);
        Page.MoveMouse(500, 400);
        Page.Advance(1500);
        var box = jQuery.Select("div").Eq(1);
        Assert.True(Page.Displayed(box));
        Assert.InRange(box.GetOffset().Left, 460, 470);
        WPEyesFollow.EyesOff();
    }
}
