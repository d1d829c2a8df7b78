/*
 * Switches among three child tab components of the rank dialog. init finds the children by name
 * and wires each one to this dialog. updateData and the three click handlers all go through
 * showTab, which hides every tab, records the choice, activates only the chosen tab's object and
 * refreshes its data. hide closes the tabs before the dialog itself.
 */
using UnityEngine;

namespace GarnoVik.LeaderBoard
{
	/// <summary>
	/// The rankings dialog: three tabs (top players, top clans, the player's and the clan's honor),
	/// one shown at a time; it opens on the last tab shown.
	/// </summary>
	public class GUIRankDialog : GUIDialogContent
	{
		private enum Tab
		{
			TopPlayers,
			TopClans,
			MyHonor
		}

		private GUIRankTabTopPlayers _topPlayers;
		private GUIRankTabTopClans _topClans;
		private GUIRankTabMyHonor _myHonor;
		private Tab _currentTab = Tab.TopPlayers;

		protected override void init()
		{
			base.init();
			// The children must be named exactly TopPlayers, TopClans and MyHonor; if one is
			// missing, Find returns null and the GetComponent call on it throws.
			_topPlayers = transform.Find("TopPlayers").GetComponent<GUIRankTabTopPlayers>();
			_topClans = transform.Find("TopClans").GetComponent<GUIRankTabTopClans>();
			_myHonor = transform.Find("MyHonor").GetComponent<GUIRankTabMyHonor>();
			_topPlayers.init(this);
			_topClans.init(this);
			_myHonor.init(this);
		}

		protected override void updateData()
		{
			showTab(_currentTab);
		}

		private void showTab(Tab tab)
		{
			// Every tab is hidden first, including the one about to be shown, so the chosen tab
			// always goes through hide before its updateData runs.
			hideTabs();
			_currentTab = tab;
			_topPlayers.gameObject.SetActive(tab == Tab.TopPlayers);
			_topClans.gameObject.SetActive(tab == Tab.TopClans);
			_myHonor.gameObject.SetActive(tab == Tab.MyHonor);
			switch (tab)
			{
				case Tab.TopPlayers:
					_topPlayers.updateData();
					break;
				case Tab.TopClans:
					_topClans.updateData();
					break;
				default:
					_myHonor.updateData();
					break;
			}
		}

		private void hideTabs()
		{
			_topPlayers.hide();
			_topClans.hide();
			_myHonor.hide();
		}

		public void clickInTopPlayers()
		{
			showTab(Tab.TopPlayers);
		}

		public void clickInTopClans()
		{
			showTab(Tab.TopClans);
		}

		public void clickInMyHonor()
		{
			showTab(Tab.MyHonor);
		}

		public override void hide()
		{
			hideTabs();
			base.hide();
		}

		public override void onDisable()
		{
			base.onDisable();
			_topPlayers.onDisable();
			_topClans.onDisable();
		}
	}
}
