/*
 * Reads two settings from the JSON of the "gameconfig" service into static fields, keeping each
 * field's current value when its key is absent.
 */
using Hive.Cms;
using Hive.Json;
using UnityEngine;

public class GameConfigService : CustomConfigCmsService
{
    public static bool ShowTapdaqOnStart = false;
    public static int TapdaqPeriodOnResult = 4;
    
    #region CustomConfigCmsService Members

    public override string ServiceIdentifier
    {
        get { return "gameconfig"; }
    }

    protected override void FillProperties(JsonObject data)
    {
        ShowTapdaqOnStart = data.OptBoolean("tapdaqOnStart", ShowTapdaqOnStart);

        TapdaqPeriodOnResult = data.OptInt32("tapdaqPeriodOnResult", TapdaqPeriodOnResult);
        // A zero or negative period falls back to 4, so a bad server value cannot leave the period
        // non-positive.
        if (TapdaqPeriodOnResult <= 0)
            TapdaqPeriodOnResult = 4;
    }
    #endregion
}
