/*
 * Shows a building's details and, when upgrade is true, lets the player raise its level for money
 * or for stars. Load stacks the title, icon, hint, profit text and buttons in a StackPanel and
 * sizes the background from the panel after Sort. It then places the level and info boxes beside
 * the icon by hand, since they are not panel children. An upgrade press raises Building.Level. At
 * MAX_LEVEL it closes with Positive; otherwise it runs UpdateView, which flips each changed widget
 * in turn and swaps in its new content. When upgrade is false, the stars button field holds a
 * plain OK button that closes with Negative.
 */
using System;
using UnityEngine;

public class BuildingUpgradeDialog : BaseAnimationDialog
{
	public static BuildingUpgradeDialog Show(Building building, bool upgrade, DialogHandler onClose)
	{
		BuildingUpgradeDialog buildingUpgradeDialog = new GameObject(building.KeyName).AddComponent<BuildingUpgradeDialog>();
		buildingUpgradeDialog.OnCloseHandler += onClose;
		buildingUpgradeDialog.Load(building, upgrade);
		return buildingUpgradeDialog;
	}
	private void Load(Building building, bool upgrade)
	{
		this._building = building;
		base.gameObject.layer = Dialog.LAYER;
		// Every width in the layout comes from 90% of the screen width.
		float width = Help.ScreenSize.x * 0.9f;
		this._back = new GameObject("Back").AddComponent<KSlicedSprite>();
		this._back.transform.parent = base.transform;
		this._back.gameObject.layer = Dialog.LAYER;
		this._back.SortingOrder = 1;
		this._back.Load("Atlases/Gameplay/Gameplay", "DialogBack");
		this._back.SetBorder(0.5f, 0.5f, 0.5f, 0.5f);
		this._panel = new GameObject("Panel").AddComponent<StackPanel>();
		this._panel.transform.parent = this._back.transform;
		this._panel.transform.localPosition = new Vector3(0f, -10f, -0.1f);
		this._panel.Layer = Dialog.LAYER;
		this._panel.SortingOrder = 1;
		this._panel.Margin = 30;
		this._panel.Offset = 50;
		this._panel.ZOffset = -0.02f;
		this._panel.Load();
		this._title = new GameObject("Title").AddComponent<KText>();
		this._title.FontPath = "Fonts/Rodchenko";
		this._title.FontSize = 36;
		this._title.Color = Palette.AlmostBlack;
		this._title.Text = LangLibrary.GetText(this._building.KeyName + ".Title").ToLower();
		this._title.Load();
		this._panel.AddChild(this._title, -1);
		this._icon = new GameObject("Icon").AddComponent<KSprite>();
		this._icon.Load("Atlases/Gameplay/Gameplay", this._building.KeyName + "Upgrade");
		this._panel.AddChild(this._icon, -1);
		this._levelBack = new GameObject("LevelBack").AddComponent<KSlicedSprite>();
		this._levelBack.transform.parent = this._back.transform;
		this._levelBack.Layer = Dialog.LAYER;
		this._levelBack.SortingOrder = 1;
		this._levelBack.Load("Atlases/Gameplay/Gameplay", "DialogHint");
		this._levelBack.SetBorder(0.5f, 0.5f, 0.5f, 0.5f);
		// The level and info boxes fill what the row leaves beside the icon: the width minus the
		// icon width, minus 32 and 80 of margin. Their height is half the icon's height plus 1, so
		// the two stacked boxes span about the icon's height. For example, width 900 and a 200 by
		// 200 icon give boxes of 588 by 101.
		this._levelBack.Size = new Vector2(width - this._icon.Size.x - 32f - 80f, this._icon.Size.y * 0.5f + 1f);
		this._level = new GameObject("Level").AddComponent<SimpleCounter>();
		this._level.transform.parent = this._levelBack.transform;
		this._level.Layer = Dialog.LAYER;
		this._level.SortingOrder = 1;
		// The counter starts 15 units in from the box's left edge.
		this._level.transform.localPosition = new Vector3(15f - this._levelBack.Size.x * 0.5f, 0f, -0.1f);
		this._level.Load(this._building.Level, LangLibrary.GetText("Building.Level"), false);
		this._infoBack = new GameObject("InfoBack").AddComponent<KSlicedSprite>();
		this._infoBack.transform.parent = this._back.transform;
		this._infoBack.Layer = Dialog.LAYER;
		this._infoBack.SortingOrder = 1;
		this._infoBack.Load("Atlases/Gameplay/Gameplay", "DialogHint");
		this._infoBack.SetBorder(0.5f, 0.5f, 0.5f, 0.5f);
		this._infoBack.Size = new Vector2(width - this._icon.Size.x - 32f - 80f, this._icon.Size.y * 0.5f + 1f);
		this._info = new GameObject("Info").AddComponent<BuildingInfo>();
		this._info.transform.parent = this._infoBack.transform;
		this._info.Layer = Dialog.LAYER;
		this._info.SortingOrder = 1;
		this._info.transform.localPosition = new Vector3(15f - this._infoBack.Size.x * 0.5f, 0f, -0.1f);
		int value;
		string profitText;
		// GetInfo returns the parameter shown in the info box, plus its value and the profit text
		// through out arguments. profitText is only used when upgrade is true.
		this._info.Load(this._building.GetInfo(out value, out profitText), value);
		this._hint = new GameObject("Hint").AddComponent<KText>();
		this._hint.MaxWidth = width * 0.85f;
		this._hint.FontPath = "Fonts/MyriadPro";
		this._hint.FontSize = 30;
		this._hint.Color = Palette.SoftGray;
		this._hint.Text = LangLibrary.GetText(this._building.KeyName + ".Hint");
		this._hint.Load();
		this._panel.AddChild(this._hint, -1);
		if (upgrade)
		{
			this._profit = new GameObject("Profit").AddComponent<KText>();
			this._profit.MaxWidth = Help.ScreenSize.x * 0.8f;
			this._profit.FontPath = "Fonts/MyriadPro";
			this._profit.FontSize = 30;
			this._profit.Color = Palette.MoneyGreen;
			this._profit.Text = profitText;
			this._profit.Load();
			this._panel.AddChild(this._profit, -1);
			this._upgradeForMoney = new GameObject("UpgradeForMoney").AddComponent<DialogButton>();
			this._upgradeForMoney.Load(LangLibrary.GetText("Building.Upgrade"), DialogButton.Resource.Money, this._building.UpgradeMoneyCost, null);
			this._upgradeForMoney.OnPressed += this.OnUpgradePressed;
			this._panel.AddChild(this._upgradeForMoney, -1);
			this._upgradeForStars = new GameObject("UpgradeForStars").AddComponent<DialogButton>();
			this._upgradeForStars.Load(LangLibrary.GetText("Building.Upgrade"), DialogButton.Resource.Stars, this._building.UpgradeStarsCost, null);
			// The stars button is widened to the money button's width while keeping the standard
			// button height, so the two buttons match.
			this._upgradeForStars.Size = new Vector2(this._upgradeForMoney.Size.x, DialogButton.SIZE.y);
			// Both upgrade buttons share OnUpgradePressed, so the handler does not know which
			// resource was chosen.
			this._upgradeForStars.OnPressed += this.OnUpgradePressed;
		}
		else
		{
			// In view-only mode the stars field is reused for the OK button, so the later code
			// that moves _upgradeForStars applies to either button.
			this._upgradeForStars = new GameObject("Ok").AddComponent<DialogButton>();
			this._upgradeForStars.Load(LangLibrary.GetText("ok"), DialogButton.Resource.None, -1, Palette.MoneyGreen);
			this._upgradeForStars.DisabledColor = Palette.MoneyGreen;
			this._upgradeForStars.OnPressed += delegate(object sender, EventArgs e)
			{
				this.InvokeClosing(DialogResult.Negative);
			};
		}
		this._panel.AddChild(this._upgradeForStars, -1);
		// The background size and every position below depend on the panel size and the icon
		// placement after Sort, so they must come after it.
		this._panel.Sort();
		this._back.Size = new Vector2(width, this._panel.Size.y + 40f);
		// The icon moves left by half the width minus half its own width, then back right by 16
		// plus a 40 margin. For example, width 900 and a 200 wide icon give (200 - 900) * 0.5 + 56
		// = -294.
		this._icon.transform.Translate((this._icon.Size.x - width) * 0.5f + 16f + 40f, 0f, 0f);
		// The box's left edge meets the icon's right edge. The level box's centre is half a box
		// height above the icon's centre, minus 1, and the info box's centre is half a box height
		// below. As a result, the level box's bottom edge sits 1 unit below the info box's top
		// edge.
		this._levelBack.transform.position = this._icon.transform.position + new Vector3((this._levelBack.Size.x + this._icon.Size.x) * 0.5f, this._levelBack.Size.y * 0.5f - 1f, -0.1f);
		this._infoBack.transform.position = this._icon.transform.position + new Vector3((this._infoBack.Size.x + this._icon.Size.x) * 0.5f, this._infoBack.Size.y * -0.5f, -0.1f);
		this._upgradeForStars.transform.Translate(0f, 20f, 0f);
		if (!upgrade)
		{
			this._hint.transform.Translate(0f, 10f, 0f);
		}
		this._closeButton = new GameObject("CloseButton").AddComponent<KSpriteButton>();
		this._closeButton.transform.parent = this._back.transform;
		this._closeButton.gameObject.layer = Dialog.LAYER;
		this._closeButton.SortingOrder = 1;
		this._closeButton.CollectionPath = "Atlases/Gameplay/Gameplay";
		this._closeButton.NormalSpritePath = "CloseButton";
		this._closeButton.NormalColor = Palette.Gray;
		this._closeButton.Load();
		// The close button's offset subtracts its own size, placing it 25 in from the right edge
		// and 10 down from the panel's top half-height, not the background's.
		this._closeButton.transform.localPosition = new Vector3(width * 0.5f - 25f - this._closeButton.Size.x, this._panel.Size.y * 0.5f - 10f - this._closeButton.Size.y, -0.1f);
		this._closeButton.OnPressed += delegate(object sender, EventArgs e)
		{
			this.OnCloseHandler(this.DefaultCloseAnswer);
		};
	}
	private void OnUpgradePressed(object sender, EventArgs e)
	{
		// Touch stays off until the flip sequence ends. At MAX_LEVEL it is not re-enabled here,
		// because the dialog closes instead.
		Alpha.SceneController.Instance.TouchEnabled = false;
		// The level rises before the cap check, so reaching the maximum closes with Positive at
		// once, without refreshing the view.
		this._building.Level++;
		SoundManager.Instance.PlaySfx("Audio/SFX/sound_construction", true);
		AnalyticsHelper.Instance.LogBuildingUpgradeEvent(this._building);
		if (this._building.Level >= Building.MAX_LEVEL)
		{
			this.InvokeClosing(DialogResult.Positive);
		}
		else
		{
			this.UpdateView(delegate()
			{
				Alpha.SceneController.Instance.TouchEnabled = true;
			});
		}
	}
	/// <summary>
	/// UpdateView is reached only from OnUpgradePressed, which only the upgrade-mode buttons call,
	/// so _profit and _upgradeForMoney exist here.
	/// </summary>
	private void UpdateView(Action callback)
	{
		string profitText;
		int value;
		BuildingParam buildingParam = this._building.GetInfo(out value, out profitText);
		float delay = 0f;
		// Each flip starts 0.1 later than the one before (0.1, 0.2, 0.3, 0.4 and 0.5). Each
		// content change is handed to its flip, and only the last flip, on the level box, is given
		// callback to restore touch.
		Animations.HorizontalFlip(this._upgradeForMoney, delay += 0.1f, delegate
		{
			this._upgradeForMoney.UpdateCost(this._building.UpgradeMoneyCost);
		}, null);
		Animations.HorizontalFlip(this._upgradeForStars, delay += 0.1f, delegate
		{
			this._upgradeForStars.UpdateCost(this._building.UpgradeStarsCost);
			// Resizing again after the cost changes keeps the stars button as wide as the money
			// button.
			this._upgradeForStars.Size = new Vector2(this._upgradeForMoney.Size.x, DialogButton.SIZE.y);
		}, null);
		Animations.HorizontalFlip(this._profit, delay += 0.1f, delegate
		{
			this._profit.Text = profitText;
		}, null);
		Animations.HorizontalFlip(this._infoBack, delay += 0.1f, delegate
		{
			this._info.UpdateView(buildingParam, value);
		}, null);
		Animations.HorizontalFlip(this._levelBack, delay += 0.1f, delegate
		{
			this._level.UpdateCounter(this._building.Level);
		}, callback);
	}
	private KSlicedSprite _back;
	private StackPanel _panel;
	private KText _title;
	private KSprite _icon;
	private KSlicedSprite _levelBack;
	private SimpleCounter _level;
	private KSlicedSprite _infoBack;
	private BuildingInfo _info;
	private KText _hint;
	private KText _profit;
	private DialogButton _upgradeForMoney;
	private DialogButton _upgradeForStars;
	private KSpriteButton _closeButton;
	private Building _building;
}
