/*
 * The end-of-battle dialog. In Awake it wires up its star, loot and troop panels when a star
 * counter is present, and registers itself with AttackGUIManager, which later calls updateData and
 * shows it. updateData plays a win or loss effect and fills stars, damage, header, loot and troop
 * losses from the battle info. clickInButton leaves once, going home after a replay and to the map
 * otherwise.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class EndDialog : GUIElement
{
    StarsCounter _damageAndStars;

    EndDialogLoot _loot;
    EndDialogTroopLost _troop;

	bool _clicked;

    protected override void Awake()
    {
        base.Awake();
		Transform starCounterTransform = transform.Find("Dialog/Content/StarCounter");
		if(starCounterTransform != null)
		{
			_damageAndStars = starCounterTransform.GetComponent<StarsCounter>();
			_damageAndStars.init();
			_loot = GetComponentInChildren<EndDialogLoot>();
			_loot.init();
			
			_troop = GetComponentInChildren<EndDialogTroopLost>();
			_troop.init();
			
			_loot = GetComponentInChildren<EndDialogLoot>();
			_loot.init();
		}

        // Registration happens whether or not the panels were found, so AttackGUIManager can
        // always open this dialog.
        SingletonMono<AttackGUIManager>.Instance.setEndDialog(this);
    }

    public virtual void updateData()
    {
        BattleManager bm = SingletonMono<BattleMap>.Instance.getAttackManager();
        BattleInfo battleInfo = bm.getBattleController().getBattleInfo();


        int stars = battleInfo.getCurStars();
        
        // Any star counts as a win: one star or more plays "WinBattle", and zero plays
        // "LostBattle".
        if (stars > 0)
        {
            EffectManager.Instance.addEffectAndPlay("WinBattle", 0f, 0f, 0f, 0f, 0f, null);
        }
        else
        {
            EffectManager.Instance.addEffectAndPlay("LostBattle", 0f, 0f, 0f, 0f, 0f, null);
        }
        int curStars = battleInfo.getCurStars();
        float curPercentageDestroy = battleInfo.getCurPercentageDestroyed();

        if (_damageAndStars)
        {
            _damageAndStars.updateData(curStars, curPercentageDestroy);
        }

        
        var text = transform.Find("Dialog/Header/Text").GetComponent<TextMeshProUGUI>();
        if (curStars > 0)
        {
            text.text = TextModel.findByNameAndReplaceLbs(TID.TID_WORD_VICTORY);
            // The colour channels are scaled from 0–255, giving roughly (0.45, 0.88, 0.35), which
            // is green.
            text.color = new Vector4(115f / 255, 225 / 255f, 88 / 255f, 1f);
        }
        else
        {
            text.text = TextModel.findByNameAndReplaceLbs(TID.TID_WORD_DEFEAT);
            text.color = Color.red;

        }
        // _loot and _troop are set only when StarCounter exists; without it, these calls are skipped.
        if (_loot) _loot.updateData(battleInfo);
        if (_troop) _troop.updateData(bm);

        var returnButton = transform.Find("Dialog/Footer/Exit/Text").GetComponent<TMPro.TextMeshProUGUI>();
        returnButton.text = "Return Home";
    }

    public void clickInButton()
    {
        if (_clicked)
        {
            return;
        }

        // The transition check comes before _clicked is set, so a click refused during a
        // transition can be tried again later.
        if (SingletonMono<SceneManager>.Instance.getTransition().isTransitionOn())
            return;

        // Set before leaving so that only one return can start.
        _clicked = true;
        hide(); 
        if (SingletonMono<SceneManager>.Instance.isReplay())
        {
            SingletonMono<AttackGUIManager>.Instance.goHome();
        }
        else
        {
            SingletonMono<AttackGUIManager>.Instance.returnMap();
        }
    }
}
