/*
 * Shows a rate-the-app confirmation dialog after a delay and keeps the user's answer in the
 * RATE_APP_CURRENT_LATER and RATE_APP_NEXT_TIME save keys. The constructor only registers a timer
 * with the given wait. Accepting sets the counter to 99 and opens the store page. Declining raises
 * the counter and, while it is below RateAppLogic.MaxTimes, pushes the next showing back by one
 * day per refusal.
 */
using UnityEngine;
using System;

public class RateApp {
	public RateApp (float wait) {
		SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow (AdminID.getNextValidID(), wait, new InvokeTimeFinish(showRateApp), wait);	
	}
	public void showRateApp() {
		GUIConfirmationDialogInfo info = new GUIConfirmationDialogInfo ();
		info.oneButton = false;
		info.headerText = TID.TID_RATE_US_DIALOG_HEADER;
		info.mainText = TID.TID_RATE_US_DIALOG;
		info.acceptMethod = rateApp;
		info.cancelMethod = notRateApp;
		info.buttonAcceptText = TID.TID_TEXT_YES;
		info.buttonCancelText = TID.TID_TEXT_NO_WILL_NOT;
		info.isRateUs = true;
		info.bgClickable = false;
		SingletonMono<BothGUIManager>.Instance.showConfirmationDialog (info);
	}

	public static void rateApp() {
		Singleton<SaveSys>.Instance.setString("RATE_APP_CURRENT_LATER", "99", SaveSys.Mode.LocalAndServer);
		Application.OpenURL("market://details?id=com.galvetra.warlanders");
	}
		
	public static int increaseTimesShown() {
		string currentLaterUser = Singleton<SaveSys>.Instance.getString("RATE_APP_CURRENT_LATER", string.Empty, SaveSys.Mode.Local);
		int _currentVal = 0;
		if (!string.IsNullOrEmpty(currentLaterUser))  {
			// An empty or missing value counts as 0, and text that is not an integer makes
			// int.Parse throw.
			_currentVal = int.Parse (currentLaterUser.Trim ());
		}
		_currentVal++;
		Singleton<SaveSys>.Instance.setString("RATE_APP_CURRENT_LATER", "" + _currentVal, SaveSys.Mode.LocalAndServer);
		return _currentVal;
	}

	public static void notRateApp () {
		int timesGeneralShown = increaseTimesShown();
		Singleton<SaveSys>.Instance.setString("RATE_APP_CURRENT_LATER", "" + timesGeneralShown, SaveSys.Mode.LocalAndServer);
		if (timesGeneralShown < RateAppLogic.MaxTimes) {
			// The next showing is now plus one day per refusal; after the second refusal that is
			// nowSec() + 86400 * 2, or now plus 172800.
			double nextTimeShown = SingletonMono<GlobalTimePlanner>.Instance.nowSec() + (60 * 60 * 24) * timesGeneralShown;        
			Singleton<SaveSys>.Instance.setString("RATE_APP_NEXT_TIME", "" + nextTimeShown, SaveSys.Mode.LocalAndServer);
		}
	}

}
