/*
 * Offer dialog that sells an extra builder for gems. updateData picks the price from global config
 * based on the player's current builder maximum, shows it, may send a seen event, and refreshes a
 * builder counter found by name. clickInBuy opens a one-button confirmation whose accept path,
 * confirmBuy, spends the gems, sends the buy command, raises the builder counts and closes the
 * dialog.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Warlanders.Networking;

public class GUIOffersDialog : GUIDialogContent
{
	#region Attributes

	private GUIBuilderCounter _builderCounter = null;
	private TMPro.TextMeshProUGUI		_costAmount;
	/// <summary>
	/// Price held as an obscured int; it stays 500 until updateData replaces it.
	/// </summary>
	private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt _cost = 500; 

	#endregion

	#region Methods: init

	protected override void init()
	{
		base.init();
		_costAmount = transform.Find( "Button/Text" ).GetComponent<TMPro.TextMeshProUGUI>();
	}

	#endregion

	protected override void updateData()
	{
		int builderMax = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue( EResource.BUILDER );
		// Tiers by current maximum: below 3 uses COST_3, 3 uses COST_4 and 4 uses COST_5. At 5 or
		// more no branch matches and the previous price stays.
		if (builderMax < 3)
		{
			_cost = BaseModel<GlobalsModel>.FindByName("BUILDER_PACKAGE_COST_3").NumberValue;
		}
		else if (builderMax < 4)
		{
			_cost = BaseModel<GlobalsModel>.FindByName("BUILDER_PACKAGE_COST_4").NumberValue;
		}
		else if (builderMax < 5)
		{
			_cost = BaseModel<GlobalsModel>.FindByName("BUILDER_PACKAGE_COST_5").NumberValue;
		}

		_costAmount.text = _cost.ToString();

		// The seen event is sent only while the local OFFERS_BUILDER_SEEN value is empty.
		if ( String.IsNullOrEmpty( Singleton<SaveSys>.Instance.getString("OFFERS_BUILDER_SEEN", string.Empty,SaveSys.Mode.Local) ) )
		{
			CustomEventsSystem.sendEvent_offers_builder_seen();
		}

		GUIBuilderCounter builderCounter = getBuilderCounter();
		if (builderCounter != null)
		{
			builderCounter.checks();
		}
	}

	#region Methods: click

	public void clickInBuy()
	{
		GUIConfirmationDialogInfo dialog = new GUIConfirmationDialogInfo();
		dialog.headerText = TID.TID_OFFERS_BUILDER_CONFIRMATION_HEADER;
		dialog.mainText = TID.TID_OFFERS_BUILDER_CONFIRMATION_MAIN;
		dialog.mainTextParameters.Add(new KeyValuePair<string, string>("<current>", getCost().ToString()));
		dialog.oneButton = true;
		dialog.acceptMethod = new GUIConfirmationDialog.AcceptButton(confirmBuy);
		// The confirmation reads the price through getCost, so it shows the current _cost.
		dialog.buttonAmountMethod = new GUIConfirmationDialog.UpdateButtonAmount(getCost);	
		
		SingletonMono<BothGUIManager>.Instance.showConfirmationDialog(dialog);
	}
	#endregion

	#region Getters and Setters

	private GUIBuilderCounter getBuilderCounter()
	{
		// Cached lookup: GameObject.Find runs only until a match is found, and null is returned
		// while none exists.
		if (_builderCounter == null)
		{
			GameObject temp = GameObject.Find("BuilderCounter");
			if (temp != null)
			{
				_builderCounter = temp.GetComponent<GUIBuilderCounter>();
			}
		}
		return _builderCounter;
	}

	private int getCost()
	{
		return _cost;
	}
	#endregion

	private  void confirmBuy()
	{
		// The builder is granted only when spendGems returns true; otherwise the dialog just
		// closes.
		if (SingletonMono<GUIManager>.Instance.spendGems(_cost)) 
		{
			Client.sendCmd(CMD.BuyBuilder);
			{
				CustomEventsSystem.sendEvent_offers_builder_buy();

				//give builder
				Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyMaxValue(EResource.BUILDER,1);
				Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(EResource.BUILDER,1);
				string text = TextModel.findByNameAndReplaceLbs(TID.TID_BUILDER_BOUGHT);
				SingletonMono<BothGUIManager>.Instance.showMessage(text, Color.white);

				hide ();
			}
		}
		else
		{

				hide ();
		}
	}


}
