using SmartLocalization;

// Texts of the current language (SmartLocalization). Keys composed here:
//   GetNumeral(n, prefix): prefix + ".1" (one), ".2" (few), ".5" (many), chosen by the language's plural rule;
//   GetGroupText(faction, who): "Fractions." + faction.KeyName + ".Group" (+ who when who >= 0).
public static class LangLibrary
{
    // The text of the key in the current language; empty when the key has no text.
    public static string GetText(string key)
    {
        if (string.IsNullOrEmpty(key))
        {
            return string.Empty;
        }
        return LanguageManager.Instance.GetTextValue(key) ?? string.Empty;
    }

    // The word that goes with the number n, e.g. GetNumeral(5, "Building.Turn") -> "turns".
    public static string GetNumeral(int n, string keyPrefix)
    {
        return GetText(keyPrefix + "." + PluralForm(n));
    }

    // The faction named as a group of people ("the military", "the oligarchs") for the event texts.
    public static string GetGroupText(Faction faction, int who)
    {
        string key = "Fractions." + faction.KeyName + ".Group";
        return GetText(who >= 0 ? key + who : key);
    }

    private static int PluralForm(int n)
    {
        n = System.Math.Abs(n);
        string language = LanguageManager.Instance.CurrentlyLoadedCulture.languageCode;
        if (language == "ru" || language == "uk")
        {
            if (n % 10 == 1 && n % 100 != 11)
            {
                return 1;
            }
            if (n % 10 >= 2 && n % 10 <= 4 && (n % 100 < 10 || n % 100 >= 20))
            {
                return 2;
            }
            return 5;
        }
        return n == 1 ? 1 : 5;
    }
}
