/*
 * Serves as the base for main menu pages. It keeps the controller passed to Load, builds a header
 * and a back button at fixed screen positions, and re-enables touch once the enter transition
 * ends. On every frame, Update compares the Facebook login state with a static cached flag and
 * calls the logged-in or logged-out hook only when the state differs. The Facebook button either
 * asks for confirmation before logging out, or logs in and then loads user and leader data.
 */
using System;
using Alpha;
using Facebook.Unity;
using UnityEngine;

public abstract class MMPage : KGUI
{
    protected MainMenuController _mm;
    public KText Header;
    /// <summary>
    /// Both levels are measured down from the top of the screen; with a screen height of 1080, the
    /// top level is 980 and the header sits at 860.
    /// </summary>
    protected float _guiTopLevel = Help.ScreenSize.y - 100f;
    protected float _guiHeaderLevel = Help.ScreenSize.y - 220f;
    public ContextButton BackButton;
    /// <summary>
    /// Because this flag is static, one cached state serves every page instance. It starts false,
    /// so a user who is already logged in triggers OnFbLoggedIn on the first Update.
    /// </summary>
    private static bool _fbIsLoggedIn = false;

    protected MMPage()
    {
    }

    public virtual void Load(MainMenuController mm)
    {
        _mm = mm;
    }

    protected KText CreateHeader(string text)
    {
        Header = new GameObject("Header").AddComponent<KText>();
        Header.transform.parent = transform;
        Header.transform.localPosition = new Vector3(Help.ScreenCenter.x, _guiHeaderLevel, -4f);
        Header.FontPath = "Fonts/Rodchenko";
        Header.FontSize = 80;
        Header.Color = Color.white;
        Header.Text = text.ToUpper();
        Header.Load();

        return Header;
    }

    protected ContextButton CreateBackButton()
    {
        BackButton = new GameObject("BackButton").AddComponent<ContextButton>();
        BackButton.transform.parent = transform;
        BackButton.transform.localPosition = new Vector3(Help.ScreenCenter.x, 130, 0);
        BackButton.Load("HomeIcon", "Game.Back");
        return BackButton;
    }

    protected internal virtual void OnEnterTransitionComplete(bool effect)
    {
        SceneController.Instance.TouchEnabled = true;
    }

    protected internal virtual void OnBackButtonPressed(MainMenuController mm)
    {
        mm.SwithToPage(MainMenuPages.General);
    }

    protected virtual void Update()
    {
        UpdateFbStatus(true);
    }

    protected void OnFbButtonPressed(object sender, EventArgs eventArgs)
    {
        if (FB.IsLoggedIn)
        {
            SceneController.Instance.DialogsPool.ShowDialog(
                Dialogs.FbLogout((res) =>
                {
                    if (res == DialogResult.Positive)
                        FBHelper.Logout();
                }));
        }
        else
        {
            FBHelper.Login((res) =>
            {
                // Tests the live login state rather than the callback result, so data loads only
                // after an actual login.
                if (FB.IsLoggedIn)
                {
                    FBHelper.LoadUserData();
                    FBHelper.LoadLeadersData();

                    if (Player.RealPlayer.FBFirstLogin)
                    {
                        Player.RealPlayer.FBFirstLogin = false;
                    }
                }
            });
        }
    }

    protected void UpdateFbStatus(bool animate, bool force = false)
    {
        // With force set, the matching hook runs even when the cached state has not changed.
        if (force || FB.IsLoggedIn != _fbIsLoggedIn)
        {
            _fbIsLoggedIn = FB.IsLoggedIn;

            if (_fbIsLoggedIn)
            {
                OnFbLoggedIn(animate);
            }
            else
            {
                OnFbLoggedOut(animate);
            }
        }
    }

    protected virtual void OnFbLoggedIn(bool animate)
    {
    }

    protected virtual void OnFbLoggedOut(bool animate)
    {
    }
}
