// Stand-in for Hive's application profile: the free edition, its bundle id, version and store addresses.
using Hive.Application;

public enum AppUrlType
{
    UrlType_AppStore
}

public class AppProfile
{
    private static AppProfile _instance;
    private readonly AppodealProfile _appodeal = new AppodealProfile();

    public static AppProfile Instance
    {
        get { return _instance ?? (_instance = new AppProfile()); }
    }

    public bool IsFree
    {
        get { return true; }
    }

    public string BundleId
    {
        get { return "com.example.dictator2"; }
    }

    public string ProductVersion
    {
        get { return "1.4.3"; }
    }

    public AppodealProfile Appodeal
    {
        get { return _appodeal; }
    }

    public string GetApplicationPageUrl(AppUrlType type, string bundleId)
    {
        return "https://apps.apple.com/app/" + (bundleId ?? BundleId);
    }

    public string GetApplicationReviewPageUrl(AppUrlType type, string bundleId)
    {
        return GetApplicationPageUrl(type, bundleId) + "?action=write-review";
    }
}

namespace Hive.Application
{
    // Ad settings of the profile, read when Appodeal starts.
    public class AppodealProfile
    {
        public bool EnableBanner = true;
        public bool EnableInterstitial = true;
    }
}
