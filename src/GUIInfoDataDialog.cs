/*
 * Fills an info dialog for one ICommonModel in three regions. The top left holds a large sprite
 * with optional storage, collector or extra overlays, the top right holds a list of stat rows, and
 * the bottom holds a description. init caches child components by fixed hierarchy paths.
 * updateData then refreshes the three regions in order from the model stored in _model, which
 * setCommonModel can assign. The stat rows are chosen first by TID category and then by the
 * specific TID, built from _fieldPrefab, and destroyed in onDisable, which also hands the big
 * sprite back to the sprite cache by name.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIInfoDataDialog : GUIDialogContent { 
    /// <summary>
    /// Cloned once per stat row in updateRightTop. If it is null, Instantiate throws and no rows
    /// are built.
    /// </summary>
    public GUIInfoDataField _fieldPrefab;

    protected TextMeshProUGUI _description;
    protected Image _image;         //Image in the top left
    protected RectTransform _imageRectTransform;
    protected int _barIndex;
    /// <summary>
    /// Passed to every stat row, and adds one to the level given to the storage or collector
    /// overlay.
    /// </summary>
    protected bool _isUpgrade;
    /// <summary>
    /// Parent of the instantiated stat rows. onDisable destroys all of its children.
    /// </summary>
    protected UIList _listFields;

    protected GUIInfoStorageImage _storageImage;    //if it's a storage building then it will find this
    protected GUIInfoStorageImage _collectorImage;  //if it's a collector then it will find this
    /// <summary>
    /// Optional, like the two images above. checkIfAditinalImage only shows it for the mana charge
    /// tower.
    /// </summary>
    protected GUIInfoAditionalImage _aditionalImage;
    
    /// <summary>
    /// Upper bound, in UI units, for the big image after the native size has been tripled in
    /// setImageSize.
    /// </summary>
    protected Vector2 _mainImageSize = new Vector2(500, 450);

    /// <summary>
    /// Looks up children by fixed paths under this transform. Find returns null for a missing path,
    /// so the description, image and list paths must exist or GetComponent throws here. The three
    /// overlay lookups are null-checked and may be absent.
    /// </summary>
    protected override void init() {
        base.init();

        _description = transform.Find("Bot/Description").GetComponent<TextMeshProUGUI>();

        _image = transform.Find("LeftTop/Image").GetComponent<Image>();
        _imageRectTransform = transform.Find("LeftTop/Image").GetComponent<RectTransform>();
        // subTransform is reused for each optional lookup. It stays null when that child is not in
        // the layout, and the matching field then stays null.
        Transform subTransform = base.transform.Find("LeftTop/Image/StorageImage");
        if (subTransform != null) {
            _storageImage = subTransform.GetComponent<GUIInfoStorageImage>();
        }
        subTransform = base.transform.Find("LeftTop/Image/CollectorImage");
        if (subTransform != null) {
            _collectorImage = subTransform.GetComponent<GUIInfoStorageImage>();
        }
        subTransform = base.transform.Find("LeftTop/AditionalImage");
        if (subTransform != null) {
            _aditionalImage = subTransform.GetComponent<GUIInfoAditionalImage>();
        }

        _listFields = transform.Find("RightTop/List").GetComponent<UIList>();
    }

    /// <summary>
    /// Does nothing until a model is set. Each region method reads _model directly, so the model
    /// has to be assigned before this runs.
    /// </summary>
    protected override void updateData() {
        if(_model == null) {
            return;
        }

        updateLeftTop();
        updateRightTop();
        updateBot();
    }

    public virtual void updateLeftTop() {
        // The sprite must be assigned before setImageSize, because SetNativeSize takes its size
        // from the current sprite.
        Sprite ourImage = _model.getUIBigSprite();
        _image.sprite = ourImage;
        setImageSize();
        checkIfStorageImage();
        checkIfAditinalImage();
    }

    /// <summary>
    /// The native size is tripled, and if either axis then exceeds the cap, both axes are replaced
    /// with the cap. For example, a native size of 120x100 becomes 360x300 and is kept. A native
    /// size of 200x100 becomes 600x300, and since x is over 500, the size becomes exactly 500x450.
    /// </summary>
    protected void setImageSize() {
        _image.SetNativeSize();
        _imageRectTransform.sizeDelta *= 3;
        if(_imageRectTransform.sizeDelta.x > _mainImageSize.x || _imageRectTransform.sizeDelta.y > _mainImageSize.y) {
            _imageRectTransform.sizeDelta = _mainImageSize;
        }
    }

    /// <summary>
    /// Shows at most one of the two fill overlays. The collector is used when the model produces
    /// per hour, and the storage image otherwise. The hidden one is deactivated, so switching
    /// models flips them correctly.
    /// </summary>
    protected void checkIfStorageImage() {
        // Mana and population producers are left out of the fill image even though they are
        // resource buildings. Both images must exist in the layout whenever a resource building
        // can be shown, because they are only null-checked on the branch that hides them.
        if (_model.getTID().isBuildingResource() 
            && _model.getResourceProduced() != EResource.MANA
            && _model.getResourceProduced() != EResource.POBLATION) {
            // Any positive hourly rate counts as a collector. A rate of zero or less selects the
            // storage overlay.
            bool isProduction = _model.getResourcePerHour() > 0;
            EResource storageType = _model.getResourceProduced();
            if (isProduction) {
                _collectorImage.gameObject.SetActive(true);
                // The overlay receives the model level, plus one when _isUpgrade is set. For
                // example, level 4 with _isUpgrade set passes 5.
                _collectorImage.updateImage(_model.getTID(), storageType, isProduction, _model.getLevel() + (_isUpgrade ? 1 : 0));
                _storageImage.gameObject.SetActive(false);
            } else {
                _storageImage.gameObject.SetActive(true);
                _storageImage.updateImage(_model.getTID(), storageType, isProduction, _model.getLevel() + (_isUpgrade ? 1 : 0));
                _collectorImage.gameObject.SetActive(false);
            }
        } else {
            if (_storageImage != null) {
                _storageImage.gameObject.SetActive(false);
            }
            if (_collectorImage != null) {
                _collectorImage.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Returns early when the layout has no additional image. Otherwise the image is only active
    /// for the mana charge tower TID, which also gets its own rows in getBuildingProperties.
    /// </summary>
    public void checkIfAditinalImage() {
        if (_aditionalImage == null) {
            return;
        }

        if(_model.getTID() != TID.TID_BUILDING_MANA_CHARGE_TOWER) {
            _aditionalImage.gameObject.SetActive(false);
        } else {
            _aditionalImage.gameObject.SetActive(true);
            _aditionalImage.updateImage(_model);
        }
    }

    /// <summary>
    /// Builds one row per entry from getAllProperties, in list order, so the list order is the
    /// display order. Existing rows are not removed here; onDisable destroys them. Reposition runs
    /// once, after all rows have been parented.
    /// </summary>
    public virtual void updateRightTop() {
        
        List<EINFO_DATA_FIELD> allProperties = getAllProperties(_model);

        for (int i = 0; i < allProperties.Count; i++) {
            GUIInfoDataField field = Instantiate(_fieldPrefab);
            // init runs before updateData on each fresh clone, so the row can set up before it is
            // filled.
            field.init();
            field.updateData(allProperties[i], _model, _isUpgrade);
            // SetParent keeps the world transform by default, which can change the local scale.
            // The scale is therefore reset to one after parenting.
            field.transform.SetParent(_listFields.transform);
            field.transform.localScale = Vector3.one;
        }

        _listFields.Reposition(true);
    }

    /// <summary>
    /// A null or empty description hides the text's parent object rather than just blanking the
    /// text. A non-empty description turns it back on.
    /// </summary>
    public virtual void updateBot() {
        string descr = _model.getDescription();
        if (!string.IsNullOrEmpty(descr)) {
            _description.transform.parent.gameObject.SetActive(true);
            _description.text = descr;
        } else {
            _description.transform.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Only stores the model. Nothing redraws here, so updateData has to run afterwards for the
    /// regions to reflect it.
    /// </summary>
    public void setCommonModel(ICommonModel model) {
        _model = model;
    }

    /// <summary>
    /// While the back button is active and enabled, a background click closes every dialog through
    /// GUIManager instead of taking the base behaviour.
    /// </summary>
    public override void clickInBackgrond() {
        if (_dialog.getBackButton().isActiveAndEnabled) {
            SingletonMono<GUIManager>.Instance.hideAllDialogs();
        } else {
            base.clickInBackgrond();
        }
    }

    /// <summary>
    /// Same rule as clickInBackgrond: with the back button showing, exit hides all dialogs rather
    /// than only this one.
    /// </summary>
    public override void clickInExit() {
        if (_dialog.getBackButton().isActiveAndEnabled) {
            SingletonMono<GUIManager>.Instance.hideAllDialogs();
        } else {
            base.clickInExit();
        }
    }

    /// <summary>
    /// Releases what updateData created. The sprite name is read first, because it is lost once the
    /// sprite reference is cleared. The reference is cleared before unloadSprite, so the Image does
    /// not keep pointing at a sprite the cache has just released.
    /// </summary>
    public override void onDisable() {
        base.onDisable();

        if (_image != null && _image.sprite != null) {
            string spriteName = _image.sprite.name;
            _image.sprite = null;
            SpriteCache<GarnoVikSpriteCache>.Instance.unloadSprite(spriteName);
        }
        // Unity's Destroy is deferred to the end of the frame, so the children can be destroyed
        // while this loop enumerates them.
        foreach (Transform child in _listFields.transform) {
            Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Picks a list builder by category, checked in order: building, unit, spell, trap, then
    /// everything else. A TID that matches several checks takes the first match.
    /// </summary>
    private List<EINFO_DATA_FIELD> getAllProperties(ICommonModel commonModel) {
        List<EINFO_DATA_FIELD> props = new List<EINFO_DATA_FIELD>();

        if (commonModel.getTID().isBuilding()) {
            props = getBuildingProperties(commonModel);
        } else if (commonModel.getTID().isUnit()) {
            props = getUnitProperties(commonModel);
        } else if (commonModel.getTID().isSpellTid()) {
            props = getSpellProperties(commonModel);
        } else if(commonModel.getTID().isTrap()) {
            props = getTrapProperties(commonModel);
        } else {
            props = getOtherProperties(commonModel);
        }

        return props;
    }

    /// <summary>
    /// Every building starts with HP, and then TID-specific entries are appended after it. A
    /// building TID without a case keeps just HP, as do the research lab and the wall. For example,
    /// a gold mine yields HP, GOLD_CAPACITY and GOLD_PRODUCTION, giving three rows.
    /// </summary>
    private List<EINFO_DATA_FIELD> getBuildingProperties(ICommonModel commonModel) {
        List<EINFO_DATA_FIELD> props = new List<EINFO_DATA_FIELD>();
        props.Add(EINFO_DATA_FIELD.HP);

        switch (commonModel.getTID()) {
            case TID.TID_BUILDING_TOWN_HALL:
                // The town hall shows the same MANA_STORAGE entry that the mana storage building
                // uses, plus LIFES.
                props.Add(EINFO_DATA_FIELD.MANA_STORAGE);
                props.Add(EINFO_DATA_FIELD.LIFES);
            break;

            case TID.TID_BUILDING_GOLD_MINE:
            case TID.TID_BUILDING_ANCIENT_GOLD_MINE:
                props.Add(EINFO_DATA_FIELD.GOLD_CAPACITY);
                props.Add(EINFO_DATA_FIELD.GOLD_PRODUCTION);
            break;
            case TID.TID_BUILDING_FOOD_COLLECTOR:
            case TID.TID_BUILDING_ANCIENT_FOOD_COLLECTOR:
                props.Add(EINFO_DATA_FIELD.FOOD_CAPACITY);
                props.Add(EINFO_DATA_FIELD.FOOD_PRODUCTION);
            break;

        case TID.TID_BUILDING_GOLD_STORAGE:
                props.Add(EINFO_DATA_FIELD.GOLD_STORAGE);
            break;
            case TID.TID_BUILDING_FOOD_STORAGE:
                props.Add(EINFO_DATA_FIELD.FOOD_STORAGE);
            break;
        case TID.TID_BUILDING_STONE_STORAGE:
                props.Add(EINFO_DATA_FIELD.STONE_STORAGE);
            break;

        case TID.TID_BUILDING_BARRACK:
                props.Add(EINFO_DATA_FIELD.UNIT_PRODUCTION_LIMIT);
            break;
            case TID.TID_BUILDING_ARMY_CAMP:
                // The army camp is the only case that removes the starting HP, so it shows a
                // single HOUSING_SPACE row.
                props.Remove(EINFO_DATA_FIELD.HP);
                props.Add(EINFO_DATA_FIELD.HOUSING_SPACE);
            break;
            case TID.TID_BUILDING_SPELL_HOUSE:
                props.Add(EINFO_DATA_FIELD.SPELL_SPACE);
            break;
            case TID.TID_BUILDING_MANA_STORAGE:
                props.Add(EINFO_DATA_FIELD.MANA_STORAGE);
            break;
            case TID.TID_BUILDING_RESEARCH_LAB:
            break;

        case TID.TID_BUILDING_DEFENSE_ARMY:
                props.Add(EINFO_DATA_FIELD.HOUSING_SPACE);
                // EMPTY_SPACE is added like any other entry, so it takes a row in the list and its
                // position among the other entries matters.
                props.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
                props.Add(EINFO_DATA_FIELD.RANGE);
            break;

        case TID.TID_BUILDING_ARCHER_TOWER:
        case TID.TID_BUILDING_ANCIENT_DART_TOWER:   
        case TID.TID_BUILDING_WAVE_TOWER:
                props.Add(EINFO_DATA_FIELD.DMG);
                props.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
                props.Add(EINFO_DATA_FIELD.DAMAGE_TYPE);
                props.Add(EINFO_DATA_FIELD.RANGE);
            break;
            case TID.TID_BUILDING_ANCIENT_ICE_TOWER:
                props.Add(EINFO_DATA_FIELD.DMG);
                props.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
                props.Add(EINFO_DATA_FIELD.DAMAGE_TYPE);
                props.Add(EINFO_DATA_FIELD.RANGE);
                // The ice tower has the same four entries as the other damage towers, then adds
                // the two slow entries.
                props.Add(EINFO_DATA_FIELD.SPEED_REDUCTION);
                props.Add(EINFO_DATA_FIELD.ATTACK_SPEED_REDUCTION);
                break;

        case TID.TID_BUILDING_SUPPORT_ARMY:
                props.Add(EINFO_DATA_FIELD.HOUSING_SPACE);
                props.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
                props.Add(EINFO_DATA_FIELD.RANGE);
            break;
            case TID.TID_BUILDING_WALL:
            break;

        case TID.TID_BUILDING_BALLISTA_TOWER:
                props.Add(EINFO_DATA_FIELD.DMG);
                props.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
                props.Add(EINFO_DATA_FIELD.DAMAGE_TYPE);
                props.Add(EINFO_DATA_FIELD.RANGE);
            break;
            case TID.TID_BUILDING_POISON_TOWER:
                props.Add(EINFO_DATA_FIELD.DMG);
                props.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
                props.Add(EINFO_DATA_FIELD.DAMAGE_TYPE);
                props.Add(EINFO_DATA_FIELD.RANGE);
            break;
            case TID.TID_BUILDING_HEALING_TOTEM:
                props.Add(EINFO_DATA_FIELD.DMG);
                props.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
                props.Add(EINFO_DATA_FIELD.DAMAGE_TYPE);
                props.Add(EINFO_DATA_FIELD.RANGE);
            break;
            // The anti-magic tower is the only tower case without a damage entry.
            case TID.TID_BUILDING_ANTI_MAGIC_TOWER:
                props.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
                props.Add(EINFO_DATA_FIELD.RANGE);
            break;
            case TID.TID_BUILDING_CHAIN_LIGHTING_TOWER:
                props.Add(EINFO_DATA_FIELD.DMG);
                props.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
                props.Add(EINFO_DATA_FIELD.RANGE);
            break;
            case TID.TID_BUILDING_BOOSTER_TOWER:
                props.Add(EINFO_DATA_FIELD.ATTACK_SPEED_INCREASE);
                props.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
            break;
            // The mana charge tower adds MANA_THRESHOLD. It is also the TID for which
            // checkIfAditinalImage shows the extra image.
            case TID.TID_BUILDING_MANA_CHARGE_TOWER:
                props.Add(EINFO_DATA_FIELD.DMG);
                props.Add(EINFO_DATA_FIELD.MANA_THRESHOLD);
                props.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
            break;
        }

        return props;
    }

    /// <summary>
    /// Unlike buildings, units have no shared starting entry, so a unit TID without a case returns
    /// an empty list and the right panel gets no rows.
    /// </summary>
    private List<EINFO_DATA_FIELD> getUnitProperties(ICommonModel commonModel) {
        List<EINFO_DATA_FIELD> props = new List<EINFO_DATA_FIELD>();

        switch (commonModel.getTID()) {
            // The trained units here list TRAINING_COST and TRAINING_TIME. Cases such as the
            // guardian, bomber and spider list neither.
            case TID.TID_FOOTMAN:
                props.Add(EINFO_DATA_FIELD.HP);
                props.Add(EINFO_DATA_FIELD.DMG);
                props.Add(EINFO_DATA_FIELD.TRAINING_COST);
                props.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
                props.Add(EINFO_DATA_FIELD.SIZE);
                props.Add(EINFO_DATA_FIELD.RANGE);
                props.Add(EINFO_DATA_FIELD.FAVORITE_TARGET);
                props.Add(EINFO_DATA_FIELD.TRAINING_TIME);
                props.Add(EINFO_DATA_FIELD.MOVEMENT_SPEED);
            break;
            case TID.TID_ARCHER:
                props.Add(EINFO_DATA_FIELD.HP);
                props.Add(EINFO_DATA_FIELD.DMG);
                props.Add(EINFO_DATA_FIELD.TRAINING_COST);
                props.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
                props.Add(EINFO_DATA_FIELD.SIZE);
                props.Add(EINFO_DATA_FIELD.RANGE);
                props.Add(EINFO_DATA_FIELD.FAVORITE_TARGET);
                props.Add(EINFO_DATA_FIELD.TRAINING_TIME);
                props.Add(EINFO_DATA_FIELD.MOVEMENT_SPEED);
            break;
            case TID.TID_TANK:
                props.Add(EINFO_DATA_FIELD.HP);
                props.Add(EINFO_DATA_FIELD.DMG);
                props.Add(EINFO_DATA_FIELD.TRAINING_COST);
                props.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
                props.Add(EINFO_DATA_FIELD.SIZE);
                props.Add(EINFO_DATA_FIELD.RANGE);
                props.Add(EINFO_DATA_FIELD.FAVORITE_TARGET);
                props.Add(EINFO_DATA_FIELD.TRAINING_TIME);
                props.Add(EINFO_DATA_FIELD.MOVEMENT_SPEED);
            break;
            case TID.TID_DEMOLISHER:
                props.Add(EINFO_DATA_FIELD.HP);
                props.Add(EINFO_DATA_FIELD.DMG);
                props.Add(EINFO_DATA_FIELD.TRAINING_COST);
                props.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
                props.Add(EINFO_DATA_FIELD.SIZE);
                props.Add(EINFO_DATA_FIELD.RANGE);
                props.Add(EINFO_DATA_FIELD.FAVORITE_TARGET);
                props.Add(EINFO_DATA_FIELD.TRAINING_TIME);
                props.Add(EINFO_DATA_FIELD.MOVEMENT_SPEED);
            break;
            case TID.TID_OGRE:
                props.Add(EINFO_DATA_FIELD.HP);
                props.Add(EINFO_DATA_FIELD.DMG);
                props.Add(EINFO_DATA_FIELD.TRAINING_COST);
                props.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
                props.Add(EINFO_DATA_FIELD.SIZE);
                props.Add(EINFO_DATA_FIELD.RANGE);
                props.Add(EINFO_DATA_FIELD.FAVORITE_TARGET);
                props.Add(EINFO_DATA_FIELD.TRAINING_TIME);
                props.Add(EINFO_DATA_FIELD.MOVEMENT_SPEED);
            break;
            case TID.TID_GUARDIAN:
                props.Add(EINFO_DATA_FIELD.HP);
                props.Add(EINFO_DATA_FIELD.DMG);
                props.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
                props.Add(EINFO_DATA_FIELD.SIZE);
                props.Add(EINFO_DATA_FIELD.RANGE);
                props.Add(EINFO_DATA_FIELD.FAVORITE_TARGET);
                props.Add(EINFO_DATA_FIELD.MOVEMENT_SPEED);
            break;
            case TID.TID_BOMBER:
                props.Add(EINFO_DATA_FIELD.HP);
                // The bomber shows DIE_DMG in place of DMG.
                props.Add(EINFO_DATA_FIELD.DIE_DMG);
                props.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
                props.Add(EINFO_DATA_FIELD.SIZE);
                props.Add(EINFO_DATA_FIELD.RANGE);
                props.Add(EINFO_DATA_FIELD.FAVORITE_TARGET);
                props.Add(EINFO_DATA_FIELD.MOVEMENT_SPEED);
            break;
            case TID.TID_SPIDER:
                props.Add(EINFO_DATA_FIELD.HP);
                props.Add(EINFO_DATA_FIELD.DMG);
                props.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
                props.Add(EINFO_DATA_FIELD.SIZE);
                props.Add(EINFO_DATA_FIELD.RANGE);
                props.Add(EINFO_DATA_FIELD.FAVORITE_TARGET);
                props.Add(EINFO_DATA_FIELD.MOVEMENT_SPEED);
            break;
            case TID.TID_SAVAGE:
                props.Add(EINFO_DATA_FIELD.HP);
                props.Add(EINFO_DATA_FIELD.DMG);
                props.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
                props.Add(EINFO_DATA_FIELD.SIZE);
                props.Add(EINFO_DATA_FIELD.RANGE);
                props.Add(EINFO_DATA_FIELD.FAVORITE_TARGET);
                props.Add(EINFO_DATA_FIELD.MOVEMENT_SPEED);
            break;
            case TID.TID_EXPLODER:
                props.Add(EINFO_DATA_FIELD.HP);
                props.Add(EINFO_DATA_FIELD.DMG);
                props.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
                props.Add(EINFO_DATA_FIELD.SIZE);
                props.Add(EINFO_DATA_FIELD.RANGE);
                props.Add(EINFO_DATA_FIELD.FAVORITE_TARGET);
                props.Add(EINFO_DATA_FIELD.MOVEMENT_SPEED);
            break;
            case TID.TID_GNOLL:
                props.Add(EINFO_DATA_FIELD.HP);
                props.Add(EINFO_DATA_FIELD.DMG);
                props.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
                props.Add(EINFO_DATA_FIELD.SIZE);
                props.Add(EINFO_DATA_FIELD.RANGE);
                props.Add(EINFO_DATA_FIELD.FAVORITE_TARGET);
                props.Add(EINFO_DATA_FIELD.MOVEMENT_SPEED);
            break;
            case TID.TID_MANA_HARVESTER:
                props.Add(EINFO_DATA_FIELD.HP);
                props.Add(EINFO_DATA_FIELD.DMG);
                props.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
                props.Add(EINFO_DATA_FIELD.SIZE);
                props.Add(EINFO_DATA_FIELD.RANGE);
                props.Add(EINFO_DATA_FIELD.FAVORITE_TARGET);
                props.Add(EINFO_DATA_FIELD.MOVEMENT_SPEED);
                // MANA_PER_HIT is added after MOVEMENT_SPEED, so it is shown last for this unit.
                props.Add(EINFO_DATA_FIELD.MANA_PER_HIT);
            break;
            // The arch druid lists HEAL_PER_SEC, BUFF_DURATION and DAMAGE_INCREASE, and has no
            // FAVORITE_TARGET or MOVEMENT_SPEED row.
            case TID.TID_ARCH_DRUID:
                props.Add(EINFO_DATA_FIELD.HP);
                props.Add(EINFO_DATA_FIELD.DMG);
                props.Add(EINFO_DATA_FIELD.TRAINING_COST);
                props.Add(EINFO_DATA_FIELD.HEAL_PER_SEC);
                props.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
                props.Add(EINFO_DATA_FIELD.SIZE);
                props.Add(EINFO_DATA_FIELD.RANGE);
                props.Add(EINFO_DATA_FIELD.BUFF_DURATION);
                props.Add(EINFO_DATA_FIELD.DAMAGE_INCREASE);
            break;
            case TID.TID_BOUNTY_HUNTER:
                props.Add(EINFO_DATA_FIELD.HP);
                props.Add(EINFO_DATA_FIELD.DMG);
                props.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
                props.Add(EINFO_DATA_FIELD.SIZE);
                props.Add(EINFO_DATA_FIELD.RANGE);
                props.Add(EINFO_DATA_FIELD.FAVORITE_TARGET);
                props.Add(EINFO_DATA_FIELD.MOVEMENT_SPEED);
            break;
            case TID.TID_MAGIC_BREAKER:
                props.Add(EINFO_DATA_FIELD.HP);
                props.Add(EINFO_DATA_FIELD.DMG);
                props.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
                props.Add(EINFO_DATA_FIELD.SIZE);
                props.Add(EINFO_DATA_FIELD.RANGE);
                props.Add(EINFO_DATA_FIELD.FAVORITE_TARGET);
                props.Add(EINFO_DATA_FIELD.MOVEMENT_SPEED);
            break;
            case TID.TID_CRAZED_ALCHEMIST:
                props.Add(EINFO_DATA_FIELD.HP);
                props.Add(EINFO_DATA_FIELD.DMG);
                props.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
                props.Add(EINFO_DATA_FIELD.SIZE);
                props.Add(EINFO_DATA_FIELD.RANGE);
                props.Add(EINFO_DATA_FIELD.FAVORITE_TARGET);
                props.Add(EINFO_DATA_FIELD.MOVEMENT_SPEED);
            break;
            case TID.TID_MIND_CONTROLER:
                props.Add(EINFO_DATA_FIELD.HP);
                props.Add(EINFO_DATA_FIELD.DMG);
                props.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
                props.Add(EINFO_DATA_FIELD.SIZE);
                props.Add(EINFO_DATA_FIELD.RANGE);
                props.Add(EINFO_DATA_FIELD.FAVORITE_TARGET);
                props.Add(EINFO_DATA_FIELD.MOVEMENT_SPEED);
            break;
            case TID.TID_ICE_MAGE:
                props.Add(EINFO_DATA_FIELD.HP);
                props.Add(EINFO_DATA_FIELD.DMG);
                props.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
                props.Add(EINFO_DATA_FIELD.SIZE);
                props.Add(EINFO_DATA_FIELD.RANGE);
                props.Add(EINFO_DATA_FIELD.FAVORITE_TARGET);
                props.Add(EINFO_DATA_FIELD.MOVEMENT_SPEED);
            break;
            case TID.TID_ASSASIN:
                props.Add(EINFO_DATA_FIELD.HP);
                props.Add(EINFO_DATA_FIELD.DMG);
                props.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
                props.Add(EINFO_DATA_FIELD.SIZE);
                props.Add(EINFO_DATA_FIELD.RANGE);
                props.Add(EINFO_DATA_FIELD.FAVORITE_TARGET);
                props.Add(EINFO_DATA_FIELD.MOVEMENT_SPEED);
            break;
            // The necromancer lists SKELETON_LEVEL and the training entries, and ends on
            // TRAINING_TIME with no MOVEMENT_SPEED.
            case TID.TID_NECROMANCER:
                props.Add(EINFO_DATA_FIELD.HP);
                props.Add(EINFO_DATA_FIELD.DMG);
                props.Add(EINFO_DATA_FIELD.SKELETON_LEVEL);
                props.Add(EINFO_DATA_FIELD.TRAINING_COST);
                props.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
                props.Add(EINFO_DATA_FIELD.SIZE);
                props.Add(EINFO_DATA_FIELD.RANGE);
                props.Add(EINFO_DATA_FIELD.FAVORITE_TARGET);
                props.Add(EINFO_DATA_FIELD.TRAINING_TIME);
                break;
            case TID.TID_UNIT_HEART_SEEKER:
                props.Add(EINFO_DATA_FIELD.HP);
                props.Add(EINFO_DATA_FIELD.DMG);
                props.Add(EINFO_DATA_FIELD.POISON_DAMAGE_PER_SECOND);
                props.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
                props.Add(EINFO_DATA_FIELD.SIZE);
                props.Add(EINFO_DATA_FIELD.RANGE);
                props.Add(EINFO_DATA_FIELD.FAVORITE_TARGET);
                props.Add(EINFO_DATA_FIELD.MOVEMENT_SPEED);
            break;
        }

        return props;
    }

    /// <summary>
    /// A spell TID without a case returns an empty list. MANA_COST appears in each listed spell, at
    /// different positions.
    /// </summary>
    private List<EINFO_DATA_FIELD> getSpellProperties(ICommonModel commonModel) {
        List<EINFO_DATA_FIELD> props = new List<EINFO_DATA_FIELD>();
        switch (commonModel.getTID()) {
            case TID.TID_SPELL_EARTH_QUAKE:
                props.Add(EINFO_DATA_FIELD.DMG);
                props.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
                props.Add(EINFO_DATA_FIELD.RADIUS);
                props.Add(EINFO_DATA_FIELD.MANA_COST);
                break;
            case TID.TID_SPELL_HEAL:
                props.Add(EINFO_DATA_FIELD.HEAL_PER_SEC);
                props.Add(EINFO_DATA_FIELD.DURATION);
                props.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
                props.Add(EINFO_DATA_FIELD.RADIUS);
                props.Add(EINFO_DATA_FIELD.MANA_COST);
                break;
            case TID.TID_SPELL_SUMMON_DOGS:
                props.Add(EINFO_DATA_FIELD.HP);
                props.Add(EINFO_DATA_FIELD.DMG);
                props.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
                props.Add(EINFO_DATA_FIELD.MANA_COST);
                break;
            case TID.TID_SPELL_EMPOWER:
                props.Add(EINFO_DATA_FIELD.DAMAGE_TAKEN_DECREASE);
                props.Add(EINFO_DATA_FIELD.ATTACK_SPEED_INCREASE);
                props.Add(EINFO_DATA_FIELD.SPEED_INCREASE);
                props.Add(EINFO_DATA_FIELD.BUFF_DURATION);
                props.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
                props.Add(EINFO_DATA_FIELD.RADIUS);
                props.Add(EINFO_DATA_FIELD.MANA_COST);
                break;
            case TID.TID_SPELL_ATTACK_BUILDING:
                props.Add(EINFO_DATA_FIELD.DURATION);
                props.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
                props.Add(EINFO_DATA_FIELD.RADIUS);
                props.Add(EINFO_DATA_FIELD.MANA_COST);
                break;
            case TID.TID_SPELL_SMOKE_BOMB:
                props.Add(EINFO_DATA_FIELD.DURATION);
                props.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
                props.Add(EINFO_DATA_FIELD.RADIUS);
                props.Add(EINFO_DATA_FIELD.MANA_COST);
                break;
            // The resurrection spell puts RADIUS first and HP last, which is a different order
            // from the other spells.
            case TID.TID_SPELL_RESURRECTION:
                props.Add(EINFO_DATA_FIELD.RADIUS);
                props.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
                props.Add(EINFO_DATA_FIELD.MANA_COST);
                props.Add(EINFO_DATA_FIELD.HP);
                break;
            // The time freeze spell has no RADIUS entry, so it shows only duration, the
            // EMPTY_SPACE entry and cost.
            case TID.TID_SPELL_TIME_FREEZE:
                props.Add(EINFO_DATA_FIELD.DURATION);
                props.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
                
                props.Add(EINFO_DATA_FIELD.MANA_COST);
                break;
            // The demon gate spell lists EXPLODER_HP and DIE_DMG, plus the EXPLODERS count and
            // DURATION after MANA_COST.
            case TID.TID_SPELL_DEMON_GATE:
                props.Add(EINFO_DATA_FIELD.EXPLODER_HP);
                props.Add(EINFO_DATA_FIELD.DIE_DMG);
                props.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
                props.Add(EINFO_DATA_FIELD.MANA_COST);
                props.Add(EINFO_DATA_FIELD.EXPLODERS);
                props.Add(EINFO_DATA_FIELD.DURATION);
                break;
            case TID.TID_SPELL_DIE_FOR_MANA:
                props.Add(EINFO_DATA_FIELD.RADIUS);
                props.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
                props.Add(EINFO_DATA_FIELD.MANA_COST);
                props.Add(EINFO_DATA_FIELD.HOUSING_PER_MANA);
                break;
            
        }
        return props;
    }

    /// <summary>
    /// Only the chicken and freeze traps have entries; any other trap TID yields no rows. Both list
    /// TRIGGER_RADIUS before EFFECT_RADIUS.
    /// </summary>
    private List<EINFO_DATA_FIELD> getTrapProperties(ICommonModel commonModel) {
        List<EINFO_DATA_FIELD> props = new List<EINFO_DATA_FIELD>();
        switch (commonModel.getTID()) {
            case TID.TID_TRAP_CHICKEN:
                props.Add(EINFO_DATA_FIELD.MAX_HOUSING_EFFECTED);
                props.Add(EINFO_DATA_FIELD.DURATION);
                props.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
                props.Add(EINFO_DATA_FIELD.TRIGGER_RADIUS);
                props.Add(EINFO_DATA_FIELD.EFFECT_RADIUS);
                break;
            case TID.TID_TRAP_FREEZE:
                props.Add(EINFO_DATA_FIELD.DURATION);
                // The freeze trap uses UNIQUE_DMG rather than DMG, and adds the same two slow
                // entries as the ice tower.
                props.Add(EINFO_DATA_FIELD.UNIQUE_DMG);
                props.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
                props.Add(EINFO_DATA_FIELD.TRIGGER_RADIUS);
                props.Add(EINFO_DATA_FIELD.EFFECT_RADIUS);
                props.Add(EINFO_DATA_FIELD.SPEED_REDUCTION);
                props.Add(EINFO_DATA_FIELD.ATTACK_SPEED_REDUCTION);
                break;
        }
        return props;
    }

    /// <summary>
    /// Fallback for TIDs outside the four categories. Only the two big-map movable units produce a
    /// row, and any other TID leaves the list empty.
    /// </summary>
    private List<EINFO_DATA_FIELD> getOtherProperties(ICommonModel commonModel) {
        List<EINFO_DATA_FIELD> props = new List<EINFO_DATA_FIELD>();
        switch (commonModel.getTID()) {
            case TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY:
                props.Add(EINFO_DATA_FIELD.ARMY_MARCH_SPEED_INCREASE);
                break;
            case TID.TID_BIG_MAP_MOVABLE_UNIT_SUPPORT:
                props.Add(EINFO_DATA_FIELD.DONATION_MARCH_SPEED_INCREASE);
                break;
        }
        return props;
    }
}
