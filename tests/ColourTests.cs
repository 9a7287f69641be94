/*
 * Checks ColorStandards hue harmonies against hand-worked hues, including wrap-around past 360 and
 * the clamping of saturation.
 */
using ColorStandards;
using UnityEngine;
using Xunit;

// Faction colours (FactionHandler) rest on HSB's harmonies.
public class ColourTests
{
	[Fact]
	public void ComplementaryHueTurnsHalfWayRoundTheWheel()
	{
		Assert.Equal(200, Colors.GetComplementaryHSB(new HSB(20, 360, 360)).Hue);
		// 190 + 180 = 370, which wraps to 10.
		Assert.Equal(10, Colors.GetComplementaryHSB(new HSB(190, 360, 360)).Hue);
		Color red = Colors.GetComplementaryColor(new HSB(180, 360, 360));
		Assert.True(red.r > 0.99f && red.g < 0.01f && red.b < 0.01f);
	}

	[Fact]
	public void SplitComplementaryAndAnalogousWrapAroundZero()
	{
		HSB[] split = Colors.GetSplitComplementaryHSB(new HSB(170, 360, 360));
		// The complement of 170 is 350; 30 either side gives 380, wrapped to 20, and 320.
		Assert.Equal(new[] { 20, 320 }, new[] { split[0].Hue, split[1].Hue });
		HSB[] near = Colors.GetAnalogousHSB(new HSB(10, 360, 360));
		// 10 + 30 = 40, and 10 - 30 = -20, which wraps to 340.
		Assert.Equal(new[] { 40, 340 }, new[] { near[0].Hue, near[1].Hue });
	}

	[Fact]
	public void SaturationIsClampedToTheWheel()
	{
		HSB washed = new HSB(Colors.ChangeSaturation(Color.HSVToRGB(0.5f, 0.1f, 1f), -60));
		Assert.Equal(0, washed.Saturation);
	}
}
