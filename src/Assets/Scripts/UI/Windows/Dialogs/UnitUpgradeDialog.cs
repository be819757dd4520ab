/*
 * Builds and animates a card upgrade dialog. Show creates the component, and Load assembles a
 * sprite hierarchy under a back panel: art, cost, attack, health and rank boxes, a stacked content
 * column (name, ability texts, progress bar, buttons), spinning rays and a close button, all sized
 * from the content height. An upgrade arrives either through the upgrade buttons (UpgradeUnit) or
 * through AddCardCopy, which adds one collected copy and levels the card once the copies reach its
 * level. Both paths end in OnUpgrade, which chains the rank swap, the stat and button flips and
 * UpgradePreviewCard. That last step pushes the new level to the card view once, even when the
 * dialog is destroyed before the animation ends.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Alpha;

public class UnitUpgradeDialog : CardFlippableDialog
{
	/// <summary>
	/// Serves as the font size of the cost, attack and health numbers, and also as the angle step
	/// in degrees between the eight rays (8 × 45 = 360).
	/// </summary>
	private const int PARAMS_TEXT = 45;
	private readonly Vector2 PARAMS_SIZE = new Vector2(91, 55);
	private const float PARAMS_OFFSET = 185;
	/// <summary>
	/// Has two roles: the amount subtracted from colour channels to darken the progress bar fill,
	/// and the delay in seconds between staggered flip and fade animations.
	/// </summary>
	private const float ANIMATION_SHIFT = 0.2f;

	/// <summary>
	/// CardData is a value type (it is used as CardData?), so this is the dialog's own copy; level
	/// and copy changes made to it reach the card view only through UpgradePreviewCard.
	/// </summary>
	private CardData _card;

	private KSlicedSprite _back;

	/// <summary>
	/// Parents every ray, so one rotation action on it spins all eight together.
	/// </summary>
	private GameObject _raysRoot;
	private ActionTransformTarget _raysTarget;
	private GameObject _confetti;
	private KSprite[] _rays;

	private KSprite _art;
	private KSlicedSprite _costBack;
	private KText _cost;
	private KSlicedSprite _atkBack;
	private KSprite _atkIcon;
	private KText _atk;
	private KSlicedSprite _hpBack;
	private KSprite _hpIcon;
	private KText _hp;

	private KSprite _rankBack;
	private KSprite _rank;

	private KSlicedSprite _contentBack;
	private StackPanel _content;
	private KText _header;
	private KText[] _abilities;
	private KText _maxLevel;
	private KProgressBar _progress;
	private KSprite _nextRank;
	/// <summary>
	/// One icon per collected copy, lined up left of the progress bar; OnUpgrade fades them out and
	/// removes them from this list.
	/// </summary>
	private List<KSprite> _tokens;

	private KSpriteButton _buyAllButton;
	private DialogButton _upgradeForStars;
	/// <summary>
	/// Holds the money upgrade button, or the OK button after LoadOkButton ran, so layout and
	/// RemoveUpgradeButtonsAndLoadOk treat it as the bottom button in either case.
	/// </summary>
	private DialogButton _upgradeForMoney;

	private KSpriteButton _closeButton;

	/// <summary>
	/// Set by OnUpgrade and cleared by UpgradePreviewCard, so the card view is updated once per
	/// upgrade, whether the animation finishes or the dialog is destroyed first.
	/// </summary>
	private bool _upgradeStarted;

	/// <summary>
	/// Prices the copies still missing for the current level: Level 3 with Collected 1 costs 2 ×
	/// CARD_UPGRADE_STARS_COST.
	/// </summary>
	int CalculateStarsCost
	{
		get { return GameConst.CARD_UPGRADE_STARS_COST * (_card.Level - _card.Collected); }
	}

	/// <summary>
	/// Same missing-copy count as the stars cost, priced in money.
	/// </summary>
	int CalculateMoneyCost
	{
		get { return GameConst.CARD_UPGRADE_MONEY_COST * (_card.Level - _card.Collected); }
	}

	/// <summary>
	/// Names the object after the card type and assigns the fly-in and fly-out sounds before
	/// building the content; viewMode swaps the upgrade buttons for an OK button.
	/// </summary>
	public static UnitUpgradeDialog Show(CardView card, CarrouselMenu list = null, bool viewMode = false)
	{
		var dialog = new GameObject(card.Card.Data.Type.ToString()).AddComponent<UnitUpgradeDialog>();
		dialog.OpenSfx = Resources.Load<AudioClip>("Audio/SFX/card_upgrade_flyin");
		dialog._closeSfx = Resources.Load<AudioClip>("Audio/SFX/card_upgrade_flyout");
		dialog.Load(card, list, viewMode);
		return dialog;
	}

	void Load(CardView cardView, CarrouselMenu list, bool viewMode)
	{
		Load(cardView, list);
		
		_card = cardView.Card.Data;
		// Level is 1-based: every stat array is indexed with level - 1, and HP.Length is treated
		// as the maximum level.
		var level = cardView.Level;

		// load back
		{
			_back = new GameObject("Back").AddComponent<KSlicedSprite>();
			_back.gameObject.layer = Dialog.LAYER;
			_back.transform.parent = transform;

			_back.Load("Atlases/Gameplay/Gameplay", "DialogBack");
			_back.SetBorder(0.5f, 0.5f, 0.5f, 0.5f);
		}

		// load art
		{
			_art = new GameObject("Art").AddComponent<KSprite>();
			_art.gameObject.layer = Dialog.LAYER;
			_art.transform.parent = _back.transform;
			_art.Load("Atlases/CardsBig/CardsBig", _card.Type.ToString());
		}

		// load cost
		{
			_costBack = new GameObject("Cost").AddComponent<KSlicedSprite>();
			_costBack.gameObject.layer = Dialog.LAYER;
			_costBack.transform.parent = _back.transform;
			_costBack.Color = Palette.MoneyGreen;
			_costBack.Load("Atlases/Cards/Cards", "Rect");
			_costBack.Size = PARAMS_SIZE;

			_cost = new GameObject("Text").AddComponent<KText>();
			_cost.gameObject.layer = Dialog.LAYER;
			_cost.transform.parent = _costBack.transform;
			_cost.transform.localPosition = new Vector3(0, -3, -4);
			_cost.FontPath = "Fonts/Rodchenko";
			_cost.FontSize = PARAMS_TEXT;
			_cost.Color = Palette.AlmostBlack;
			_cost.Text = _card.Cost.ToString() + "X";
			_cost.Load();
		}

		// load content back
		{
			_contentBack = new GameObject("ContentBack").AddComponent<KSlicedSprite>();
			_contentBack.gameObject.layer = Dialog.LAYER;
			_contentBack.transform.parent = _back.transform;
			_contentBack.Load("Atlases/Gameplay/Gameplay", "DialogHint");
			_contentBack.SetBorder(0.5f, 0.5f, 0.5f, 0.5f);
		}

		// load content
		{
			_content = new GameObject("Content").AddComponent<StackPanel>();
			_content.gameObject.layer = Dialog.LAYER;
			_content.transform.parent = _contentBack.transform;
			_content.transform.localPosition = new Vector3(0, DialogButton.SIZE.y * -0.5f, -2);
			_content.Offset = 35;
			_content.Load();
		}

		// load header
		{
			_header = new GameObject("Title").AddComponent<KText>();
			_header.FontPath = "Fonts/Rodchenko";
			_header.FontSize = 36;
			_header.Color = Palette.AlmostBlack;
			_header.Text = LangLibrary.GetText("Card." + _card.Type.ToString());
			_header.Load();
			_content.AddChild(_header);
		}

		// loading abilities
		{
			// Cards without abilities get no ability texts; OnUpgrade loops over the same
			// Abilities array, so the indices of _abilities and Abilities line up.
			if (_card.Abilities != null && _card.Abilities.Length > 0)
			{
				_abilities = new KText[_card.Abilities.Length];

				for (var i = 0; i < _card.Abilities.Length; i++)
				{
					var ability = _card.Abilities[i];

					_abilities[i] = new GameObject(i.ToString()).AddComponent<KText>();
					_abilities[i].FontPath = "Fonts/MyriadPro";
					_abilities[i].FontSize = 26;
					_abilities[i].Color = Palette.AlmostBlack;
					_abilities[i].MaxWidth = Help.ScreenSize.x * 0.65f;
					// Summoning abilities format their localized text with the summoned token's HP
					// and ATK at this card's level; every other ability uses the text unchanged.
					CardData? meta = null;

					switch (ability)
					{
						case Ability.BombSummon:
							meta = CardsLibrary.Cards[(int) Card.Type.BombToken];
							break;
						case Ability.SoldierSummon:
							meta = CardsLibrary.Cards[(int) Card.Type.SoldierToken];
							break;
						case Ability.ReleaseBikers:
							meta = CardsLibrary.Cards[(int) Card.Type.BikerToken];
							break;
						case Ability.ReleaseLikes:
							meta = CardsLibrary.Cards[(int) Card.Type.LikeToken];
							break;
					}
					
					if (meta == null)
					{
						_abilities[i].Text = LangLibrary.GetText("Ability." + ability.ToString());
					}
					else
					{
						_abilities[i].Text = string.Format(LangLibrary.GetText("Ability." + ability.ToString()), meta.Value.HP[level - 1], meta.Value.ATK[level - 1]);
					}
					

					_abilities[i].Load();

					_content.AddChild(_abilities[i]);

					// Only these six abilities get a large icon, placed near the left screen edge
					// relative to their text.
					if (ability == Ability.Area || ability == Ability.DoubleTurn || ability == Ability.Shot
						|| ability == Ability.Haste || ability == Ability.Stealth || ability == Ability.Shield)
					{
						var abilityIcon = new GameObject(ability.ToString()).AddComponent<KSprite>();
						abilityIcon.transform.parent = _abilities[i].transform;
						abilityIcon.transform.localPosition = new Vector3(-Help.ScreenCenter.x + 72, 0, 1);
						abilityIcon.Layer = Dialog.LAYER;
						abilityIcon.Load("Atlases/Cards/Cards", ability + "Big");
					}						
				}
			}
		}

		// load atk back
		{
			_atkBack = new GameObject("ATK").AddComponent<KSlicedSprite>();
			_atkBack.gameObject.layer = Dialog.LAYER;
			_atkBack.transform.parent = _back.transform;
			_atkBack.Color = Palette.PlagueGreen;
			_atkBack.Load("Atlases/Cards/Cards", "Rect");
			_atkBack.Size = PARAMS_SIZE;
		}

		// loading atk
		{
			_atk = new GameObject("Text").AddComponent<KText>();
			_atk.gameObject.layer = Dialog.LAYER;
			_atk.transform.parent = _atkBack.transform;
			_atk.transform.localPosition = new Vector3(0, -3, -4);
			_atk.FontPath = "Fonts/Rodchenko";
			_atk.FontSize = PARAMS_TEXT;
			_atk.Color = Color.white;
			_atk.Text = _card.ATK[level - 1].ToString();
			_atk.Load();
		}

		// loading atk icon
		{
			_atkIcon = new GameObject("Icon").AddComponent<KSprite>();
			_atkIcon.gameObject.layer = Dialog.LAYER;
			_atkIcon.transform.parent = _atkBack.transform;
			_atkIcon.transform.localPosition = new Vector3(0, 0, -0.1f);
			_atkIcon.Load("Atlases/Cards/Cards", "CardBigATK");

			// The text moves right by half the icon width and the icon moves left by half the text
			// width, each plus 2, so the pair sits side by side around the box centre with a
			// 4-unit gap.
			_atk.transform.Translate(_atkIcon.Size.x * 0.5f + 2, 0, 0);
			_atkIcon.transform.Translate(_atk.Size.x * -0.5f - 2, 0, 0);
		}

		// load hp back
		{
			_hpBack = new GameObject("HP").AddComponent<KSlicedSprite>();
			_hpBack.gameObject.layer = Dialog.LAYER;
			_hpBack.transform.parent = _back.transform;
			_hpBack.Color = Palette.Red;
			_hpBack.Load("Atlases/Cards/Cards", "Rect");
			_hpBack.Size = PARAMS_SIZE;
		}

		// loading hp
		{
			_hp = new GameObject("Text").AddComponent<KText>();
			_hp.gameObject.layer = Dialog.LAYER;
			_hp.transform.parent = _hpBack.transform;
			_hp.transform.localPosition = new Vector3(0, -3, -4);
			_hp.FontPath = "Fonts/Rodchenko";
			_hp.FontSize = PARAMS_TEXT;
			_hp.Color = Color.white;
			_hp.Text = _card.HP[level - 1].ToString();
			_hp.Load();
		}

		// loading hp icon
		{
			_hpIcon = new GameObject("Icon").AddComponent<KSprite>();
			_hpIcon.gameObject.layer = Dialog.LAYER;
			_hpIcon.transform.parent = _hpBack.transform;
			_hpIcon.transform.localPosition = new Vector3(0, 0, -0.1f);
			_hpIcon.Load("Atlases/Cards/Cards", "CardBigHP");

			_hp.transform.Translate(_hpIcon.Size.x * 0.5f + 2, 0, 0);
			_hpIcon.transform.Translate(_hp.Size.x * -0.5f - 2, 0, 0);
		}

		// load rank back
		{
			_rankBack = new GameObject("Rank").AddComponent<KSprite>();
			_rankBack.gameObject.layer = Dialog.LAYER;
			_rankBack.transform.parent = _back.transform;
			_rankBack.Load("Atlases/Cards/Cards", "RankBack");
		}

		// load rank
		{
			_rank = new GameObject("Rank").AddComponent<KSprite>();
			_rank.gameObject.layer = Dialog.LAYER;
			_rank.transform.parent = _rankBack.transform;
			_rank.Load("Atlases/Cards/Cards", "BigLevel" + level);
			_rank.transform.localPosition = new Vector3(0, 0, -0.1f);
		}

		// loading rank progress
		if (level < _card.HP.Length)
		{
			// The progress bar, next-rank marker, buttons and tokens exist only below the maximum
			// level (HP.Length).
			_progress = new GameObject("Fill").AddComponent<KProgressBar>();
			// Levels 1 to 3 use green and level 4 and up use blue; the fill uses the same colour
			// darkened by ANIMATION_SHIFT.
			_progress.Color = level < 4 ? Palette.RankGreen : Palette.RankBlue;
			_progress.Load("Atlases/Cards/Cards", "CardProgress");
			_progress.BarColor = level < 4
				? new Color(Palette.RankGreen.r - ANIMATION_SHIFT, Palette.RankGreen.g - ANIMATION_SHIFT, Palette.RankGreen.b)
				: new Color(Palette.RankBlue.r - ANIMATION_SHIFT, Palette.RankBlue.g - ANIMATION_SHIFT, Palette.RankBlue.b - ANIMATION_SHIFT);
			// Fraction of copies collected toward the next level, e.g. 1 copy at level 3 gives
			// 0.33.
			_progress.Value = (float)_card.Collected / (float)level;
			
			_content.AddChild(_progress);

			_nextRank = new GameObject("NextRank").AddComponent<KSprite>();
			_nextRank.gameObject.layer = Dialog.LAYER;
			_nextRank.transform.parent = _progress.transform;
			_nextRank.Load("Atlases/Cards/Cards", "BigLevel" + (level + 1));
			// Places the next-rank sprite at the bar's right end, overlapping the bar by 18 units.
			_nextRank.transform.localPosition = new Vector3((_progress.Size.x + _nextRank.Size.x) * 0.5f - 18, 0, -0.15f);

			// In view mode no upgrade buttons are created, and _upgradeForMoney becomes an OK
			// button that only closes the dialog.
			if (!viewMode)
			{
				LoadUpgradeButtons();
				_content.AddChild(_upgradeForStars);
			}
			else
			{
				LoadOkButton();
				_content.AddChild(_progress);
			}

			_content.AddChild(_upgradeForMoney);
			_content.Sort();

			if (_upgradeForStars != null)
			{
				_progress.transform.Translate(0, -15, 1);
				_upgradeForStars.transform.Translate(0, -15, 0);
			}

			// loading tokens
			{
				_tokens = new List<KSprite>();
				for (var i = 0; i < _card.Collected; i++)
				{
					var token = new GameObject("icon" + i).AddComponent<KSprite>();
					token.transform.parent = _progress.transform;
					// Each token steps 15 units further left, with z 0.1 lower per token, e.g. i =
					// 2 sits at x = -width/2 - 40, z = -0.4.
					token.transform.localPosition = new Vector3(_progress.Size.x * -0.5f - 10 - 15 * i, 0, -0.1f*(i+2));
					token.Layer = Dialog.LAYER;
					token.Load("Atlases/Gameplay/Gameplay", "CardIcon");
					_tokens.Add(token);
				}
			}
		}
		else
		{
			// At maximum level the column shows the max-level label and an OK button instead of
			// progress and upgrade controls.
			LoadMaxLvlLabel();

			_content.AddChild(_maxLevel);
			_content.AddChild(_maxLevel);
			LoadOkButton();
			_content.AddChild(_upgradeForMoney);

			_content.Sort();
		}
		
		// layout content
		{
			_header.transform.Translate(0, 0, -2);
			_upgradeForMoney.transform.Translate(0, 0, 1.9f);

			// The content background is 78% of screen width, and its height follows the sorted
			// content.
			_contentBack.Size = new Vector2(Help.ScreenSize.x * 0.78f, _content.Size.y);
		}

		// load card rays
		{	
			_raysRoot = new GameObject("Rays");
			_raysRoot.transform.parent = _back.transform;

			_rays = new KSprite[8];

			for (var i = 0; i < 8; i++)
			{
				_rays[i] = new GameObject(i.ToString()).AddComponent<KSprite>();
				_rays[i].gameObject.layer = Dialog.LAYER;
				_rays[i].transform.parent = _raysRoot.transform;
				_rays[i].transform.Rotate(0, 0, PARAMS_TEXT * i);
				// Factions without a case here keep the sprite's default colour.
				switch ((CardFaction)_card.Faction)
				{
					case CardFaction.Pig:
						_rays[i].Color = new Color(192f / 255f, 206f / 255f, 253f / 255f);
						break;
					case CardFaction.Karma:
						_rays[i].Color = new Color(141f / 255f, 219f / 255f, 110f / 255f);
						break;
					case CardFaction.Mistery:
						_rays[i].Color = new Color(190f / 255f, 231f / 255f, 101f / 255f);
						break;
					case CardFaction.Idol:
						_rays[i].Color = new Color(213f / 255f, 183f / 255f, 224f / 255f);
						break;
					case CardFaction.Hive:
						_rays[i].Color = new Color(188f / 255f, 232f / 255f, 226f / 255f);
						break;
					case CardFaction.Screech:
						_rays[i].Color = new Color(252f / 255f, 244f / 255f, 221f / 255f);
						break;
				}	
				_rays[i].Load("Atlases/Cards/Cards", "Ray");
				_rays[i].transform.localPosition = new Vector3(0, 0, 0);
			}

			_raysRoot.transform.localPosition = new Vector3(0, _rays[0].Size.y * 0.5f, -0.1f);
		}

		// layout back and rest
		{
			// The back is 90% of screen width and 463 units taller than the content box, which
			// leaves the upper area for the art and stats.
			_back.Size = new Vector2(Help.ScreenSize.x * 0.9f, _contentBack.Size.y + 463);

			// Puts the content box's bottom edge one button height above the back's bottom edge,
			// and size is the box's top edge: back 1000, box 400 and button 100 give centre -200
			// and top 0.
			_contentBack.transform.localPosition = new Vector3(0, (_contentBack.Size.y - _back.Size.y) * 0.5f + DialogButton.SIZE.y, -0.5f);
			var size = _contentBack.Size.y + _back.Size.y * -0.5f + DialogButton.SIZE.y;

			// The art is centred on the content box's top edge, and the attack and health boxes
			// sit half their height above it.
			_art.transform.localPosition = new Vector3(0, size, -0.2f);
			if (_costBack != null)
			{
				_costBack.transform.localPosition = new Vector3(-PARAMS_OFFSET, _back.Size.y * 0.5f - 90, -0.3f);
			}
			_atkBack.transform.localPosition = new Vector3(-PARAMS_OFFSET, size + PARAMS_SIZE.y * 0.5f, -0.3f);
			_hpBack.transform.localPosition = new Vector3(PARAMS_OFFSET, size + PARAMS_SIZE.y * 0.5f, -0.3f);
			// The rank badge sits 60 units below the cost box.
			_rankBack.transform.localPosition = _costBack.transform.localPosition + new Vector3(0, -60, 0);
		}

		// load close button
		{
			_closeButton = new GameObject("CloseButton").AddComponent<KSpriteButton>();
			_closeButton.transform.parent = _back.transform;
			_closeButton.gameObject.layer = Dialog.LAYER;
			_closeButton.CollectionPath = "Atlases/Gameplay/Gameplay";
			_closeButton.NormalSpritePath = "CloseButton";
			_closeButton.NormalColor = Palette.Gray;
			_closeButton.Load();
			// Top-right corner, inset 25 units plus the button's own size.
			_closeButton.transform.localPosition = new Vector3(_back.Size.x * 0.5f - 25 - _closeButton.Size.x, (_back.Size.y * 0.5f - 25 - _closeButton.Size.y), -0.1f);
			_closeButton.OnPressed += delegate { OnCloseHandler(DefaultCloseAnswer); };
		}
	}

	/// <summary>
	/// Creates the label without a layer or parent; callers set both.
	/// </summary>
	void LoadMaxLvlLabel()
	{
		_maxLevel = new GameObject("MaxLevel").AddComponent<KText>();
		_maxLevel.FontPath = "Fonts/Rodchenko";
		_maxLevel.FontSize = 30;
		_maxLevel.Color = Palette.MoneyGreen;
		_maxLevel.Text = LangLibrary.GetText("Card.MaxLvl");
		_maxLevel.Load();
	}

	/// <summary>
	/// Both buttons call UpgradeUnit; the stars button reads Unlock while the card is locked.
	/// </summary>
	void LoadUpgradeButtons()
	{
		_upgradeForStars = new GameObject("UpgradeForStars").AddComponent<DialogButton>();
		{
			var button = _upgradeForStars;

			button.Load(LangLibrary.GetText(_card.Locked ? "Unit.Unlock" : "Unit.Upgrade"), DialogButton.Resource.Stars, CalculateStarsCost);
			button.Size = new Vector2(380, button.Size.y);
			button.DisabledColor = Palette.ButtonsBlue;

			button.ClickSfx = SoundManager.Instance.GetClip("Audio/SFX/unit_upgrade");

			button.OnPressed += UpgradeUnit;
		}

		_upgradeForMoney = new GameObject("UpgradeForMoney").AddComponent<DialogButton>();
		{
			var button = _upgradeForMoney;

			button.Load(string.Empty, DialogButton.Resource.Money, CalculateMoneyCost);
			button.Size = new Vector2(380, button.Size.y);
			
			button.DisabledColor = Palette.MoneyGreen;
			button.ClickSfx = SoundManager.Instance.GetClip("Audio/SFX/unit_upgrade");

			button.OnPressed += UpgradeUnit;
		}
	}

	/// <summary>
	/// Disables both buttons so another press cannot start a second upgrade mid-animation;
	/// OnUpgrade re-enables them after their flip, or replaces them at max level. The level is then
	/// raised directly and partial copies are dropped.
	/// </summary>
	void UpgradeUnit(object sender, System.EventArgs e)
	{
		_upgradeForStars.State = KButton.States.Disabled;
		_upgradeForMoney.State = KButton.States.Disabled;
		
		_card.Level++;
		_card.Collected = 0;

		OnUpgrade();
	}

	/// <summary>
	/// Overwrites whatever _upgradeForMoney held, with no layer or parent set; callers add it to
	/// the content or position it themselves.
	/// </summary>
	void LoadOkButton()
	{
		_upgradeForMoney = new GameObject("Ok").AddComponent<DialogButton>();
		_upgradeForMoney.Load(LangLibrary.GetText("ok"), DialogButton.Resource.None, -1, Palette.MoneyGreen);
		_upgradeForMoney.DisabledColor = Palette.MoneyGreen;
		_upgradeForMoney.OnPressed += OnOk;
	}

	/// <summary>
	/// Adds one copy with animation and does nothing at max level; a card at level 0 is unlocked
	/// with a banner, spinning rays and confetti instead of getting a token.
	/// </summary>
	public void AddCardCopy()
	{
		if (_card.Level >= _card.HP.Length)
		{
			return;
		}

		if (_card.Level == 0)
		{
			_card.Unlock();

			var back = new GameObject("NewCard").AddComponent<KSlicedSprite>();
			back.Layer = Dialog.LAYER;
			back.transform.parent = transform;
			back.transform.localPosition = new Vector3(0, _back.Size.y * 0.5f + 20, -2);
			back.Color = Palette.Red;
			back.Load("Atlases/Gameplay/Gameplay", "Rect");
			back.SetBorder(0.5f, 0.5f, 0.5f, 0.5f);

			KText text = new GameObject("Text").AddComponent<KText>();
			text.Layer = Dialog.LAYER;
			text.transform.parent = back.transform;
			text.transform.localPosition = new Vector3(0, -3, -0.1f);
			text.FontPath = "Fonts/Rodchenko";
			text.FontSize = 46;
			text.Color = Color.white;
			text.Text = LangLibrary.GetText("Cards.NewCard");
			text.Load();

			back.Size = new Vector2(Mathf.Max(text.Size.x + 60, 350), text.Size.y + 50);

			// The banner starts with zero height and scales to full size in 0.7 s; confetti spawns
			// then and is moved 25 units along z half a second later (OnDestroy makes the same
			// move if that step never ran).
			back.transform.localScale = new Vector3(1, 0, 1);
			_raysTarget = new ActionTransformTarget(_raysRoot.transform, runOnce: true);
			// The rays turn -90° every 1.5 s until OnDestroy stops them.
			_raysTarget.RunAction(new ActionRepeatForever(new ActionRotateBy(new Vector3(0, 0, -90), 1.5f)));
			back.RunAction(new ActionSequence(
				new ActionEaseExponentialOut(new ActionScaleTo(1f, 0.7f)),
				new ActionCallFunc(delegate 
				{
					_confetti = (GameObject) Instantiate(Resources.Load("Particles/Confetti"));
					_confetti.transform.position = back.transform.position + new Vector3(0, -100, 3);
					RuntimeTools.SetLayer(_confetti, Dialog.LAYER);
				}),
				new ActionDelay(0.5f),
				new ActionCallFunc(delegate { _confetti.transform.Translate(0, 0, -25); }))
			);
		}
		else
		{
			// The new token takes index Collected; it is drawn larger and transparent, then turns
			// white and shrinks to normal size after 2 s.
			var token = new GameObject("icon" + _card.Collected).AddComponent<KSprite>();
			token.transform.parent = _progress.transform;
			token.transform.localPosition = new Vector3(_progress.Size.x * -0.5f - 10 - 15 * _card.Collected, 0, -0.3f - 0.1f * _card.Collected);
			token.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
			token.Layer = Dialog.LAYER;
			token.Color = Palette.WhiteTransparent;
			token.Load("Atlases/Gameplay/Gameplay", "CardIcon");
			_tokens.Add(token);

			_card.Collected++;

			// Example: Level 2 with Collected 1 becomes Collected 2, so Level rises to 3 and
			// Collected resets to 0, and the delayed step below then calls OnUpgrade.
			if (_card.Collected >= _card.Level)
			{
				_card.Level++;
				_card.Collected = 0;
			}

			SoundManager.Instance.PlaySfx("Audio/SFX/card_upgrade_fist_splash");

			var charge = ((GameObject) Instantiate(Resources.Load("Particles/Charge"))).AddComponent<ParticleAutodestroy>();
			charge.transform.parent = token.transform;
			charge.transform.localPosition = new Vector3(0, 0, -0.1f);
			// Release particles spawn on the token once the charge effect destroys itself.
			charge.OnDestroy += delegate
			{
				var release = ((GameObject)Instantiate(Resources.Load("Particles/Release"))).AddComponent<ParticleAutodestroy>();
				release.transform.parent = token.transform;
				release.transform.localPosition = new Vector3(0, 0, -0.1f);
			};

			token.RunAction(new ActionSequence(
				new ActionDelay(2f),
				new ActionEaseExponentialOut(new ActionUnion(
					new ActionColorTo(Color.white, 0.5f),
					new ActionScaleTo(1f, 0.5f)
					)),
				new ActionCallFunc(delegate
				{
					// _card.Level is read when this callback runs, so after a level-up the boost
					// is 1 divided by the new level.
					_progress.Boost(1f / _card.Level);
					if (_card.Collected == 0)
					{
						OnUpgrade();
					}
				})));
		}
		// Refreshes both costs for the new counts; after a first copy, it also turns the Unlock
		// label into Upgrade.
		if (_upgradeForStars != null)
		{
			_upgradeForStars.Text = LangLibrary.GetText("Unit.Upgrade");
			_upgradeForStars.UpdateCost(CalculateStarsCost);
			_upgradeForMoney.UpdateCost(CalculateMoneyCost);
		}
	}

	/// <summary>
	/// Fills the bar, then moves the next-rank sprite onto the current rank and fades the old rank.
	/// On arrival it updates the summon texts, bar colour, buttons and stats.
	/// </summary>
	void OnUpgrade()
	{
		_upgradeStarted = true;

		SoundManager.Instance.PlaySfx("Audio/SFX/card_upgrade_bar_fill_max");

		_progress.Boost(1f, delegate
		{
			_nextRank.RunAction(new ActionSequence(
				new ActionEaseExponentialIn(new ActionScaleTo(1.2f, 0.3f)),
				new ActionEaseExponentialOut(new ActionPositionTo(_rank.transform.position + new Vector3(0, 0, -0.5f), 0.7f)),
				new ActionCallFunc(delegate { _rank.RunAction(new ActionColorTo(Palette.WhiteTransparent, 0.3f)); }),
				new ActionEaseBounceOut(new ActionScaleTo(1, 0.4f)),
				new ActionCallFunc(delegate(IActionTarget fu)
				{
					if (_card.Abilities != null)
					{
						for (var i = 0; i < _card.Abilities.Length; i++)
						{
							var ability = _card.Abilities[i];
							CardData? meta = null;

							switch (ability)
							{
								case Ability.BombSummon:
									meta = CardsLibrary.Cards[(int)Card.Type.BombToken];
									break;
								case Ability.SoldierSummon:
									meta = CardsLibrary.Cards[(int)Card.Type.SoldierToken];
									break;
								case Ability.ReleaseBikers:
									meta = CardsLibrary.Cards[(int)Card.Type.BikerToken];
									break;
								case Ability.ReleaseLikes:
									meta = CardsLibrary.Cards[(int)Card.Type.LikeToken];
									break;
							}

							// Only summon abilities depend on the level, so only their texts are
							// rebuilt with the new token stats.
							if (meta != null)
							{
								_abilities[i].Text = string.Format(LangLibrary.GetText("Ability." + ability.ToString()), meta.Value.HP[_card.Level - 1], meta.Value.ATK[_card.Level - 1]);
							}
						}
					}

					// From level 4 the bar switches to blue, matching the colour choice in Load.
					if (_card.Level >= 4)
					{
						_progress.BarColor = new Color(Palette.RankBlue.r - ANIMATION_SHIFT, Palette.RankBlue.g - ANIMATION_SHIFT, Palette.RankBlue.b - ANIMATION_SHIFT);
						_progress.RunAction(new ActionColorTo(Palette.RankBlue, 0.4f));
					}
				
					// shift grows by ANIMATION_SHIFT per flip to stagger them: below max with a
					// stars button, money flips at 0.2, stars at 0.4, attack at 0.6 and health at
					// 0.8 s.
					var shift = 0f;
					// The rank sprites swap roles: the arrived next-rank sprite becomes _rank
					// under the rank back, and the faded old one is reused as the next-rank
					// marker.
					_nextRank.transform.parent = _rank.transform.parent;
					var oldRank = _rank;
					_rank = _nextRank;
					_rank.transform.Translate(0, 0, 0.5f);

					// On reaching max level the bar flips out and is destroyed, and the buttons
					// give way to OK and the max-level label.
					if (_card.Level >= _card.HP.Length)
					{
						Animations.HorizontalFlipOut(_progress, shift, delegate { Destroy(_progress.gameObject); } );

						RemoveUpgradeButtonsAndLoadOk(shift += ANIMATION_SHIFT);
					}
					else
					{
						_progress.Value = 0;

						//updating progress bar
						{
							_nextRank = oldRank;
							_nextRank.transform.parent = _progress.transform;
							_nextRank.SpriteName = "BigLevel" + (_card.Level + 1);
							_nextRank.transform.localPosition = new Vector3((_progress.Size.x + _nextRank.Size.x) * 0.5f - 18, 0, -0.15f);
							// The reused sprite was faded to transparent during the swap, so it is
							// faded back to white.
							_nextRank.RunAction(new ActionColorTo(Color.white, 0.4f));
						}

						// load tokens animation
						for (var i = 0; i < _tokens.Count; i++)
						{
							var token = _tokens[i];
							// Tokens fade out 0.2 s apart, and each removes itself from _tokens
							// and is destroyed once its fade ends.
							token.RunAction(new ActionSequence(
												new ActionDelay(ANIMATION_SHIFT * i),
												new ActionColorTo(Palette.WhiteTransparent, 0.5f),
												new ActionCallFunc(delegate(IActionTarget f)
												{
													_tokens.Remove(token);
													Destroy(token.gameObject);
												})
												));
						}

						Animations.HorizontalFlip(_upgradeForMoney, shift += ANIMATION_SHIFT,
							delegate
							{
								_upgradeForMoney.UpdateCost(CalculateMoneyCost);
								_upgradeForMoney.State = KButton.States.Normal;
							});

						if (_upgradeForStars != null)
						{
							Animations.HorizontalFlip(_upgradeForStars, shift += ANIMATION_SHIFT,
								delegate
								{
									_upgradeForStars.UpdateCost(CalculateStarsCost);
									_upgradeForStars.State = KButton.States.Normal;
								});
						}
					}

					Animations.HorizontalFlip(_atkBack, shift += ANIMATION_SHIFT, delegate 
					{
						_atk.Text = _card.ATK[_card.Level - 1].ToString();
					});
					
					Animations.HorizontalFlip(_hpBack, shift += ANIMATION_SHIFT, delegate
					{
						_hp.Text = _card.HP[_card.Level - 1].ToString();
					});

					UpgradePreviewCard();
				})
				));
		});

		// Counts the first upgrade (level 1 to 2); this runs at once, not after the animation.
		if (_card.Level == 2)
		{
			AchievementProgress.IncreaseBy("Researcher", 1);
		}
	}

	/// <summary>
	/// Copies the new level and its HP and ATK to _cardView and its Card; the flag makes any later
	/// call a no-op until the next upgrade.
	/// </summary>
	void UpgradePreviewCard()
	{
		if (!_upgradeStarted) return;
		
		if (_cardView != null)
		{
			_cardView.HP = _card.HP[_card.Level - 1];
			_cardView.ATK = _card.ATK[_card.Level - 1];
			_cardView.Level = _card.Level;
			if (_cardView.Card != null)
			{
				_cardView.Card.Level = _card.Level;
			}
		}

		_upgradeStarted = false;
	}

	void OnOk(object sender, EventArgs e)
	{
		OnCloseHandler(DefaultCloseAnswer);
	}

	/// <summary>
	/// Swaps the bottom button for a fresh OK button at the same position, and puts the max-level
	/// label where the stars button was or, without one, where the progress bar was.
	/// </summary>
	private void RemoveUpgradeButtonsAndLoadOk(float delay)
	{
		Animations.HorizontalFlipOut(_upgradeForMoney, delay, delegate
			{
				// The position is read before Destroy so the new OK button can take the old
				// button's place.
				var position = _upgradeForMoney.transform.localPosition;

				Destroy(_upgradeForMoney.gameObject);

				LoadOkButton();

				_upgradeForMoney.Layer = Dialog.LAYER;
				_upgradeForMoney.transform.parent = _content.transform;
				_upgradeForMoney.transform.localPosition = position;

				Animations.HorizontalFlipIn(_upgradeForMoney, 0);
			});

		if (_upgradeForStars != null)
		{
			Animations.HorizontalFlipOut(_upgradeForStars, delay + ANIMATION_SHIFT, delegate
			{
				LoadMaxLvlLabel();

				_maxLevel.gameObject.layer = Dialog.LAYER;
				_maxLevel.transform.parent = _content.transform;
				_maxLevel.transform.localPosition = _upgradeForStars.transform.localPosition;

				Animations.HorizontalFlipIn(_maxLevel, 0);

				Destroy(_upgradeForStars.gameObject);
			});
		}
		else
		{
			LoadMaxLvlLabel();

			_maxLevel.gameObject.layer = Dialog.LAYER;
			_maxLevel.transform.parent = _content.transform;
			_maxLevel.transform.localPosition = _progress.transform.localPosition;
			
			Animations.HorizontalFlipIn(_maxLevel, 1);
		}
	}

	protected override void OnDestroy()
	{
		if (_raysTarget != null)
		{
			_raysTarget.StopAllActions();
		}
		if (_confetti != null)
		{
			RuntimeTools.SetLayer(_confetti, 0);
			// Confetti not yet moved by AddCardCopy's delayed step is moved here.
			if (_confetti.transform.position.z > -10)
			{
				_confetti.transform.Translate(0, 0, -25);
			}
		}
		// Pushes a pending upgrade to the card view if the dialog closes before OnUpgrade's
		// animation ends.
		UpgradePreviewCard();
		base.OnDestroy();
	}
}
