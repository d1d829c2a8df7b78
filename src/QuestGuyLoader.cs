/// <summary>
/// Switches to the quest scene: closes the big map if it is current, hides the big map's first
/// child, requests the quest scene load with the manager's loaded callback, then records the new
/// scene.
/// </summary>
public class QuestGuyLoader : SceneLoader {

    public QuestGuyLoader(SceneManager sceneManager, IScene newScene) : base(sceneManager, newScene){}

    public override void load() {
        IScene curScene         = sceneManager.getCurScene();
        if(curScene.getTID()    == TID.TID_SCENE_BIGMAP) {
            SingletonMono<BigMap>.Instance.onClose();
        }
        
        // Runs whether or not the big map was the current scene.
        SingletonMono<BigMap>.Instance.transform.GetChild(0).gameObject.SetActive(false);
        sceneManager.loadQuestGuyScene( new System.Action(sceneManager.onQuestGuySceneWasLoaded) );
        sceneManager.setCurScene(newScene);
    }
}
