/*
 * Animates four stripe meshes, two at the back and two at the front, for the splash screen.
 * AnimateIn creates the action targets that AnimateOut reuses later, so AnimateIn has to run
 * first. On the way in, each stripe starts just past its own screen edge and slides to that edge.
 * On the way out, the left stripes rotate by +90 degrees and the right ones by -90 degrees. Each
 * method ties its optional callback to whichever stripe finishes last.
 */
#region Using Directives

using Alpha;
using UnityEngine;

#endregion

public class SplashController : MonoBehaviour 
{
    #region Variables declaration

    public MeshRenderer BackLeft;
    public MeshRenderer BackRight;
    public MeshRenderer FrontLeft;
    public MeshRenderer FrontRight;
    /// <summary>
    /// Wrappers that let the action system drive plain MeshRenderers; they are replaced on every
    /// AnimateIn.
    /// </summary>
    public ActionMeshRendererTarget _backLeftTarget;
    public ActionMeshRendererTarget _backRightTarget;
    public ActionMeshRendererTarget _frontLeftTarget;
    public ActionMeshRendererTarget _frontRightTarget;

    #endregion

    #region Constructions & Destruction

    #endregion

    #region Functions (public)

    public void AnimateIn(System.Action callBack)
    {
        _backLeftTarget = new ActionMeshRendererTarget(BackLeft);
        _backRightTarget = new ActionMeshRendererTarget(BackRight);
        _frontLeftTarget = new ActionMeshRendererTarget(FrontLeft);
        _frontRightTarget = new ActionMeshRendererTarget(FrontRight);

        // Example: with ScreenCenter.x = 512 and a mesh width of 300, BackLeft starts at x -812, y
        // -300 and slides to x -512, y 0. The front stripes start lower, at y -240.
        BackLeft.transform.localPosition = new Vector3(-Help.ScreenCenter.x - BackLeft.GetComponent<PolygonMesh>().Size.x, -300, BackLeft.transform.localPosition.z);
        BackRight.transform.localPosition = new Vector3(Help.ScreenCenter.x + BackRight.GetComponent<PolygonMesh>().Size.x, -300, BackRight.transform.localPosition.z);
        FrontLeft.transform.localPosition = new Vector3(-Help.ScreenCenter.x - FrontLeft.GetComponent<PolygonMesh>().Size.x, -240, FrontLeft.transform.localPosition.z);
        FrontRight.transform.localPosition = new Vector3(Help.ScreenCenter.x + FrontRight.GetComponent<PolygonMesh>().Size.x, -240, FrontRight.transform.localPosition.z);
        // Stretches only x, so the stripes span screens of different widths.
        transform.localScale = new Vector3(Help.TargetScreenScale.x, 1, 1);

        _frontLeftTarget.RunAction(new ActionEaseExponentialOut(new ActionPositionTo(new Vector3(-Help.ScreenCenter.x, 0, FrontLeft.transform.localPosition.z), 0.5f)));
        _frontRightTarget.RunAction(new ActionEaseExponentialOut(new ActionPositionTo(new Vector3(Help.ScreenCenter.x, 0, FrontRight.transform.localPosition.z), 0.5f)));

        // The back stripes wait 0.2 s, so they end at 0.7 s, after the front ones at 0.5 s; the
        // callback rides on BackRight, which is among the last to finish.
        _backLeftTarget.RunAction(new ActionSequence(new ActionDelay(0.2f), new ActionEaseExponentialOut(new ActionPositionTo(new Vector3(-Help.ScreenCenter.x, 0, BackLeft.transform.localPosition.z), 0.5f))));
        _backRightTarget.RunAction(new ActionSequence(new ActionDelay(0.2f), new ActionEaseExponentialOut(new ActionPositionTo(new Vector3(Help.ScreenCenter.x, 0, BackRight.transform.localPosition.z), 0.5f)),
            new ActionCallFunc(arg => { if (callBack != null) { callBack(); } })));
    }

    public void AnimateOut(System.Action callBack)
    {
        // The back stripes rotate at once, over 0.5 s; the front ones wait 0.1 s and end at 0.6 s,
        // so the callback on FrontRight fires after all four have turned.
        _backLeftTarget.RunAction(new ActionEaseExponentialIn(new ActionRotateBy(new Vector3(0, 0, 90), 0.5f)));
        _backRightTarget.RunAction(new ActionEaseExponentialIn(new ActionRotateBy(new Vector3(0, 0, -90), 0.5f)));
        _frontLeftTarget.RunAction(new ActionSequence(new ActionDelay(0.1f), new ActionEaseExponentialIn(new ActionRotateBy(new Vector3(0, 0, 90), 0.5f))));
        _frontRightTarget.RunAction(new ActionSequence(new ActionDelay(0.1f), new ActionEaseExponentialIn(new ActionRotateBy(new Vector3(0, 0, -90), 0.5f)),
            new ActionCallFunc(arg => { if (callBack != null) { callBack(); } })));
    }

    #endregion
}
