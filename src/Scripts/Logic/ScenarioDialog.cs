/*
 * Shows a ScenarioView as a modal dialog, and the view's completion callback closes the dialog
 * with a positive result. The animate-in overrides start the view's animation alongside the base
 * dialog animation. The animate-out overrides hold back the base animation until the view's own
 * out animation has finished.
 */
using UnityEngine;
using Alpha;

public class ScenarioDialog : Dialog
{
    private ScenarioView _view;
	
	public ScenarioDialog()
	{
	}

    public static ScenarioDialog Show(Scenario scenario)
    {
        ScenarioDialog dialog = new GameObject("ScenarioDialog").AddComponent<ScenarioDialog>();
        dialog.Load(scenario);
        return dialog;
    }

    private void Load(Scenario scenario)
    {
        _view = ScenarioView.Load(scenario, delegate
        {
            InvokeClosing(DialogResult.Positive);
        }, true);
        _view.gameObject.SetLayer(Layers.Dialog1);
        Load();
    }

    public override void FastAnimateIn()
    {
        _view.AnimateIn();
        base.FastAnimateIn();
    }

    public override void AnimateIn()
    {
        _view.AnimateIn();
        base.AnimateIn();
    }

    public override void FastAnimateOut(CloseBehavior afterClose = CloseBehavior.Destroy)
    {
        // The base close runs only inside the view's completion callback, so the dialog is not
        // destroyed while the view is still animating out.
        _view.AnimateOut(false, delegate { base.FastAnimateOut(afterClose); });
    }

    public override void AnimateOut(CloseBehavior afterClose = CloseBehavior.Destroy)
    {
        _view.AnimateOut(false, delegate { base.AnimateOut(afterClose); });
    }
}
