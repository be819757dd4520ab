using UnityEngine;

// Store and promotion links of the like-it and full-version dialogs.
public static partial class Help
{
    // The Facebook page that the like-it dialog asks to like.
    public static void OpenTigridoFbPage()
    {
        Application.OpenURL("https://www.facebook.com/tigrido");
    }

    // The store page of the paid edition.
    public static void OpenFullVersionPage()
    {
        // The paid edition's bundle id is the free one followed by ".full".
        Application.OpenURL(AppProfile.Instance.GetApplicationPageUrl(AppUrlType.UrlType_AppStore, AppProfile.Instance.BundleId + ".full"));
    }
}
