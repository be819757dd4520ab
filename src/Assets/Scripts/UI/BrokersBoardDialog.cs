/*
 * Builds the broker upgrade dialog on a fixed 560 by 560 sliced background. It holds a title with
 * an icon, an inner panel that compares the current level's income and capacity with the next
 * level's, a red circle with the current level number, an upgrade button priced at the current
 * level's upgrade cost, and a close button. Show creates the game object, calls Load and then adds
 * the optional close handler. Both buttons report through OnCloseHandler. Size is read from the
 * background sprite, so it is only valid after Load has created it.
 */
using System;
using UnityEngine;

public class BrokersBoardDialog : BaseAnimationDialog
{
	public override Vector2 Size
	{
		get
		{
			return this._back.Size;
		}
	}
	public static BrokersBoardDialog Show(BrokersBoard.Level current, BrokersBoard.Level next, DialogHandler onClose)
	{
		BrokersBoardDialog brokersBoardDialog = new GameObject("UpgradeBrokersBoard").AddComponent<BrokersBoardDialog>();
		brokersBoardDialog.Load(current, next);
		// A null onClose is skipped rather than added to the event.
		if (onClose != null)
		{
			brokersBoardDialog.OnCloseHandler += onClose;
		}
		return brokersBoardDialog;
	}
	private void Load(BrokersBoard.Level current, BrokersBoard.Level next)
	{
		base.gameObject.layer = Dialog.LAYER;
		this._back = new GameObject("Back").AddComponent<KSlicedSprite>();
		this._back.transform.parent = base.transform;
		this._back.transform.localPosition = new Vector3(0f, 0f, 0f);
		this._back.gameObject.layer = Dialog.LAYER;
		this._back.Load("Atlases/Gameplay/Gameplay", "DialogBack");
		this._back.SetBorder(0.5f, 0.5f, 0.5f, 0.5f);
		this._back.Size = new Vector2(560f, 560f);
		this._title = new GameObject("Title").AddComponent<KText>();
		this._title.transform.parent = this._back.transform;
		// This sets world position, not local position, so the title is placed at y 172 in world
		// space, while the other children use offsets local to their parents.
		this._title.transform.position = new Vector3(0f, 172f, -1f);
		this._title.Layer = Dialog.LAYER;
		this._title.FontPath = "Fonts/Rodchenko";
		this._title.FontSize = 26;
		this._title.Color = Palette.AlmostBlack;
		// The circle shows BrokerLevel + 1 and the title names BrokerLevel + 2. For example,
		// BrokerLevel 0 shows 1 in the circle and 2 in the title.
		this._title.Text = string.Format("{0} {1}", LangLibrary.GetText("Broker.UpgradeTitle"), Alpha.Player.RealPlayer.BrokerLevel + 2);
		this._title.Load();
		KSprite titleIcon = new GameObject("TitleIcon").AddComponent<KSprite>();
		titleIcon.transform.parent = this._title.transform.parent;
		titleIcon.Layer = this._title.Layer;
		titleIcon.Load("Atlases/Gameplay/Gameplay", "BrokerUpgrade");
		// The icon goes to the left of the title by half the title's width plus a 10 unit gap, and
		// 6 units up. The title is then shifted right by half the icon's width plus 10, so the
		// pair is centred together. For example, a 200 wide title and a 40 wide icon put the icon
		// at x -110 from the title's starting point and move the title to +30.
		Vector3 titleIconPosition = this._title.transform.localPosition + new Vector3(this._title.Size.x * -0.5f - 10f, 6f, 0f);
		// Z is set on its own here instead of taking the title's z.
		titleIconPosition.z = -0.1f;
		titleIcon.transform.localPosition = titleIconPosition;
		this._title.transform.Translate(titleIcon.Size.x * 0.5f + 10f, 0f, 0f);
		this._innerBack = new GameObject("InnerBack").AddComponent<KSlicedSprite>();
		this._innerBack.transform.parent = this._back.transform;
		this._innerBack.transform.localPosition = new Vector3(0f, 18f, -0.01f);
		this._innerBack.gameObject.layer = Dialog.LAYER;
		this._innerBack.Load("Atlases/Gameplay/Gameplay", "BrokerUpgradeBack");
		this._innerBack.SetBorder(0.5f, 0.5f, 0.5f, 0.5f);
		this._innerBack.Size = new Vector2(475f, 140f);
		this._circle = new GameObject("LevelBack").AddComponent<KSprite>();
		this._circle.transform.parent = this._innerBack.transform;
		this._circle.Layer = Dialog.LAYER;
		this._circle.transform.localPosition = new Vector3(0f, 70f, -0.01f);
		this._circle.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
		this._circle.Color = Palette.Red;
		this._circle.Load("Atlases/Gameplay/Gameplay", "Round");
		this._currentLvl = new GameObject("Text").AddComponent<KText>();
		this._currentLvl.transform.parent = this._circle.transform;
		this._currentLvl.transform.localPosition = new Vector3(0f, -3f, -1f);
		this._currentLvl.Layer = Dialog.LAYER;
		this._currentLvl.FontPath = "Fonts/Rodchenko";
		this._currentLvl.FontSize = 30;
		this._currentLvl.Color = Color.white;
		this._currentLvl.Text = (Alpha.Player.RealPlayer.BrokerLevel + 1).ToString();
		this._currentLvl.Load();
		this._stats = new GameObject("Stats").AddComponent<KText>();
		this._stats.transform.parent = this._innerBack.transform;
		this._stats.Layer = Dialog.LAYER;
		// The current column starts at x -217 and the next-level column at x 90, both
		// left-aligned, so their left edges stay fixed whatever the text length.
		this._stats.transform.localPosition = new Vector3(-217f, -10f, -2f);
		this._stats.FontPath = "Fonts/MyriadPro";
		this._stats.FontSize = 27;
		// The current values fill a localized format string, while the next values are written as
		// bare numbers on two lines.
		this._stats.Text = string.Format(LangLibrary.GetText("Broker.Stats"), current.Income, Help.FormatMoney(current.Capacity));
		this._stats.Color = Palette.AlmostBlack;
		this._stats.HorizontalAlignment = TextLabel.HorizontalAlignment.Left;
		this._stats.Load();
		this._nextStats = new GameObject("NewStats").AddComponent<KText>();
		this._nextStats.transform.parent = this._innerBack.transform;
		this._nextStats.Layer = Dialog.LAYER;
		this._nextStats.transform.localPosition = new Vector3(90f, -10f, -2f);
		this._nextStats.FontPath = "Fonts/MyriadPro";
		this._nextStats.FontSize = 27;
		this._nextStats.Text = string.Format("{0}\n{1}", next.Income, Help.FormatMoney(next.Capacity));
		this._nextStats.Color = Palette.MoneyGreen;
		this._nextStats.HorizontalAlignment = TextLabel.HorizontalAlignment.Left;
		this._nextStats.Load();
		KSprite incomeIcon = new GameObject("IncomeIcon").AddComponent<KSprite>();
		incomeIcon.transform.parent = this._nextStats.transform.parent;
		// The income icon sits 15 left of and 15 above the next-stats origin. The capacity icon
		// below reuses the same sprite 32 units lower.
		Vector3 incomeIconPosition = this._nextStats.transform.localPosition + new Vector3(-15f, 15f, 0f);
		incomeIconPosition.z = -0.1f;
		incomeIcon.transform.localPosition = incomeIconPosition;
		incomeIcon.Layer = this._nextStats.Layer;
		incomeIcon.Load("Atlases/Gameplay/Gameplay", "BrokerUpgradeParameter");
		KSprite capacityIcon = new GameObject("CaracityIcon").AddComponent<KSprite>();
		capacityIcon.transform.parent = incomeIcon.transform.parent;
		capacityIcon.transform.localPosition = incomeIcon.transform.localPosition + new Vector3(0f, -32f, 0f);
		capacityIcon.Layer = incomeIcon.Layer;
		capacityIcon.Load("Atlases/Gameplay/Gameplay", "BrokerUpgradeParameter");
		this._upgradeButton = new GameObject("Yes").AddComponent<DialogButton>();
		this._upgradeButton.transform.parent = this._back.transform;
		this._upgradeButton.Layer = Dialog.LAYER;
		this._upgradeButton.transform.localPosition = new Vector3(0f, -142f, -0.01f);
		this._upgradeButton.OnPressed += delegate(object sender, EventArgs e)
		{
			// The dialog does not spend money or change the level itself; it only reports Positive
			// to the close handler.
			this.OnCloseHandler(DialogResult.Positive);
		};
		// The label is empty, and the button carries the Money resource with current.Upgrade as
		// its cost.
		this._upgradeButton.Load(string.Empty, DialogButton.Resource.Money, current.Upgrade, null);
		this._closeButton = new GameObject("CloseButton").AddComponent<KSpriteButton>();
		this._closeButton.transform.parent = this._back.transform;
		this._closeButton.transform.localPosition = new Vector3(226f, 222f, -0.01f);
		this._closeButton.gameObject.layer = Dialog.LAYER;
		this._closeButton.CollectionPath = "Atlases/Gameplay/Gameplay";
		this._closeButton.NormalSpritePath = "CloseButton";
		this._closeButton.NormalColor = Palette.Gray;
		this._closeButton.Load();
		this._closeButton.OnPressed += delegate(object sender, EventArgs e)
		{
			// The close button reports DefaultCloseAnswer rather than a fixed result.
			this.OnCloseHandler(this.DefaultCloseAnswer);
		};
	}
	public const int TOP_BOTTON_MARGIN = 20;
	public const int LEFT_RIGHT_MARGIN = 16;
	private KSlicedSprite _back;
	private KSlicedSprite _innerBack;
	private KText _title;
	private KSprite _circle;
	private KText _currentLvl;
	private KText _stats;
	private KText _nextStats;
	private DialogButton _upgradeButton;
	private KSpriteButton _closeButton;
}
