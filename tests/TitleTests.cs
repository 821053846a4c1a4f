using UnityEngine;
using Xunit;

public class TitleTests {
	[Fact]
	public void FirstRunGrantsSardinesAndShowsThePirateNotice() {
		Player player = Game.start(0);
		string screen = player.screen();
		Assert.Contains("count: 25", screen);
		Assert.Contains("nameText: Choco", screen);
		Assert.Equal(25, PlayerPrefs.GetInt("sardine"));
		Assert.Equal(1, PlayerPrefs.GetInt("pirateCopy"));
		Assert.DoesNotContain("initMask", screen);
	}
}
