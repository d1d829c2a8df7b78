/*
 * Shows the count for one chest type from the battle's treasure totals, picked by its position
 * orderLvl in the dictionary's key order. It sets the chest's level label and card image once. It
 * then keeps the count current from the battle controller's treasure events, ignoring events for
 * other chests.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class BattleTreasureCounter : MonoBehaviour
{
    public TextMeshProUGUI _amount;
    public Image _image;
    public TextMeshProUGUI _levelAmount;

    int _current;

    BattleController _battleController;
    ChestModel chestModel;
    public void init(BattleManager attackManager, int orderLvl)
    {
        _battleController = attackManager.getBattleController();
        var dictChestModels = _battleController.getBattleInfo().getTotalTreasures();
        // The dictionary needs at least orderLvl + 1 entries. With two chest types, slot index 2
        // is hidden, while indexes 0 and 1 show.
        if (dictChestModels.Count >= orderLvl + 1)
        {
            var keyChestModels = dictChestModels.Keys;
            int order = 0;
            // Skips the first orderLvl keys and takes the next, so orderLvl 1 picks the second key
            // in enumeration order.
            foreach (ChestModel item in keyChestModels)
            {
                if (order++ < orderLvl)
                {
                    continue;
                }
                chestModel = item;
                break;
            }
            _current = dictChestModels[chestModel];
            var _replacePair = new System.Collections.Generic.KeyValuePair<string, string>("<level>", chestModel.Level.ToString());
            _levelAmount.text = TextModel.findByNameAndReplaceLbs(TID.TID_UNIT_LEVEL_GUI, new[] { _replacePair });

            _battleController.OnCurNumTreasuresChanged += handleCurrentTresauresChange;
            _battleController.OnTotalNumTreasuresChanged += handleMaxTresauresChange;
            if (chestModel != null)
            {
                var sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(chestModel.InCardImage);
                _image.sprite = sprite;
            }
            updateText();
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Only updates for the chest this slot picked in init. The parameter hides the field, so the
    /// field is reached through this.
    /// </summary>
    public void handleCurrentTresauresChange(ChestModel chestModel, int currentTresaures)
    {
        if (this.chestModel == chestModel)
        {
            _current = currentTresaures;
            updateText();
        }
    }

    /// <summary>
    /// Only redraws with the stored count. The new maximum is not kept.
    /// </summary>
    public void handleMaxTresauresChange(ChestModel chestModel, int maxTresaures)
    {
        updateText();
    }

    public void updateText()
    {
        // A count of 2, for example, shows "X2".
        _amount.text = "X" + _current.ToString();
    }

    void OnDestroy()
    {
        if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting)
        {
            return;
        }
        if (SingletonMono<BattleMap>.Instance.getAttackManager() != null)
        {
            SingletonMono<BattleMap>.Instance.getAttackManager().getBattleController().OnCurNumTreasuresChanged -= handleCurrentTresauresChange;
            SingletonMono<BattleMap>.Instance.getAttackManager().getBattleController().OnTotalNumTreasuresChanged -= handleMaxTresauresChange;
        }
    }
}
