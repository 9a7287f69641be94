using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TitleTests
{
	[Fact]
	public void TitleSceneOpensItsMenuAndWritesTheChangeLog()
	{
		Game.Start("title", 10);
		TitleMenuController menu = TitleMenuController.self;
		Assert.True(Game.Field<Animator>(menu, "mainAnim").GetBool("isOpen"));
		Assert.Equal("VERSION " + titleUI.currentVersion(), Game.Field<Text>(Object.FindObjectOfType<changeLogLoader>(), "currentVersionText").text);
	}
}
