/*
 * Shows Appodeal interstitial and rewarded video ads only outside the main tutorial and only once
 * an ad is loaded, and reports through an optional callback whether it was watched. While an ad
 * plays, music and effects are muted, scene touches are turned off and a full-screen blocker
 * object is created. The ad's completion callback undoes all three and restores the earlier mute
 * settings. Tapdaq cross-promo interstitials are skipped once the no-ads purchase is made, and
 * granting that purchase is also handled here.
 */
using System;
using Alpha;
using Hive.Ads;
using TouchScript.Gestures;
using UnityEngine;

public static class AdHelper
{
    public static bool HasInterstitial
    {
        get { return !Player.RealPlayer.MainTutorialEnabled && Appodeal.IsLoaded(AppodealAdType.Interstitial); }
    }
    
    public static void ShowInterstitial(Action<bool> callback = null)
    {
        // When no ad can be shown, the callback still fires with false, so callers can always
        // continue from it.
        if (!HasInterstitial)
        {
            if (callback != null)
                callback(false);
            
            return;
        }
        
        // The prior mute states are captured so that the completion callback restores them
        // exactly; sound the player had already muted stays muted.
        bool bgmMuted = SoundManager.Instance.MuteMusic;
        bool sfxMuted = SoundManager.Instance.MuteSfx;
        if (!bgmMuted)
            SoundManager.Instance.MuteMusic = true;
        if (!sfxMuted)
            SoundManager.Instance.MuteSfx = true;
        
        SceneController.Instance.TouchEnabled = false;
        
        // The blocker is sized to the target screen and placed at the screen center at z -99, with
        // a collider and a tap gesture, to take taps while the ad is up; the completion callback
        // destroys it.
        GameObject touchesLock = new GameObject("touchesLock");
        touchesLock.transform.position = new Vector3(Help.ScreenCenter.x, Help.ScreenCenter.y, -99);
        touchesLock.AddComponent<MeshRenderer>();
        touchesLock.AddComponent<TapGesture>();
        touchesLock.AddComponent<BoxCollider2D>().size = Help.TargetScreenSize;
        
        Appodeal.ShowAd(AppodealAdType.Interstitial, (type, result) => 
        {
            SceneController.Instance.TouchEnabled = true;
            UnityEngine.Object.Destroy(touchesLock);
            SoundManager.Instance.MuteMusic = bgmMuted;
            SoundManager.Instance.MuteSfx = sfxMuted;
            
            if (callback != null)
                callback(result.Watched);
        });
    }
    
    public static bool HasRewardedVideo
    {
        get { return !Player.RealPlayer.MainTutorialEnabled && Appodeal.IsLoaded(AppodealAdType.RewardedVideo); }
    }

    public static void ShowRewardedVideo(Action<bool> callback)
    {
        // Same flow as the interstitial path, repeated for the rewarded video type; keep the two
        // in step when changing either.
        if (!HasRewardedVideo)
        {
            if (callback != null)
                callback(false);
            
            return;
        }
        
        bool bgmMuted = SoundManager.Instance.MuteMusic;
        bool sfxMuted = SoundManager.Instance.MuteSfx;
        if (!bgmMuted)
            SoundManager.Instance.MuteMusic = true;
        if (!sfxMuted)
            SoundManager.Instance.MuteSfx = true;
        
        SceneController.Instance.TouchEnabled = false;
        
        GameObject touchesLock = new GameObject("touchesLock");
        touchesLock.transform.position = new Vector3(Help.ScreenCenter.x, Help.ScreenCenter.y, -99);
        touchesLock.AddComponent<MeshRenderer>();
        touchesLock.AddComponent<TapGesture>();
        touchesLock.AddComponent<BoxCollider2D>().size = Help.TargetScreenSize;
        
        Appodeal.ShowAd(AppodealAdType.RewardedVideo, (type, result) => 
        {
            SceneController.Instance.TouchEnabled = true;
            UnityEngine.Object.Destroy(touchesLock);
            SoundManager.Instance.MuteMusic = bgmMuted;
            SoundManager.Instance.MuteSfx = sfxMuted;
            
            if (callback != null)
                callback(result.Watched);
        });
    }
    
    public static void LoadCrossPromoInterstitial()
    {
        if (!Player.RealPlayer.IsNoAdsPurchased)
            Tapdaq.LoadInterstitial();
    }
    
    public static void ShowCrossPromoInterstitial()
    {
        if (!Player.RealPlayer.IsNoAdsPurchased)
            Tapdaq.ShowInterstitial();
    }
    
    /// <summary>
    /// Marks the no-ads purchase as made and unlocks the card at index 25 of the card library. When
    /// moneyBonus is true and a game session exists, it also adds 500000 to that session's money.
    /// The paid build calls this with false at start-up to get the unlock without the bonus.
    /// </summary>
    public static void DisableFreeVersionAds(bool moneyBonus = true)
    {
        Player.RealPlayer.IsNoAdsPurchased = true;
        CardsLibrary.Cards[25].Unlock();
        
        if (moneyBonus && GameSession.Current != null)
            GameSession.Current.Money += 500000;
    }
}
