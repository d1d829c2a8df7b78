/*
 * Popup announcing a league change. init registers it with BothGUIManager and caches its header,
 * name and icon. Every show refreshes the content: header text and color depend on whether the
 * league was downgraded. The league shown is the current one on first load, or the after-battle
 * one otherwise. clickInOk hides the popup and raises onPressOk about 0.2 s later through a time
 * planner.
 */
using UnityEngine;
using TMPro;

public class GUIPromotionDialog : GUIElement 
{
	#region delegates

	public delegate void VoidDelegate();

	#endregion

	#region events

	/// <summary>
	/// Raised only from delayedListener, and cleared in OnDestroy so no subscriber outlives the
	/// popup.
	/// </summary>
	public event VoidDelegate onPressOk;

	#endregion

	#region attributes

	private TextMeshProUGUI 	_promotionHeader;
	private TextMeshProUGUI		_leagueNameText;
	private UnityEngine.UI.Image	_leagueIconImage;

	#endregion

	#region methods

	public override void init()
	{     	
		base.init();
		SingletonMono<BothGUIManager>.Instance.addGUIElement(this);
		_promotionHeader = 			transform.Find( "Dialog/Content/HeaderText" ).GetComponent<TextMeshProUGUI>();
		_leagueNameText = 			transform.Find( "Dialog/Content/LeagueNameText" ).GetComponent<TextMeshProUGUI>();
		_leagueIconImage =			transform.Find( "Dialog/Content/LeagueIconImage" ).GetComponent<UnityEngine.UI.Image>();
	}

	public override void show( bool addToPopUpOpen = true )
    {
        base.show( addToPopUpOpen );
        updateData();
    }	

	private void updateData()
    {
		Leagues leagues = Singleton<DataPersistent>.Instance.getMainPlayer().getLeagues();
		bool isDowngraded = leagues.hasDowngradeLeague();
		if ( isDowngraded )
		{
			_promotionHeader.text = TextModel.findByNameAndReplaceLbs( TID.TID_PROMOTION_DOWNGRADE );
			_promotionHeader.color = Color.red;
		}
		else
		{
			_promotionHeader.text = TextModel.findByNameAndReplaceLbs( TID.TID_PROMOTION_UPGRADE );
			// Green header for a promotion; the downgrade branch uses red.
			_promotionHeader.color = new Color(0.45098f,0.88235f,0.345098f,1.0f);
		}

		LeaguesModel model = null;
		if ( SingletonMono<SceneManager>.Instance.isLoadingForTheFirstTime() )
		{
			model = leagues.getCurrent();
		}
		else
		{
			model = leagues.getAfterBattle();
		}

		_leagueNameText.text = TextModel.findByNameAndReplaceLbs( model.LeagueName );
		_leagueIconImage.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite( model.ExportName ); 
	}

	#endregion

	#region events delegates

	public void clickInOk()
	{
		hide();
		float timer = 0.20f;
		// The 0.2 s delay is passed twice to the planner, and delayedListener runs when it
		// finishes.
		SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), timer, new InvokeTimeFinish( delayedListener ), timer);
	}

    public void delayedListener()
    {
		if ( onPressOk != null )
			onPressOk();
    }

	#endregion

	#region destroy
	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Drops all subscribers at once.
		onPressOk = null;
	}
	#endregion
}
