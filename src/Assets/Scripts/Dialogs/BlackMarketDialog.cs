/*
 * Hosts the shop dialog: a header sprite on top, two offer pages (goods and cards) switched by two
 * tab buttons, and a waiting page and an alert page sized like the goods page. Load builds every
 * child, then calls SwitchTo to pick the starting page. SwitchTo hides the previous page with an
 * animation, slides and recolours the tabs, and sets _size for the new page. Update then eases
 * _displayedHeight toward that size each frame, redrawing the back panel, header and close button.
 * A static Instance lets offers switch the dialog to the waiting page and log the first accepted
 * in-app offer. Touch control also toggles the close button.
 */
using System;
using UnityEngine;
using Alpha;

public class BlackMarketDialog : BaseAnimationDialog
{
	private const float _headerHeigth = 0;
	
	/// <summary>
	/// Decides which page size UpdateView uses and how the back button behaves.
	/// </summary>
	private BlackMarketPages _currentPageId;
	/// <summary>
	/// Null until the first SwitchTo, which therefore shows its page without animation.
	/// </summary>
	private IBlackMarketPage _currentPage;
	
	/// <summary>
	/// Only the Goods and Cards switches change this, so it still names the last offers tab while
	/// the waiting or alert page is up.
	/// </summary>
	private BlackMarketTab _selectedTab;
	
	private BlackMarketGoodsPage _goods;
	private BlackMarketCardsPage _cards;
	
	/// <summary>
	/// Tracks the close button state so the TouchEnabled setter animates only on a real change.
	/// </summary>
	private bool _closeButtonVisible = true;
	
	private BlackMarketWaitingPage _waiting;
	
	private BlackMarketAlertPage _alert;
	
	private KSprite _capony;
	private KSlicedSprite _back;
	private KSpriteButton _closeButton;
	
	private KSlicedButton _tyrantsTab;
	private KSlicedButton _cardsTab;
	
	// Displayed height is general height with animation of swithing Goods-Cards
	private float _displayedHeight = 0;
	
	/// <summary>
	/// Set by LogAcceptance for the first accepted in-app offer; after that, further acceptances
	/// and the close-button event are not logged.
	/// </summary>
	private bool _anyOfferAccepted;
	
	/// <summary>
	/// Claimed in Awake or Start only when empty, and cleared in OnDestroy only by the dialog that
	/// holds it.
	/// </summary>
	public static BlackMarketDialog Instance;
	
	/// <summary>
	/// The only way to get a loaded dialog, since the parameterless Load throws.
	/// </summary>
	public static BlackMarketDialog Create(BlackMarketTab tab)
	{
		BlackMarketDialog dialog = new GameObject("BlackMarketDialog").AddComponent<BlackMarketDialog>();
		dialog.Load (tab);
		return dialog;
	}
   
	public static void LogAcceptance(GameOffer offer)
	{
		// Logs at most one acceptance per dialog; a missing instance, a null offer or an offer
		// that is not an InAppOffer is ignored.
		if (Instance == null || Instance._anyOfferAccepted || offer == null || !(offer is InAppOffer))
			return;
		
		Instance._anyOfferAccepted = true;
		AnalyticsHelper.Instance.LogStoreDialogEvent(offer);
	}

   internal static bool TouchEnabled
	{
		get { return SceneController.Instance.TouchEnabled; }
		// Writes the global touch flag, then flips the close button out or in when its visibility
		// differs; running actions are stopped first so the two flips do not overlap.
		set { 
         SceneController.Instance.TouchEnabled = value;

		   if (Instance._closeButton != null && 
			   Instance._closeButtonVisible != value)
		   {
			   Instance._closeButtonVisible = value;
			   Instance._closeButton.StopAllActions();

			   if (!value)
				   Animations.VerticalFlipOut (Instance._closeButton);
			   else
				   Animations.VerticalFlipIn (Instance._closeButton);
		   }
      }
	}
	
	public override void Load()
	{
		throw new NotSupportedException("BlackMarketDialog: Loading without parameters is not supported!");
	}
   
	private void Load(BlackMarketTab tab)
	{
		// Base loading runs before any child is built.
		base.Load();

		openSfx = SoundManager.Instance.GetClip ("Audio/SFX/click_shop");
		gameObject.layer = Layers.Dialog1;
		
		// Image of Capony on top of dialog
		_capony = new GameObject("Capony").AddComponent<KSprite>();
		_capony.gameObject.layer = Layers.Dialog1;
		_capony.Load("Atlases/Gameplay/Gameplay", "Capony");
		_capony.transform.parent = transform;
		// The width must be set here, before the pages exist, because CreateGoodsPage and
		// CreateCardsPage take _size.x as their item width.
		_size.x = _capony.Size.x;
		
		// Goods page
		_goods = CreateGoodsPage();
		_goods.transform.parent = transform;
		_cards = CreateCardsPage();
		_cards.transform.parent = transform;
		
		// Both helper pages copy the goods page size, whichever tab opens.
		_waiting = CreateWaitingPage(_goods.Size);
		_waiting.transform.parent = transform;
		
		_alert = CreateAlertPage(_goods.Size);
		_alert.transform.parent = transform;
		
		// Back panel
		_back = new GameObject("Back").AddComponent<KSlicedSprite>();
		_back.transform.parent = transform;
		_back.gameObject.layer = Layers.Dialog1;
		_back.Load("Atlases/Gameplay/Gameplay", "DialogBack");
		_back.SetBorder(.5f, .5f, .5f, .5f);
		_back.Color = Palette.Red;
		
		// Close button
		_closeButton = new GameObject("CloseButton").AddComponent<KSpriteButton>();
		_closeButton.gameObject.layer = Layers.Dialog1;
		_closeButton.CollectionPath = "Atlases/Gameplay/Gameplay";
		_closeButton.NormalSpritePath = "CloseButton";
		_closeButton.NormalColor = Color.white;
		_closeButton.Load();
		_closeButton.transform.parent = transform;
		// A close is logged only when no offer was accepted, so an accepted purchase and a close
		// are never both logged.
		_closeButton.OnPressed += delegate(object sender, EventArgs e) {
			// Log about closing
			if (!_anyOfferAccepted)
				AnalyticsHelper.Instance.LogStoreDialogEvent();

			OnCloseHandler (DefaultCloseAnswer);
		};

		// UpdateView sets _size, and _displayedHeight is then snapped to it so the panel does not
		// animate on first show.
		UpdateView();
		
		// Displayed height animation update here
		_displayedHeight = _size.y;
		UpdateDisplayedHeight ();
		
		_tyrantsTab = new GameObject("TyrantsTab").AddComponent<KSlicedButton>();
		_tyrantsTab.transform.parent = transform;
		_tyrantsTab.Layer = Layers.Dialog1;
		_tyrantsTab.ActionsLocalMode = true;
		_tyrantsTab.CollectionPath = "Atlases/Dialogs/Dialogs";
		_tyrantsTab.NormalSpritePath = "Rect";
		_tyrantsTab.FontPath = "Fonts/Rodchenko";
		_tyrantsTab.FontSize = 26;
		_tyrantsTab.Text = LangLibrary.GetText("Market.Tyrants");
		_tyrantsTab.Load();
		_tyrantsTab.Label.transform.localPosition = new Vector3 (0, -3, -0.1f);
		// Each tab is half the dialog width and 80 high, using the width UpdateView just set.
		_tyrantsTab.Size = new Vector2 (Size.x * .5f, 80);
		// Pressing the tab that is already selected does nothing.
		_tyrantsTab.OnPressed += delegate(object sender, EventArgs e) {
			if (_selectedTab != BlackMarketTab.Tyrants)
			{
				SwitchTo (BlackMarketPages.Goods);
			}
		};
		
		_cardsTab = new GameObject("CardsTab").AddComponent<KSlicedButton>();
		_cardsTab.transform.parent = transform;
		_cardsTab.Layer = Layers.Dialog1;
		_cardsTab.ActionsLocalMode = true;
		_cardsTab.CollectionPath = "Atlases/Dialogs/Dialogs";
		_cardsTab.NormalSpritePath = "Rect";
		_cardsTab.FontPath = "Fonts/Rodchenko";
		_cardsTab.FontSize = 26;
		_cardsTab.Text = LangLibrary.GetText("Market.Cards");
		_cardsTab.Load();
		_cardsTab.Label.transform.localPosition = new Vector3 (0, -3, -0.1f);
		_cardsTab.Size = new Vector2 (Size.x * .5f, 80);
		_cardsTab.OnPressed += delegate(object sender, EventArgs e) {
			if (_selectedTab != BlackMarketTab.Cards)
			{
				SwitchTo (BlackMarketPages.Cards);
			}
		};
		
		// The page not opened is hidden at once. The opened one is shown by SwitchTo without
		// animation, because _currentPage is still null.
		if (tab == BlackMarketTab.Cards)
		{
			_goods.Hide(false);
			SwitchTo (BlackMarketPages.Cards);
		}
		else
		{
			_cards.Hide(false);
			SwitchTo (BlackMarketPages.Goods);
		}
	}
   
	private void UpdateView()
	{
	   _size.x = _capony.Size.x;
		
		// Pages sit half a header height below the dialog centre, leaving room for the header
		// above them.
		Vector3 containerPos = new Vector3(0, -_capony.Size.y / 2, -0.1f);

		_goods.transform.localPosition = containerPos;
		_cards.transform.localPosition = containerPos;

		// Only the Goods id takes the goods size; any other id takes the cards size. The header
		// height is added, e.g. a 600-high page with a 200-high header gives 800.
		_size = _currentPageId == BlackMarketPages.Goods ? _goods.Size : _cards.Size;
		// Change displayed height in update
		_size.y += _capony.Size.y;
		
		// The waiting and alert pages always take the goods page size, whichever tab is selected.
		_waiting.Size = _goods.Size;
		_waiting.transform.localPosition = containerPos;
		
		_alert.Size = _goods.Size;
		_alert.transform.localPosition = containerPos;

		_back.transform.localPosition = new Vector3 (0, 0, 0.1f);
	}
	
	private void UpdateDisplayedHeight()
	{
		// The back panel is 32 wider and 40 taller than the content and follows the animated
		// height rather than _size.y.
		_back.Size = new Vector2(_size.x + 32, _displayedHeight + 40);

		// Puts the header's top edge at the top of the animated height, e.g. height 800 and header
		// 200 gives y = 300, so its top is at 400.
		_capony.transform.localPosition = new Vector3 (0, (_displayedHeight - _capony.Size.y) * .5f, -0.2f);

		// Pins the close button to the top-right corner, inset 12 across and 16 down.
		_closeButton.transform.localPosition = new Vector3((_size.x - _closeButton.Size.x) * .5f - 12,
                                                         (_displayedHeight - _closeButton.Size.y) * .5f - 16,
                                                         -1.7f);
	}
	
	public void RemoveRewardedVideoOffer()
	{
		// Removes at most the first rewarded video offer from each page. The loop stops right
		// after a removal, so it never walks indices that have shifted. Both pages are re-sorted
		// even when nothing was removed.
		int count = _goods.ItemsCount;
		for(int i = 0; i < count; i++)
		{
			GameOffer offer = _goods[i];
			if (offer is RewardedVideoOffer)
			{
				_goods.RemoveOffer (offer);
				break;
			}
		}
		_goods.Sort ();

		count = _cards.ItemsCount;
		for(int i = 0; i < count; i++)
		{
			GameOffer offer = _cards[i];
			if (offer is RewardedVideoOffer)
			{
				_cards.RemoveOffer (offer);
				break;
			}
		}
		_cards.Sort ();
	}
	
	private BlackMarketGoodsPage CreateGoodsPage()
	{
		BlackMarketGoodsPage page = new GameObject("Goods").AddComponent<BlackMarketGoodsPage> ();
		// Goods items are 148 high, and cards items 185.
		page.ItemSize = new Vector2 (_size.x, 128 + 20);
		page.Load ();
		
		return page;
	}
	
	private BlackMarketCardsPage CreateCardsPage()
	{
		BlackMarketCardsPage page = new GameObject("Cards").AddComponent<BlackMarketCardsPage>();
		page.ItemSize = new Vector2(_size.x, 165 + 20);
		page.Load();

		// Adds a dialog-level handler to each cards bundle. On Accepted, it queues Gameplay's
		// cards splash on the dialog Callback when gameplay exists, then closes the dialog with a
		// positive result.
		for (int i = 0; i < page.ItemsCount; i++)
		{
			CardsBundleOffer cardsOffer = page[i] as CardsBundleOffer;
			if (cardsOffer != null)
			{
				cardsOffer.OfferResult += (GameOffer sender, GameOfferResultCode res) => 
				{
					if (res == GameOfferResultCode.Accepted)
					{
						if (Gameplay.Instance != null)
						{
							Callback += Gameplay.Instance.LoadCardsSplash;
						}
						OnCloseHandler (DialogResult.Positive);
					}
				};
			}
		}
		return page;
	}
	
	private BlackMarketWaitingPage CreateWaitingPage(Vector2 size)
	{
		BlackMarketWaitingPage page = new GameObject("Waiting").AddComponent<BlackMarketWaitingPage>();
		page.Load();
		page.Size = size;
		// Starts hidden until SwitchTo selects it.
		page.Hide(false);
		
		return page;
	}
	
	private BlackMarketAlertPage CreateAlertPage(Vector2 size)
	{
		BlackMarketAlertPage page = new GameObject("BlackMarketAlertPage").AddComponent<BlackMarketAlertPage>();
		page.Load();
		page.Size = size;
		page.Hide(false);
		
		// The alert's button returns to whichever offers tab was last selected.
		page.Button.OnPressed += delegate (object sender, EventArgs args) {
			SwitchToOffersPage ();
		};
		
		return page;
	}
	
	public void SwitchToOffersPage(Action callback = null) 
	{
		// Uses _selectedTab, which the waiting and alert switches leave unchanged.
		if (_selectedTab == BlackMarketTab.Cards)
			SwitchTo(BlackMarketPages.Cards);
		else
			SwitchTo (BlackMarketPages.Goods);
	}
	
	public void SwitchTo(BlackMarketPages page, Action callback = null)
	{
		// Kept so the outgoing page can be hidden after _currentPage changes.
		IBlackMarketPage prevPage = _currentPage;
		_currentPageId = page;
		
		// These first moves are built before the switch below can call UpdateView, so they use the
		// previous dialog size. They place each tab's centre half a tab inside the bottom edge,
		// e.g. Size.y 800 and tab height 80 give y = -359, and then make it transparent.
		ActionFiniteTime tyrantsTabSequence = new ActionSequence(
         new ActionEaseExponentialOut (new ActionPositionTo(
            new Vector3 (Size.x * -.25f, (Size.y - _tyrantsTab.Size.y) * -.5f + 1.0f, -0.05f), .3f)),
         new ActionCallFunc (delegate { _tyrantsTab.Color = _tyrantsTab.Label.Color = Palette.WhiteTransparent; }));
		ActionFiniteTime cardsTabSequence = new ActionSequence(new ActionEaseExponentialOut(new ActionPositionTo(new Vector3(Size.x * .25f, (Size.y - _cardsTab.Size.y) * -.5f + 1.0f, -0.05f), .3f)), 
                                                             new ActionCallFunc (delegate { _cardsTab.Color = _cardsTab.Label.Color = Palette.WhiteTransparent; }));
		
		ActionFiniteTime tyrantsTabSelectLate = null;
		ActionFiniteTime cardsTabSelectLate = null;
		
		// Each tab case makes the selected tab drop 0.1 s before the other. It ends with its
		// centre half a tab below the bottom edge (-439 in the example above). The unselected tab
		// stops 14 units higher (-425).
		switch(page)
		{
		case BlackMarketPages.Goods:
				_selectedTab = BlackMarketTab.Tyrants;
				_currentPage = _goods;
				// UpdateView sets a new _size, and Update then animates the height toward it; the
				// late moves are built afterwards, so they use the new size.
				if (_size != _goods.Size)
					UpdateView();
				
				tyrantsTabSelectLate = new ActionSequence(new ActionDelay(.3f), 
				                                          new ActionCallFunc (delegate { _tyrantsTab.Color = _tyrantsTab.NormalColor = Palette.DarkRed; _tyrantsTab.Label.Color = Color.white; }),
				                                          new ActionEaseExponentialOut(new ActionPositionTo(new Vector3(Size.x * -.25f, (_tyrantsTab.Size.y + Size.y) * -.5f + 1.0f, -0.05f), .5f)));
				cardsTabSelectLate = new ActionSequence(new ActionDelay(.4f), 
				                                        new ActionCallFunc (delegate { _cardsTab.Color = _cardsTab.NormalColor = Palette.DarkGreen; _cardsTab.Label.Color = Palette.AlmostBlack; }),
				                                        new ActionEaseExponentialOut(new ActionPositionTo(new Vector3(Size.x * .25f, (_tyrantsTab.Size.y + Size.y) * -.5f + 15, -0.05f), .5f)));
				break;
			
			case BlackMarketPages.Cards:
				_selectedTab = BlackMarketTab.Cards;
				_currentPage = _cards;
				if (_size != _cards.Size)
					UpdateView();
				
				tyrantsTabSelectLate = new ActionSequence(new ActionDelay(.4f), 
				                                          new ActionCallFunc (delegate { _tyrantsTab.Color = _tyrantsTab.NormalColor = Palette.DarkGreen; _tyrantsTab.Label.Color = Palette.AlmostBlack; }),
				                                          new ActionEaseExponentialOut(new ActionPositionTo(new Vector3(Size.x * -.25f, (_tyrantsTab.Size.y + Size.y) * -.5f + 15, -0.05f), .5f)));
				cardsTabSelectLate = new ActionSequence(new ActionDelay(.3f), 
				                                        new ActionCallFunc (delegate { _cardsTab.Color = _cardsTab.NormalColor = Palette.DarkRed; _cardsTab.Label.Color = Color.white; }),
				                                        new ActionEaseExponentialOut(new ActionPositionTo(new Vector3(Size.x * .25f, (_tyrantsTab.Size.y + Size.y) * -.5f + 1.0f, -0.05f), .5f)));
				break;
			
			// With no late sequence set, both tabs only run their first move and flip out, and the
			// selected tab is kept.
			case BlackMarketPages.Waiting:
				_currentPage = _waiting;
				
				Animations.HorizontalFlipOut(_tyrantsTab);
				Animations.HorizontalFlipOut(_cardsTab);
				break;
			
			case BlackMarketPages.Alert:
				_currentPage = _alert;
				
				Animations.HorizontalFlipOut(_tyrantsTab);
				Animations.HorizontalFlipOut(_cardsTab);
				break;
		}
		
		// Stops pending tab moves so quick switches do not stack them.
		_tyrantsTab.StopAllActions();
		_cardsTab.StopAllActions();
		
		if (tyrantsTabSelectLate == null)
			_tyrantsTab.RunAction(tyrantsTabSequence);
		else
			_tyrantsTab.RunAction(new ActionSequence(tyrantsTabSequence, tyrantsTabSelectLate));
			
		if (cardsTabSelectLate == null)
			_cardsTab.RunAction(cardsTabSequence);
		else
			_cardsTab.RunAction(new ActionSequence(cardsTabSequence, cardsTabSelectLate));

		// The first call shows the page at once. Later calls turn off global touch, hide the
		// previous page with animation, and then show the new one with the caller's callback.
		if (prevPage == null)
		{
			_currentPage.Show(false);
		}
		else
		{
			SceneController.Instance.TouchEnabled = false;
			
			prevPage.Hide(true, delegate {
				_currentPage.Show(true, callback);
			});
		}
	}
   
	protected override void Awake()
	{
		// Start repeats this check, so whichever runs first with an empty Instance claims it.
		if (Instance == null)
			Instance = this;

		base.Awake();
	}

	protected override void Start()
	{
		base.Start();
		if (Instance == null)
			Instance = this;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy ();
		// A second dialog being destroyed does not clear the first one's Instance.
		if (Instance == this)
			Instance = null;
	}

   void Update()
   {
      // Animate hieght of back panel
      if (_size.y != _displayedHeight)
      {
         // Eases exponentially: each frame covers difference × deltaTime × 10, e.g. a 200 gap at
         // 60 fps moves about 33. Within 1 unit it snaps to the target.
         float difference = _size.y - _displayedHeight;
         if (Mathf.Abs(difference) > 1)
         {
            difference = difference * Time.deltaTime * 10;
            _displayedHeight += difference;
         }
         else
         {
            _displayedHeight = _size.y;
         }
         UpdateDisplayedHeight ();
      }
   }
   
   public override Action OnBackButtonPressed
   {
      get 
      {
         // Back does nothing on the waiting page. On the alert page it returns to the offers tab.
         // Other pages use the base behaviour.
         switch (_currentPageId)
         {
            case BlackMarketPages.Waiting: return null;
            case BlackMarketPages.Alert: 
               SwitchToOffersPage (); 
               return null;
            default: return base.OnBackButtonPressed;
         }
      }
   }
    
   }
