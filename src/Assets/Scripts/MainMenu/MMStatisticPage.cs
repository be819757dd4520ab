/*
 * Builds the main-menu page listing the player's lifetime statistics as titled counters in a
 * vertical, rounded carousel. Awake counts gained achievements and creates one counter per
 * statistic through LoadItem, which also collects them in _items. It then hands the whole list to
 * the carousel. The first counter shows total play time, is left blank at creation and is
 * rewritten by Update every frame.
 */
using System;
using System.Collections.Generic;
using Alpha;
using Hive.GameCenter;
using UnityEngine;

public class MMStatisticPage : MMPage
{
    private KButton _backButton;
    /// <summary>
    /// Counters are kept in creation order, which is also carousel order. Update writes to index 0,
    /// so the play-time counter must remain the first item loaded.
    /// </summary>
    private List<TitledCounter> _items = new List<TitledCounter>();

    private void Awake()
    {
        CreateHeader(LangLibrary.GetText("Stats.Title"));

        var icon = new GameObject("PageIcon").AddComponent<KSprite>();
        icon.transform.parent = transform;
        icon.transform.localPosition = new Vector3(Help.ScreenCenter.x, _guiTopLevel);
        icon.Load("Atlases/MainMenu/MainMenu", "Stats");

        _backButton = CreateBackButton();
        _backButton.OnPressed += (sender, e) => _mm.SwithToPage(MainMenuPages.General);

        // The carousel is centered halfway between these two levels. For example, with a header
        // level of 800, the levels are 750 and 180 and the center is 465.
        var guiItemLevel = _guiHeaderLevel - 50;
        var guiLayoutLevel = 180f;
        var fields = new GameObject("Scroll").AddComponent<CarrouselListBox>();
        // This starting value is replaced before use, once the item spacing is known.
        var containerSize = new Vector2(Help.ScreenSize.x * .8f, 0);

        var achGained = 0;
        var achievements = Hive.GameCenter.GameCenter.Achievements;
        // Only entries that are Achievement instances with Gained set are counted. The total shown
        // is the full list count, so 3 gained out of 20 reads "3 / 20".
        for (var j = 0; j < achievements.Count; j++)
        {
            var a = achievements[j] as Achievement;
            if (a == null || !a.Gained)
                continue;

            achGained++;
        }

        // Left blank here; Update fills it with the running play time.
        LoadItem("Time", LangLibrary.GetText("Stats.TimeSpend"), string.Empty);
        LoadItem("BestInvasion", LangLibrary.GetText("Stats.BestInvasion"), Player.RealPlayer.BestInvasion.ToString());
        LoadItem("LongestRule", LangLibrary.GetText("Stats.LongestRule"), Player.RealPlayer.LongestRule.ToString());
        LoadItem("Turns", LangLibrary.GetText("Stats.Turns"), Player.RealPlayer.TotalTurns.ToString());
        LoadItem("MoneyIncome", LangLibrary.GetText("Stats.MoneyIncome"), Help.FormatMoney(Player.RealPlayer.TotalMoneyIncome));
        LoadItem("MoneySpend", LangLibrary.GetText("Stats.MoneySpend"), Help.FormatMoney(Player.RealPlayer.TotalMoneySpend));
        LoadItem("Consul", LangLibrary.GetText("Stats.ConsulUsed"), Player.RealPlayer.ConsulUsed.ToString());
        LoadItem("Revolutions", LangLibrary.GetText("Stats.Revolutions"), Player.RealPlayer.Revolutions.ToString());
        LoadItem("Achievements", LangLibrary.GetText("Stats.AchievementsGained"), string.Format("{0} / {1}", achGained, achievements.Count));
        LoadItem("Audience", LangLibrary.GetText("Stats.Audience"), Player.RealPlayer.AllAudienceCount.ToString());
        LoadItem("YesAnswers", LangLibrary.GetText("Stats.Yes"), Player.RealPlayer.YesAnswers.ToString());
        LoadItem("NoAnswers", LangLibrary.GetText("Stats.No"), Player.RealPlayer.NoAnswers.ToString());
        LoadItem("Bribes", LangLibrary.GetText("Stats.Bribes"), Player.RealPlayer.TotalBribes.ToString());
        LoadItem("FactionsIncome", LangLibrary.GetText("Stats.FactionsIncome"), Player.RealPlayer.FactionIncome.ToString());
        LoadItem("Banks", LangLibrary.GetText("Stats.Banks"), Player.RealPlayer.Banks.ToString());
        LoadItem("Jails", LangLibrary.GetText("Stats.Jails"), Player.RealPlayer.Jails.ToString());
        LoadItem("Agitprops", LangLibrary.GetText("Stats.Agitprops"), Player.RealPlayer.Agitprops.ToString());
        LoadItem("OilDerricks", LangLibrary.GetText("Stats.OilDerricks"), Player.RealPlayer.OilDerricks.ToString());
        LoadItem("OilMoney", LangLibrary.GetText("Stats.MoneyFromOil"), Help.FormatMoney(Player.RealPlayer.MoneyFromOil));
        LoadItem("Jails", LangLibrary.GetText("Stats.FactionsJailed"), Player.RealPlayer.TotalJails.ToString());
        LoadItem("PassionsAccepted", LangLibrary.GetText("Stats.PassionsAccepted"), Player.RealPlayer.PopularPassionsAccepted.ToString());
        LoadItem("PassionsDeclined", LangLibrary.GetText("Stats.PassionsDeclined"), Player.RealPlayer.PopularPassionsDeclined.ToString());
        LoadItem("WarsWon", LangLibrary.GetText("Stats.CardBattlesWon"), Player.RealPlayer.CardBattlesWon.ToString());
        // Lost battles are derived as total minus won; for example, 10 battles with 7 won shows 3.
        LoadItem("WarsLoose", LangLibrary.GetText("Stats.CardBattlesLoose"), (Player.RealPlayer.CardBattles - Player.RealPlayer.CardBattlesWon).ToString());
        LoadItem("RegionsInvaded", LangLibrary.GetText("Stats.RegionsInvaded"), Player.RealPlayer.RegionsInvaded.ToString());
        LoadItem("RegionsLeaved", LangLibrary.GetText("Stats.RegionsLeaved"), Player.RealPlayer.RegionsLeaved.ToString());
        LoadItem("MayorsHired", LangLibrary.GetText("Stats.MayorsHired"), Player.RealPlayer.MayorsHired.ToString());
        LoadItem("SecurityHired", LangLibrary.GetText("Stats.SecurityHired"), Player.RealPlayer.SecurityHired.ToString());
        LoadItem("SecurityKilled", LangLibrary.GetText("Stats.SecurityKilled"), Player.RealPlayer.SecurityKilled.ToString());
        LoadItem("RevoltsCrushed", LangLibrary.GetText("Stats.RevoltsCrushed"), Player.RealPlayer.RevoltsCrushed.ToString());
        LoadItem("SuccededRevolts", LangLibrary.GetText("Stats.RevoltsSucceded"), Player.RealPlayer.RevoltsSucceded.ToString());
        LoadItem("Cataclysms", LangLibrary.GetText("Stats.Cataclysms"), Player.RealPlayer.Cataclysms.ToString());
        // The last counter's height sets the carousel spacing below.
        var lastItem = LoadItem("Plagues", LangLibrary.GetText("Stats.Plagues"), Player.RealPlayer.Plagues.ToString());

        fields.transform.parent = transform;
        fields.transform.localPosition = new Vector3(Help.ScreenCenter.x, guiLayoutLevel + (guiItemLevel - guiLayoutLevel) * 0.5f, 0f);
        fields.Orientation = CarrouselMenu.ScrollOrientation.Vertical;
        fields.Style = CarrouselMenu.ScrollStyle.Round;
        // Spacing is an item's height plus 50, and the collider is 5.5 steps tall and 80% of the
        // screen wide. For example, a 40-unit item gives a step of 90 and a 495-unit-tall
        // collider.
        fields.DistanceStep = lastItem.Size.y + 50;
        fields.ScaleStep = 0.3f;
        containerSize = Help.ScreenSize * .8f;
        containerSize.y = fields.DistanceStep * 5.5f;
        fields.ColliderSize = containerSize;
        // Children are added before Load so the carousel lays them out during loading.
        fields.AddChilds(_items.ToArray());
        fields.Load();
    }

    /// <summary>
    /// Creates a white counter with its title and loads it before setting the value text. It
    /// appends the counter to _items so Awake can pass all counters to the carousel at once.
    /// </summary>
    private TitledCounter LoadItem(string name, string title, string value)
    {
        var item = new GameObject(name).AddComponent<TitledCounter>();
        item.TextColor = Color.white;
        item.TitleText = title;
        item.Load();
        item.Text = value;
        _items.Add(item);

        return item;
    }

    protected override void Update()
    {
        // Play time is the stored in-game ticks plus the ticks elapsed since the session start
        // recorded in AppDelegate.SessionTicks.
        var span = new TimeSpan(Player.RealPlayer.InGameTicks + (DateTime.UtcNow.Ticks - AppDelegate.SessionTicks));
        // Hours are printed as the uncapped total, and minutes and seconds with two digits, so 26
        // h 5 m 9 s reads "26:05:09".
        _items[0].Text = string.Format("{0}:{1:00}:{2:00}", (int)span.TotalHours, span.Minutes, span.Seconds);

        base.Update();
    }
}
