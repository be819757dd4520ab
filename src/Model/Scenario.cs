/*
 * Scenario data: its name, description and task are localised texts found by keys built from Id,
 * its art name is also built from Id, and OnStart, LooseTrigger and WinTrigger carry its start
 * action and end conditions.
 */
using System;

public class Scenario
{
    public int Id;
    public Hive.InAppPurchases.InAppProduct Product;
    public int ComixLength;
    public Card.Type Reward;
    public Multiverse.Worlds World;
    public int Turns;
    public System.Action OnStart;
    public Func<bool> LooseTrigger;
    public Func<bool> WinTrigger;

    public string Name
    {
        get { return LangLibrary.GetText("Scenario" + Id + ".Name"); }
    }

    public string Description
    {
        get { return LangLibrary.GetText("Scenario" + Id + ".Description"); }
    }

    public string Task
    {
        get { return LangLibrary.GetText("Scenario" + Id + ".Task"); }
    }

    public string Art
    {
        get { return "Scenario" + Id; }
    }
}
