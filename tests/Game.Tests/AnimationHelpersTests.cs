using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Job 35: the InfoWidgetView widget types its label, then counts its numbers up while its image plays "search".</summary>
public class AnimationHelpersTests : GameTest
{
	static int State(string name)
	{
		return Animator.StringToHash("Base Layer." + name);
	}

	[Fact]
	public void WidgetTypesItsTextThenCountsUpToItsValues()
	{
		var widget = new GameObject("info").AddComponent<InfoWidgetView>();
		widget.Text = new GameObject("label").AddComponent<Text>();
		widget.Text.text = "Cell";
		widget.FormattedText = new GameObject("numbers").AddComponent<Text>();
		widget.FormattedText.text = "{0}%{1}";
		widget.Image = new GameObject("icon").AddComponent<Image>();
		var animator = widget.Image.gameObject.AddComponent<Animator>();
		widget.FirstValue = 40;
		widget.SecondValue = 2000;
		widget.CharLength = 0.1f;
		widget.CountersFillingTime = 1f;

		EngineLoop.RunSeconds(0.15f);
		Assert.Equal("Ce", widget.Text.text);
		Assert.Equal("", widget.FormattedText.text);
		Assert.False(widget.Image.enabled);

		// The label's 4 chars, then the pattern filled with zeros, are typed a char per CharLength.
		EngineLoop.RunSeconds(0.5f);
		Assert.Equal("Cell", widget.Text.text);
		Assert.Equal("0%0", widget.FormattedText.text);

		// Then the label clears, the image shows and plays "search" while the numbers count up.
		EngineLoop.RunSeconds(0.15f);
		Assert.Equal("", widget.Text.text);
		Assert.True(widget.Image.enabled);
		Assert.Equal(State("search"), animator.GetCurrentAnimatorStateInfo(0).nameHash);
		Assert.NotEqual("40%" + widget.SecondValue, widget.FormattedText.text);

		EngineLoop.RunSeconds(1.2f);
		// The second value carries up to 1% random jitter.
		Assert.InRange(widget.SecondValue, 2000, 2020);
		Assert.Equal("40%" + widget.SecondValue, widget.FormattedText.text);
		Assert.Equal(State("idle"), animator.GetCurrentAnimatorStateInfo(0).nameHash);
	}

	[Fact]
	public void WidgetCountsItsDefaultSecondValueUpInTimeThroughLongFrames()
	{
		EngineLoop.FrameStep = 0.1f;
		var widget = new GameObject("info").AddComponent<InfoWidgetView>();
		widget.Text = new GameObject("label").AddComponent<Text>();
		widget.FormattedText = new GameObject("numbers").AddComponent<Text>();
		widget.FormattedText.text = "{1}";
		widget.Image = new GameObject("icon").AddComponent<Image>();
		widget.Image.gameObject.AddComponent<Animator>();

		// A pattern char is typed, then the counter runs CountersFillingTime (3 s) in 0.1 s frames.
		EngineLoop.RunSeconds(3.5f);
		Assert.Equal(widget.SecondValue.ToString(), widget.FormattedText.text);
	}
}
