/*
 * State machine that moves an image toward the Symbol child of the ExpCounter object. It chains an
 * entry state, then a movement state that restarts itself whenever the camera moves and ends when
 * the image nears the target, then a final state whose exit finishes the machine. finish also
 * finishes the EffectImage, which must be set through setEffectImage before finish runs.
 */
using Cocos2D;
using UnityEngine;

public class UHEXPGain : UserHelperStateMachine
{

    private EffectImage _effectImage;

    private Transform _image;

    private Vector3 _finalPos;

    public UHEXPGain() : base()
    {

    }

    public override void init()
    {
        UserHelperState state1 = new UHSEXPGainInit(this);

        setFirstState(state1);

        UserHelperTransition trans1 = new UHTEXPGainNeedStart(this);
        state1.addTransition(trans1);

        if (true)
        {
            UserHelperState state2 = new UHSEXPGainSetMovement(this);
            state1 = state2;

            trans1.setNextState(state1);
            UserHelperTransition trans2 = new UHTEXPGainMoveCamera(this);

            state1.addTransition(trans2);

            trans2.setNextState(state1);
            trans2 = new UHTEXPGainReachPoint(this);
            state1.addTransition(trans2);

            if (true)
            {
                state2 = new UHSEXPGainRemovingEffect(this);
                state1 = state2;

                trans2.setNextState(state1);
                trans2 = new UHTEXPGainFinish(this);

                state1.addTransition(trans2);
            }
        }
        base.init();
    }

    public override void finish()
    {
        base.finish();
        _effectImage.finish(true);
    }

    public void setImage(Transform transform)
    {
        _image = transform;
    }

    public Transform getImage() { return _image; }

    public Vector3 calculateFinalPoint()
    {
        // The symbol position is shifted by (-25, 10) and then passed to ScreenToWorldPoint, so a
        // symbol at (100, 500) becomes the world point of screen (75, 510). The result is stored
        // for getFinalPoint.
        _finalPos = GameObject.Find("ExpCounter").transform.Find("Symbol").transform.position;

        Vector3 offset = new Vector3(-25f, 10f);

        _finalPos += offset;

        _finalPos = Camera.main.ScreenToWorldPoint(_finalPos);

        return _finalPos;
    }

    public Vector3 getFinalPoint() { return _finalPos; }

    public void setEffectImage(EffectImage effectImage) {
        _effectImage = effectImage;
    }
}
