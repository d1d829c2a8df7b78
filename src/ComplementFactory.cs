/*
 * Creates and positions the attachments drawn around battle-map entities: HP bars, hero level
 * badges, target crosses, movable-cell grids, attack range indicators, entity GUI, construction
 * posts and the mana charge fill sprite. Several create methods load their prefab once and cache
 * it in a field, while HP bars come from a pool built in the constructor. The static range and GUI
 * helpers load their prefab on every call. Creation and placement are separate steps: a create
 * method returns the object, and a set...Position call later parents it under an entity's
 * structure and places it above that structure's "Sprite" child.
 */
using UnityEngine;
using System;

public class ComplementFactory {
    
    private GameObject heroLevelBadgeRef;
    private GameObject targetCrossRef;
    private GameObject constructionPostsRef;
    private GameObject buildingMovingCellRef;

    private PrefabPool hpBarPool;

    public ComplementFactory() {
        // The pool is created once per factory, and every HP bar is taken from it.
        hpBarPool = PoolSystem.initPrefabPool("HPBar", Resources.Load<GameObject>("items/complements/hpbar/HPBar"), null, 1, 500);
    }

    public GameObject createHPBar() {
        GameObject _goHP = hpBarPool.newObject();
        _goHP.name = "HPBar";
        return _goHP;
    }

    public GameObject createHeroLevelBadge() {
        GameObject heroLevelBadge = null;

        // The prefab is loaded only on the first call; later calls reuse the cached reference.
        if (this.heroLevelBadgeRef == null) {
            this.heroLevelBadgeRef = Resources.Load<GameObject>("items/complements/hero_level_badge/HeroLevelBadge");
        }
        
        heroLevelBadge = MonoBehaviour.Instantiate(this.heroLevelBadgeRef) as GameObject;
        heroLevelBadge.name = "HeroLevelBadge";
        return heroLevelBadge;
        
    }

    public GameObject createTargetCross() {
        if (targetCrossRef == null) {
            targetCrossRef = Resources.Load<GameObject>("items/complements/target_cross/TargetCrossSprite");
        } 
        GameObject _goTC = MonoBehaviour.Instantiate(targetCrossRef) as GameObject;
        _goTC.name = "TargetCrossSprite";
        return _goTC;
        
    }

    public GameObject createBuildingMovingCell() {
        if (buildingMovingCellRef == null) {
            buildingMovingCellRef = Resources.Load<GameObject>("items/complements/building_moving_cell/Cells");
        } 

        GameObject buildingMovingCell = MonoBehaviour.Instantiate(buildingMovingCellRef) as GameObject;
        buildingMovingCell.name = "Cells";

        return buildingMovingCell;
    }
        
    /// <summary>
    /// Places the HP bar just above the structure's "Sprite" child, in the structure's local space.
    /// For heroes the width comes from the bar's two limit markers; otherwise it is the bar's X
    /// scale times its border's X scale. Non-hero bars are then shifted left by width/4.5, so a
    /// width of 1.8 moves them 0.4 left.
    /// </summary>
    public void setHPBarPosition(Transform entityStructure, BattleMapGameEntity entity, GameObject hpbar, Boolean isUnit = false, Boolean isHero = false) {
        float hpBarWidth = -1;
        // Hero width is measured in world space from the bar's own limit markers, before the bar
        // is reparented.
        if(isHero) {
            Transform _tBottomLimit = hpbar.transform.Search("bottomLeftLimit");
            Transform _tTopLimit = hpbar.transform.Search("topRightLimit");
            hpBarWidth = _tTopLimit.position.x - _tBottomLimit.position.x;
        }

        Transform _tS = entityStructure.Search("Sprite");
        SpriteRenderer srS = _tS.GetComponent<SpriteRenderer>();

        //Se obtiene referencia a los componentes necesarios de cada componente del context menu
        Transform _tHPBar = hpbar.transform;
        Transform _borderSR = _tHPBar.Search("HPBarBorderSprite");

        //Obtengo el tamaño del sprite 
        Sprite uS = srS.sprite;
        float hUS = uS.bounds.size.y; //height of the structure sprite
        Vector2 structPos = _tS.getLocalPosition(); //relative position of structure

        //Se setea el padre del menu contextual con la padre del basf
        _tHPBar.SetParent(entityStructure, false);

        // No calculo el ancho de nuevo si es heroe, ya lo tengo arriba en el codigo
        if (hpBarWidth == -1) {
            // The -1 sentinel means no hero width was measured. The scales are read after
            // SetParent(…, false), which keeps the bar's local transform rather than its world
            // position.
            float widthCM = _tHPBar.getLocalScaleX();
            float scaleBorder = _borderSR.localScale.x;
            hpBarWidth = widthCM * scaleBorder;
        }
            
        // Units sit slightly below the sprite's top, and everything else sits 0.1 above it.
        float offsetY = 0f;
        if (!isUnit) {
            offsetY = 0.1f;
        } else {
            offsetY = -0.05f;
        }

        // The anchor rises by the full sprite height before the vertical offset is applied.
        structPos.y += hUS;

        if (isHero) {
            _tHPBar.setLocalPosition(structPos + new Vector2(0f, offsetY));
        }else {
            _tHPBar.setLocalPosition(structPos + new Vector2(-hpBarWidth/4.5f, offsetY));   
        }
    }

    /// <summary>
    /// Unlike the HP bar, this works in world space. It reads the sprite's world position, parents
    /// the badge while keeping its world position, then sets that world position directly. The
    /// badge moves left by half its width plus 0.2: with X scale 1 and a 0.6-wide sprite it lands
    /// 0.5 left of the sprite, at the sprite's top height.
    /// </summary>
    public void setHeroLevelBadgePosition(Transform entityStructure, BattleMapGameEntity entity, GameObject heroLevelBadge) {
        GameObject heroLevelBadgeRef = null;
        if (heroLevelBadgeRef == null) {
            heroLevelBadgeRef = Resources.Load<GameObject>("items/complements/hero_level_badge/HeroLevelBadge");
        }
        
        // Se obtiene referencia a los componentes necesarios de cada componente del context menu
        Transform _tS = entityStructure.Search("Sprite");
        SpriteRenderer srS = _tS.GetComponent<SpriteRenderer>();

        Transform hlbTransform = heroLevelBadge.transform;
        Transform heroLBSprite = hlbTransform.Search("LevelBadgeSprite");

        // Obtengo el tamaño del sprite 
        Sprite uS = srS.sprite;
        float hUS = uS.bounds.size.y; // height of the structure sprite
        Vector2 structPos = _tS.getPosition();

        // Se setea el padre del menu contextual con la padre del basf
        hlbTransform.parent = entityStructure.transform;

        // Se obtiene el tamaño del Context Menu (solo el width)
        float widthCM = hlbTransform.getLocalScaleX();
        // Badge width is its X scale times the width of the LevelBadgeSprite's sprite.
        float widthHLB = heroLBSprite.GetComponent<SpriteRenderer>().sprite.bounds.size.x;
        float scaleBorder = widthHLB;
        float hlbWidth = widthCM * scaleBorder;

        float offsetBorder = 0.2f;
        structPos.y += hUS;
        hlbTransform.setPosition(structPos + new Vector2(-hlbWidth/2 + -offsetBorder, 0f));
    }

    /// <summary>
    /// Loads the range prefab on each call and returns its controller uninitialised and unparented.
    /// Callers must call init and show themselves.
    /// </summary>
    public static RangeController createRange() {
        var rangeRef = Resources.Load<GameObject>("items/complements/attackrange/Range");
        var rangeGameObject = GameObject.Instantiate(rangeRef) as GameObject;
        rangeGameObject.name = "Range";
        var rangeController = rangeGameObject.GetComponent<RangeController>();
        return rangeController;
    }

    /// <summary>
    /// The indicator is placed at the entity's world center before parenting, so it keeps that
    /// position under the "GUI" child, or under the structure when there is no GUI child. The
    /// controller is sized from the model's block size and min/max range, then handed to the
    /// entity's controller.
    /// </summary>
    public static void addRange(GameObject structure, BattleMapGameEntity entity, ICommonModel commonModel) {
        Transform _tGUI = structure.transform.Search<Transform>("GUI");
        var rangeRef = Resources.Load<GameObject>("items/complements/attackrange/Range");
        var rangeGameObject = GameObject.Instantiate(rangeRef) as GameObject;
        rangeGameObject.name = "Range";
        rangeGameObject.transform.setPosition(entity.getCenter());
        if (_tGUI != null) {
            rangeGameObject.transform.parent = _tGUI;
        } else {
            rangeGameObject.transform.parent = structure.transform;        
        }

        var rangeController = rangeGameObject.GetComponent<RangeController>();
        rangeController.init(commonModel.getBlockSize().x, commonModel.getBlockSize().y, commonModel.getMaxRange(), commonModel.getMinRange());
        entity.getController().setAttackRangeRef(rangeController);
    }

    /// <summary>
    /// Works like createRange but uses the cone prefab; the object is still named "Range".
    /// </summary>
    public static RangeController createRangeCone() {
        var rangeRef = Resources.Load<GameObject>("items/complements/attackrange/RangeCone");
        var rangeGameObject = GameObject.Instantiate(rangeRef) as GameObject;
        rangeGameObject.name = "Range";
        var rangeController = rangeGameObject.GetComponent<RangeController>();
        return rangeController;
    }

    /// <summary>
    /// Registers the entity with every BHUD under an existing "EntityGUI" child; with regListeners
    /// false it does nothing. If there is no such child, the Find result is null and the call
    /// throws.
    /// </summary>
    public static void attachVillageEntityGUI(GameObject gameObj, BattleMapGameEntity entity, bool regListeners = true) {
        if (regListeners) {
            var entityGUIBaseComponents = gameObj.transform.Find("EntityGUI").gameObject.GetComponentsInChildren<BHUD>();
            for (int i = 0; i < entityGUIBaseComponents.Length; i++) {
                entityGUIBaseComponents[i].setBuildingAndRegisterListeners(entity);
            }
        }
    }

    /// <summary>
    /// Always instantiates a new GUI named "EntityGUI" at the object's local origin. As in
    /// attachVillageEntityGUI, listener registration is optional.
    /// </summary>
    public static void attachAttackEntityGUI(GameObject gameObj, BattleMapGameEntity entity, bool regListeners = true)  {
        GameObject Prefab = Resources.Load<GameObject>("items/complements/AttackEntityGUI");
        GameObject Instance = (GameObject)UnityEngine.Object.Instantiate(Prefab);
        Instance.name= "EntityGUI";
        Instance.transform.SetParent(gameObj.transform);
        Instance.transform.setLocalPosition(0,0);
        if (regListeners) {  
            var entityGUIBaseComponents = Instance.GetComponentsInChildren<BHUD>();
            for (int i = 0; i < entityGUIBaseComponents.Length; i++) {
                entityGUIBaseComponents[i].setBuildingAndRegisterListeners(entity);
            }
        }
    }

    /// <summary>
    /// Hooks the entity's controller into the ConstructingPosts pole controller when the structure
    /// has one; otherwise does nothing.
    /// </summary>
    public void initConstructionPost(BattleMapGameEntity entity) {
        Transform structure = entity.transform;
        ConstructionPoleController constructionPostController = structure.Search<ConstructionPoleController>("ConstructingPosts");

        if (constructionPostController != null) {
            constructionPostController.initListeners(entity.getController()); 
        }
    }

    /// <summary>
    /// Anchors the pole group cellsCollH/2 + 1 cells below the entity center. It adds two posts
    /// when the footprint is at most 8 cells wide (8/4 = 2) and four posts for anything wider;
    /// width 12 gives 3, so four posts.
    /// </summary>
    public void setupConstructionPosts(BattleMapGameEntity entity, ConstructionPoleController constPoleController) {

        Vector2 offsetU = TileUtils.convertCellInUnitDist(new Point(0, entity.cellsCollH/2 + 1));

        constPoleController.transform.setPosition(entity.getCenter() - offsetU);

        float postsToCreate = entity.cellsCollW / 4f;

        int maxPosts = postsToCreate <= 2 ? 2 : 4;
        Transform post;

        for (int x = 0; x < maxPosts; x++) {

            post = PoolSystem.buildingConstructionPolesPrefabPool.newObject().transform;
            post.SetParent(constPoleController.transform);
            constPoleController.addPole(post);
            // Even indices are mirrored with a negative X scale and placed left, odd ones right,
            // so the posts come in facing pairs.
            int flip = (x % 2 == 0) ? -1 : 1;

            post.setScale(flip, 1f, 1f);

            // Traced: x=0 gives (-0.19, 0), x=1 gives (0.19, 0), x=2 gives (-0.76, 0.31) and x=3
            // gives (0.76, 0.31), so the second pair sits further out and higher.
            post.localPosition = new Vector3(flip * 0.19f * (x/2 + 1) + flip * 0.19f *2f * (x>1 ? 1 : 0), 0.31f * (x/2), 1f);
            post.GetComponentInChildren<SpriteRenderer>().enabled = true;
        }


    }

    /// <summary>
    /// Parents the fill sprite to the entity's animation transform, 1.05 above its origin, and
    /// binds it to the entity.
    /// </summary>
    public void attachManaChargeTowerFillAmount(ManaChargeDefenseBuilding entity) {
        GameObject manaFill = MonoBehaviour.Instantiate(Resources.Load<GameObject>("items/complements/mana_charge_tower_amount/ManaChargeTowerAmountSprite"));
        manaFill.name = "ManaFillAmountSprite";
        manaFill.transform.SetParent(entity.getAnimSys().getTransform());
        manaFill.transform.setLocalPosition(0,1.05f);

        manaFill.GetComponent<ManaChargePhaseAmountDefBuilding>().init(entity);

    }



}
