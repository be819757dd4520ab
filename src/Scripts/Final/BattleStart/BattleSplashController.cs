/*
 * Plays a battle-start splash in which two rays slide in to the screen edges and two swords swoop
 * in to the centre. Later the rays rotate away and the swords spin off-screen. AnimateIn must run
 * before AnimateOut, because it creates the action targets and computes the sword offset that
 * AnimateOut reuses. Each method reports completion only through the callback at the end of the
 * right sword's sequence, which is timed to match the left sword's.
 */
using System;
using Alpha;
using UnityEngine;

public class BattleSplashController : MonoBehaviour
{
    public MeshRenderer LeftRay;
    public MeshRenderer RightRay;

    public MeshRenderer LeftSword;
    public MeshRenderer RightSword;

    public ActionMeshRendererTarget _leftSwordTarget;
    public ActionMeshRendererTarget _rightSwordTarget;
    public ActionMeshRendererTarget _leftRayTarget;
    public ActionMeshRendererTarget _rightRayTarget;

    private float _halfScreenWidth;
    private float _swordsOffset;
        
    public void AnimateIn(Action callBack)
    {
        _leftSwordTarget = new ActionMeshRendererTarget(LeftSword, true);
        _rightSwordTarget = new ActionMeshRendererTarget(RightSword, true);
        _leftRayTarget = new ActionMeshRendererTarget(LeftRay, true);
        _rightRayTarget = new ActionMeshRendererTarget(RightRay, true);

        _halfScreenWidth = Help.TargetScreenCenter.x;
        // The swords start 150 units past the screen edge. For example, a centre x of 640 gives an
        // offset of 790.
        _swordsOffset = _halfScreenWidth + 150;

        float yLeft = LeftSword.transform.localPosition.y;
        float yRight = RightSword.transform.localPosition.y;

        // Both x and y are shifted by the offset, so the move back to (0, y) travels diagonally
        // upward into the centre.
        LeftSword.transform.localPosition = new Vector3(-_swordsOffset, -_swordsOffset + yLeft, LeftSword.transform.localPosition.z);        
        RightSword.transform.localPosition = new Vector3(_swordsOffset, -_swordsOffset + RightSword.transform.localPosition.y, RightSword.transform.localPosition.z);

        LeftRay.transform.localPosition = new Vector3(-_halfScreenWidth - LeftRay.GetComponent<PolygonMesh>().Size.x * Help.TargetScreenScale.x, -240, LeftRay.transform.localPosition.z);
        RightRay.transform.localPosition = new Vector3(_halfScreenWidth + RightRay.GetComponent<PolygonMesh>().Size.x * Help.TargetScreenScale.x, -240, RightRay.transform.localPosition.z);

        LeftRay.transform.localScale = new Vector3(Help.TargetScreenScale.x, 1, 1);
        // The negative x scale mirrors the right ray to face the left one.
        RightRay.transform.localScale = new Vector3(-Help.TargetScreenScale.x, 1, 1);

        _leftRayTarget.RunAction(new ActionEaseExponentialOut(new ActionPositionTo(new Vector3(-_halfScreenWidth, 0, LeftRay.transform.localPosition.z), 0.5f)));
        _rightRayTarget.RunAction(new ActionEaseExponentialOut(new ActionPositionTo(new Vector3(_halfScreenWidth, 0, RightRay.transform.localPosition.z), 0.5f)));

        _leftSwordTarget.RunAction(new ActionSequence(new ActionDelay(0.3f), new ActionEaseElasticOut(new ActionPositionTo(new Vector3(0, yLeft, LeftSword.transform.localPosition.z),0.5f),0.8f)));
        // The callback is appended to the right sword's sequence. It fires after the 0.3s delay
        // and 0.5s move, which is when the rays have also finished.
        _rightSwordTarget.RunAction(new ActionSequence(new ActionDelay(0.3f), new ActionEaseElasticOut(new ActionPositionTo(new Vector3(0, yRight, RightSword.transform.localPosition.z), 0.5f), 0.8f), new ActionCallFunc(delegate(IActionTarget arg) { if (callBack != null) { callBack(); } })));


        SoundManager.Instance.PlaySfx("Audio/SFX/ui_stripes_in");
    }

    public void AnimateOut(float delay , Action callBack)
    {        
        _leftRayTarget.RunAction(new ActionSequence(new ActionDelay(delay),new ActionEaseExponentialIn(new ActionRotateBy(new Vector3(0, 0, 90), 0.5f))));
        _rightRayTarget.RunAction(new ActionSequence(new ActionDelay(delay), new ActionEaseExponentialIn(new ActionRotateBy(new Vector3(0, 0, -90), 0.5f))));
       
        // Only x is moved back by the offset, so the swords leave sideways while rotating rather
        // than retracing their diagonal entry.
        _leftSwordTarget.RunAction(new ActionSequence(new ActionDelay(delay+0.3f),new ActionEaseExponentialIn(new ActionUnion(new ActionRotateBy(new Vector3(0, 0, 90), 0.7f), new ActionPositionBy(new Vector3(-_swordsOffset, 0, 0), 0.5f)))));
        // The outgoing sound is played when the swords start moving, after the same delay plus
        // 0.3s as the left sword. The parent is translated 5 units along z before the callback
        // runs.
        _rightSwordTarget.RunAction(new ActionSequence(new ActionDelay(delay + 0.3f), new ActionCallFunc(delegate(IActionTarget arg) { SoundManager.Instance.PlaySfx("Audio/SFX/ui_stripes_out"); }), new ActionEaseExponentialIn(new ActionUnion(new ActionRotateBy(new Vector3(0, 0, -90), 0.7f), new ActionPositionBy(new Vector3(_swordsOffset, 0, 0), 0.5f))), new ActionCallFunc(delegate(IActionTarget arg) { _rightSwordTarget.transform.parent.Translate(0,0,5); if (callBack != null) { callBack(); } })));        
    }
}
