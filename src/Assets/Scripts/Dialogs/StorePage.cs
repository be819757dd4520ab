/*
 * Builds the goods tab: four coin bundles, then either a no-ads offer or a fifth bundle depending
 * on whether no-ads was bought, plus a rewarded video offer when gameplay can show one. It then
 * sorts, runs the base load and asks the store for product info on the coin offers. Bundle 3
 * becomes a timed sale variant while the session reports sale time left. On acceptance or timeout,
 * it is replaced by a regular bundle 3 at index 2. Buying no-ads swaps that offer for bundle 5 at
 * index 4.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static Alpha.Player;

class BlackMarketGoodsPage : BlackMarketBundlesPage
{
	public override void Load()
	{
		Layer = Layers.Dialog1;
		ZOffset = -0.1f;
		Offset = 0;
		
		AddOffer (CreateCoinsBundleOffer (bundleNumber: 1), -1);
		AddOffer (CreateCoinsBundleOffer (bundleNumber: 2), -1);
		AddOffer (CreateCoinsBundleOffer (bundleNumber: 3), -1);
		AddOffer (CreateCoinsBundleOffer (bundleNumber: 4), -1);
		
		// This slot holds either the no-ads offer or bundle 5, never both.
		if (!RealPlayer.IsNoAdsPurchased)
			AddOffer (CreateNoAdsOffer());
		else
			AddOffer (CreateCoinsBundleOffer (bundleNumber: 5), -1);

		if (Gameplay.Instance != null
			&& Gameplay.Instance.IsAbleToShowVungle)
		{
			AddOffer (CreateRewardedVideoOffer(new Vector2 (ItemSize.x, 130)), -1);
		}

		Sort ();

		base.Load ();
		// Prices are requested after the base load, for every token offer now in the list.
		UpdatePrices ();
	}
	
	private InAppTokensOffer CoinsBundleOffersFab(int bundleNumber, 
	                                              Color backColor, 
	                                              InAppOfferFlags flags
	)
	{
		InAppTokensOffer offer = null;
		switch(bundleNumber) 
		{
			case 1: offer = InAppTokensOffer.Create("Coins Bundle 1", InAppProducts.StarCoins1, null, ItemSize, "tokensBundle1", 100, 0, backColor, flags); break;
			case 2: offer = InAppTokensOffer.Create("Coins Bundle 2", InAppProducts.StarCoins2, null, ItemSize, "tokensBundle2", 250, 50, backColor, flags); break;
			// With Save50, bundle 3 uses the sale product and passes the regular product as the
			// extra product argument; otherwise that argument is null.
			case 3: 
			if ((flags & InAppOfferFlags.Save50) == 0)
				offer = InAppTokensOffer.Create("Coins Bundle 3", InAppProducts.StarCoins3, null, ItemSize, "tokensBundle3", 700, 200, backColor, flags);
			else
				offer = InAppTokensOffer.Create("Coins Bundle 3", InAppProducts.StarCoins3Sale, InAppProducts.StarCoins3, ItemSize, "tokensBundle3", 700, 200, backColor, flags);
			break;
			case 4: offer = InAppTokensOffer.Create("Coins Bundle 4", InAppProducts.StarCoins4, null, ItemSize, "tokensBundle4", 3500, 1000, backColor, flags); break;
			case 5: offer = InAppTokensOffer.Create("Coins Bundle 5", InAppProducts.StarCoins5, null, ItemSize, "tokensBundle5", 8000, 3000, backColor, flags); break;
			// Only bundle numbers 1 to 5 map to an offer; any other number throws
			// OverflowException.
			default: throw new OverflowException();
		}
		
		return offer;
	}
	
	private GameOffer CreateCoinsBundleOffer(int bundleNumber, InAppOfferFlags flags = InAppOfferFlags.None)
	{
		InAppTokensOffer offer = null;

		Color backColor = (bundleNumber % 2 == 1) ? Palette.Red : Palette.HighlightRed;
		
		if (bundleNumber == 3)
		{
			// Without a session, the time is 0, so the bundle takes the regular path with the
			// Popular flag.
			float time = GameSession.Current == null ? 0 : GameSession.Current.GetCoinsBundleSaleTime();
			if (time > 0)
			{
				// The sale variant gets a fixed blue background instead of the parity colour.
				offer = CoinsBundleOffersFab(bundleNumber, new Color32(24, 157, 224, 255), flags | InAppOfferFlags.Save50);

				offer.OfferTime = time;
				offer.ButtonColor = Palette.FreeYellow;
				
				// On Accepted, the sale time is reset and a new bundle 3 with Autoload and Popular
				// is inserted at index 2. On Timeout, the same replacement runs inside a flip-out
				// and then flips in.
				offer.OfferResult += delegate(GameOffer sender, GameOfferResultCode result) {
					if (result == GameOfferResultCode.Accepted)
					{
						GameSession.Current.ResetCoinsBundleSaleTime();
						RemoveOffer(offer);

						GameOffer newOffer = CreateCoinsBundleOffer(bundleNumber, InAppOfferFlags.Autoload | InAppOfferFlags.Popular);
						newOffer.transform.localScale = new Vector3 (1, 0, 1);
						AddOffer(newOffer, 2);
						
						Sort();
					}
					else if (result == GameOfferResultCode.Timeout)
					{
						Animations.HorizontalFlipOut(offer, callBack: delegate {
							RemoveOffer(offer);
							offer = (InAppTokensOffer)CreateCoinsBundleOffer(bundleNumber, InAppOfferFlags.Autoload | InAppOfferFlags.Popular);
							AddOffer(offer, 2);
							
							Sort();
							Animations.HorizontalFlipIn(offer);
						});
					}
				};
			}
			else
			{
				// A bundle 3 that is not on sale is always marked Popular.
				flags |= InAppOfferFlags.Popular;
			}
		}
		
		if (offer == null)
		{
			offer = CoinsBundleOffersFab(bundleNumber, backColor, flags);
		}
	
		// Switches the dialog to the waiting page before acceptance, as the cards page does.
		offer.BeforeAccepting += delegate {
			BlackMarketDialog.Instance.SwitchTo(BlackMarketPages.Waiting);
		};
		offer.OfferResult += OnOfferResult;

		return offer;
	}
	
	public GameOffer CreateNoAdsOffer(InAppOfferFlags flags = InAppOfferFlags.None)
	{
		NoAdsOffer offer = NoAdsOffer.Create(InAppProducts.NoAds, ItemSize, flags);

		offer.transform.localScale = new Vector3 (1, 0, 1);
      offer.BeforeAccepting += delegate {
			BlackMarketDialog.Instance.SwitchTo(BlackMarketPages.Waiting);
		};
		// On Accepted, the offer is replaced by bundle 5 at index 4. Every result, accepted or
		// not, is still passed to OnOfferResult.
		offer.OfferResult += delegate(GameOffer sender, GameOfferResultCode result) {
			if (result == GameOfferResultCode.Accepted)
			{
				RemoveOffer(offer);
				
				GameOffer newOffer = CreateCoinsBundleOffer(5, InAppOfferFlags.Autoload);
				newOffer.transform.localScale = new Vector3 (1, 0, 1);
				AddOffer(newOffer, 4);
				
				Sort();
			}

			OnOfferResult(offer, result);
		};
		
		return offer;
	}
   
	private void UpdatePrices()
	{
		// Only InAppTokensOffer items are collected, so the no-ads and video offers are skipped;
		// all the collected ones are sent in one request.
		var offers = new List<InAppOffer>(_items.Count);

		for(int i = 0; i < _items.Count; i++)
		{
			InAppOffer offer = _items[i] as InAppTokensOffer;

			if (offer != null)
			{
				offers.Add(offer);
			}
		}
		
		if (offers != null)
		{
			InAppOffer.RequestProductsInfo(offers.ToArray());
		}
	}
}
