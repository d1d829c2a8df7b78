/*
 * Builds Cocos2D action objects for sprite effects: short up-and-down bounces, scale pulses, tint
 * fades and endlessly repeating loops. Each method creates new action objects on every call and
 * returns them unstarted. Most sequences pair an action with its Reverse(), so the node ends where
 * it started. The wall jump also runs a callback between its two halves.
 */
using Cocos2D;
using UnityEngine;

public static class ActionAnimLibrary {

    public static CCSequence createWallJumpAction(float duration, AnimatorSystem animSys)
    {
        // Uses half the duration because the reversed jump takes the other half. For duration 1
        // the node rises by 0.4 over 0.5s with a 0.125 arc and one hop, then goes back down over
        // 0.5s.
        CCJumpBy jumpAction = new CCJumpBy(duration * 0.5f, new Vector2(0f, 0.4f), 0.125f, 1);
        CCFiniteTimeAction _reverse = jumpAction.Reverse();
        System.Action<object> callback = (object s) =>
        {
            // Runs between the two halves, so the sprite draws at sorting order 1000 while it
            // comes back down.
            animSys.setSortingOrder(1000);
        };
        CCCallFuncN changeIndxDrawer = new CCCallFuncN(callback);

        return new CCSequence( new CCFiniteTimeAction[] { jumpAction, changeIndxDrawer, _reverse } );
    }

    public static CCSequence selectUpDownAction()
    {
        // Moves up 0.08 over 0.1s, then the reverse moves down 0.08. That is 0.2s in total, with
        // no net movement.
        CCMoveBy seqAction1 = new CCMoveBy(0.1f, new Vector2(0f, 0.08f));
        CCFiniteTimeAction seqAction2 = seqAction1.Reverse();

        return new CCSequence(seqAction1, seqAction2);
    }

    public static CCRepeatForever selectLightDarkAction()
    {
        // CCTintTo sets absolute colours, so each cycle goes to 0.4 grey and back to full white.
        // That is 1.4s per loop, whatever the starting tint was.
        CCTintTo tintTo1 = new CCTintTo(0.7f, 0.4f, 0.4f, 0.4f);
        CCTintTo tintTo2 = new CCTintTo(0.7f, 1f, 1f, 1f);
        CCSequence seq = new CCSequence(tintTo1, tintTo2);

        return new CCRepeatForever(seq);
    }

    public static CCSequence selectScaleUpDownAction()
    {
        // The reverse of a scale by 1.08 scales by 1/1.08, so the node returns to the scale it had
        // before.
        CCScaleBy seqAction1 = new CCScaleBy (0.1f, 1.08f);
        CCFiniteTimeAction seqAction2 = seqAction1.Reverse();
        
        return new CCSequence(seqAction1, seqAction2);
    }

    public static CCSequence selectUpDownManaChargeAction()
    {
        // Same bounce as selectUpDownAction but twice as high.
        CCMoveBy seqAction1 = new CCMoveBy(0.1f, new Vector2(0f, 0.16f));
        CCFiniteTimeAction seqAction2 = seqAction1.Reverse();
        
        return new CCSequence(seqAction1, seqAction2);
    }

    public static CCSequence selectScaleUpDownManaChargeAction()
    {
        CCScaleBy seqAction1 = new CCScaleBy (0.1f, 1.32f);
        CCFiniteTimeAction seqAction2 = seqAction1.Reverse();
        
        return new CCSequence(seqAction1, seqAction2);
    }

    public static CCRepeatForever questGUIBtnScaleForever()
    {
        // A 2s pulse cycle, repeated until the action is stopped.
        CCScaleBy seqAction1 = new CCScaleBy(1f, 1.08f);
        CCFiniteTimeAction seqAction2 = seqAction1.Reverse();
        
        return new CCRepeatForever( new CCSequence(seqAction1, seqAction2) );
    }

    public static CCRepeatForever questGUIBtnColorForever()
    {
        CCTintTo tintTo1 = new CCTintTo(1f, 1f, 1f, 1f);
        // Lowers red and green to 0.8 and keeps blue at 1, so the button pulses toward a bluish
        // tint.
        CCTintTo tintTo2 = new CCTintTo(1f, 0.8f, 0.8f, 1f);
        CCSequence seq = new CCSequence(tintTo1, tintTo2);
        
        return new CCRepeatForever(seq);
    }
}
