using Xunit;

public class BuildTests
{
	[Fact]
	public void AddexpLevelsUpAndKeepsTheRest()
	{
		Play.Start();
		var game = GameCtrl.instance;
		int total = game.GetTotleExp();
		Assert.False(game.Addexp(total - game.exp - 1));
		Assert.Equal(1, game.level);
		Assert.True(game.Addexp(5));
		Assert.Equal(2, game.level);
		Assert.Equal(4, game.exp);
	}
}
