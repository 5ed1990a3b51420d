/*
 * Boots the menu level and checks that it shows Start and logs no errors.
 */
using UnityEngine;
using Xunit;

public class SmokeTests : Harness
{
	[Fact]
	public void StartsOnTheMenu()
	{
		Boot();
		Assert.Equal("menu", Application.loadedLevelName);
		Assert.NotNull(GameObject.Find("Start"));
		Assert.Empty(Engine.errors);
	}
}
