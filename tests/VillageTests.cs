using Xunit;

[Collection("game")]
public class VillageTests
{
	readonly GameFixture game;

	public VillageTests(GameFixture game)
	{
		this.game = game;
	}

	[Fact]
	public void theStartEndsInTheVillageWithTheStartingBuildings()
	{
		Assert.True(game.started);
		Assert.True(SingletonMono<SceneManager>.Instance.isVillage());
		var buildings = SingletonMono<BattleMap>.Instance.getDefenderTeam().getBuildings();
		Assert.Contains(buildings, b => b.getCommonModel().getTID() == TID.TID_BUILDING_TOWN_HALL);
		Assert.Contains(buildings, b => b.getCommonModel().getTID() == TID.TID_BUILDING_BARRACK);
	}
}
