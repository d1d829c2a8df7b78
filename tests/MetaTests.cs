/*
 * Drives the running game through its UI with scripted commands to check rewards and purchases: an
 * achievement claim, shop purchases paid in gems or by the store, and the shield confirmation
 * text. Each test presses objects by their hierarchy path through game.run and reads the result
 * back from GameHost.texts, which returns "path: text" lines. It also reads the player's resource
 * and achievement state directly. The tests share one GameFixture, so each assertion is taken
 * relative to a value read just before the action, never as an absolute amount.
 */
using System.Linq;
using PelriTor.Framework.TriggerSys;
using PelriTor.IAP;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>Achievements, shop, gems and shields, as a player reaches them from the village.</summary>
[Collection("game")]
public class MetaTests
{
	/// <summary>
	/// Path prefixes that are joined with child names to form the press targets and the texts
	/// queries.
	/// </summary>
	const string HUD = "GUIManager/HUD/Buttons/";
	const string DIALOGS = "GUIManager/DialogManager/Dialogs/";

	/// <summary>
	/// The game in this fixture is shared by every test in the "game" collection, so resources,
	/// achievements and open dialogs carry over from one test to the next.
	/// </summary>
	readonly GameFixture game;

	public MetaTests(GameFixture game)
	{
		this.game = game;
	}

	static Player player()
	{
		return Singleton<DataPersistent>.Instance.getMainPlayer();
	}

	static int gems()
	{
		return player().getResourceM().getCurrentValue(EResource.GEMS);
	}

	[Fact]
	public void anUpgradedTownHallFinishesAnAchievementWhoseClaimGivesGemsAndPoints()
	{
		AchievementSys achievements = player().getAchievementSys();
		// First throws if the defender team has no town hall, which fails the test before anything
		// runs.
		Building townHall = SingletonMono<BattleMap>.Instance.getDefenderTeam().getBuildings().First(b => b.getCommonModel().getTID() == TID.TID_BUILDING_TOWN_HALL);
		// What the upgrade dialog's accept and the finish-now button call.
		townHall.getController().beginUpgrade(false);
		townHall.getController().finishNow();

		game.run("press GUIManager/HUD/Counters/LefttTopCounters/AchievementsButton", "run 1");
		string title = GameHost.texts(DIALOGS + "Contents/AchievementDialog/").First(t => t.EndsWith("TittleText: Bigger village"));
		// Cuts the title line at "TittleText", which leaves the path of the achievement's row, so
		// its other children and its ClaimButton can be addressed.
		string row = title.Substring(0, title.IndexOf("TittleText"));
		// A row without a progress bar is one whose goal is met, which is what makes the claim
		// below valid.
		Assert.DoesNotContain(GameHost.texts(row), t => t.Contains("ProgressBar"));
		int before = gems(), points = achievements.getAchievementsPoints();
		game.run("press " + row + "ClaimButton", "run 1");
		Assert.Equal(before + 10, gems());
		Assert.Equal(points + 10, achievements.getAchievementsPoints());
		Assert.Contains("Town Hall 01", achievements.getAchivementsFinished());
		// Finishing the first stage puts the next stage, "Town Hall 02", under the ach_upgrade
		// progress list.
		Assert.Contains(achievements.getAllAchivementsInProgress()[TAction.ach_upgrade], a => a.model.Name == "Town Hall 02");
		// Closes the dialog so the next test starts from the village HUD.
		game.run("press " + DIALOGS + "ImageBg/Headers/Exit", "run 1");
	}

	[Fact]
	public void gemsPacksStayUnpaidUntilTheStorePaysAndGemsBuyGold()
	{
		const string LIST = DIALOGS + "Contents/GUIShopDialog/Categories/List/";
		string treasure = DIALOGS + "Contents/GUIShop/CategoriesAdjust/Categories/TreasureCategory";
		ResourceManager resources = player().getResourceM();
		int before = gems();
		game.run("run 3", "press " + HUD + "ShopButton", "press " + treasure, "run 1");
		Assert.Contains(LIST + "TID_BILLING_GEMS_1/Name: Pile of gems", GameHost.texts(LIST));

		game.run("press " + LIST + "TID_BILLING_GEMS_1", "run 1");
		// Pressing the pack only starts a purchase, so the gem count must not change yet.
		Assert.Equal(before, gems());
		// The store's report of a paid purchase, which only a test makes.
		vg_IAPManagers store = vg_IAPManagers.Instance;
		// Credits the pack that has the id "gems_pack_1"; the assertion below expects 500 gems
		// from it.
		store.completePurchase(store.getProductByID("gems_pack_1"), new Product(new ProductMetadata("USD"), "tx1"));
		Assert.Equal(before + 500, gems());

		// Room in the storages for the pack (other tests' loot may have filled them).
		resources.modifyCurrentValue(EResource.GOLD, -Mathf.Max(0, resources.getCurrentValue(EResource.GOLD) + 250 - resources.getMaxValue(EResource.GOLD)));
		// The expected gem cost of 250 gold, taken from GlobalsModel so the test follows whatever
		// rate it gives.
		int gold = resources.getCurrentValue(EResource.GOLD), price = GlobalsModel.getGemsForResource(250, false);
		game.run("run 1", "press " + HUD + "ShopButton", "press " + treasure, "press " + LIST + "Gold pack",
			"press " + GameFixture.ACCEPT, "run 1");
		Assert.Equal(gold + 250, resources.getCurrentValue(EResource.GOLD));
		// The 500 gems counted here are the ones credited earlier in this test, so only the gold's
		// price comes off.
		Assert.Equal(before + 500 - price, gems());
	}

	[Fact]
	public void theShieldDialogAsksTheShieldsPriceInItsHeader()
	{
		game.run("run 1", "press " + HUD + "ShopButton", "press " + DIALOGS + "Contents/GUIShop/CategoriesAdjust/Categories/ShieldCategory",
			"press " + DIALOGS + "Contents/GUIShopDialog/Categories/List/Shield 1 day", "run 1");
		// The header line is matched with its full path prefix, as texts returns it.
		Assert.Contains("BothGUIManager/ConfirmationDialog/Dialog/Header/Text: Buy a shield for 100 gems?", GameHost.texts("BothGUIManager/ConfirmationDialog"));
		// Not bought: the background closes the dialog.
		game.run("press BothGUIManager/ConfirmationDialog/Background", "press " + DIALOGS + "ImageBg/Headers/Exit", "run 1");
	}
}
