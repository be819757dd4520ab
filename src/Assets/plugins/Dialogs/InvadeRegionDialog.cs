/*
 * Shows the invasion popup for a region: a one-button dialog titled with the lowercased region
 * name, with an inactive rival ArmyHero built from region.TotalPower drawn on the back at y 260,
 * and a close button loaded afterwards and tinted with the invade color.
 */
using System;
using UnityEngine;

public class InvadeRegionDialog : PopupDialog
{
  public InvadeRegionDialog()
  {
  }

  public static PopupDialog Show(Region region, DialogHandler callback = null)
  {
    PopupDialog dialog = PopupDialog.Show(region.Name.ToLower(), 
                                          LangLibrary.GetText("Invade.Text"), 
                                          "Invade", callback,false, Palette.Invade);
    dialog.YesButton.Load(LangLibrary.GetText("Invade.Army"), 
                          DialogButton.Resource.None, 
                          -1, 
                          Palette.MoneyGreen);
    dialog.YesButton.ClickSfx = SoundManager.Instance.GetClip("Audio/SFX/send_army");
    
    dialog.Sort();
    ArmyHero hero = new ArmyHero(false,region.TotalPower);
    hero.Active = false;

    ArmyHeroView viewer = new GameObject("Rival").AddComponent<ArmyHeroView>();
    viewer.transform.parent = dialog.Back.transform;
    viewer.transform.localPosition = new Vector3(0, 260, -1.5f);
    viewer.Layer = Dialog.LAYER;
    viewer.SortingOrder = 1;
    viewer.Load(hero, region);
    viewer.HpText.transform.Translate(0,0,-4);

    dialog.LoadCloseButton();

    dialog.CloseButton.NormalColor = Palette.Invade;
    dialog.CloseButton.Color = Palette.Invade;
    // The close button sits inset from the back's top-right corner; a 600×500 back puts it at
    // (250, 195).
    dialog.CloseButton.transform.localPosition = new Vector3(dialog.Back.Size.x * 0.5f - 50,
                                                             dialog.Back.Size.y * 0.5f - 55,
                                                             -1.5f);
    
    return dialog;
  }
}
