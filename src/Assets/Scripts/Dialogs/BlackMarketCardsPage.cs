/*
 * Builds the cards tab of the black market: four card bundle offers, plus a rewarded video offer
 * when the gameplay instance reports it can show one, all sorted before the base load runs. Each
 * bundle alternates its background colour by bundle number. Before a bundle is accepted, it
 * switches the dialog to the waiting page. Its result goes to the shared OnOfferResult handler.
 */
using System;
using UnityEngine;

class BlackMarketCardsPage : BlackMarketBundlesPage
{
   public override void Load()
   {
      Layer = Layers.Dialog1;
      ZOffset = -0.1f;
      Offset = 0;
      
      AddOffer (CreateCardsBundleOffer (bundleNumber: 1), -1);
      AddOffer (CreateCardsBundleOffer (bundleNumber: 2), -1);
      AddOffer (CreateCardsBundleOffer (bundleNumber: 3), -1);
      AddOffer (CreateCardsBundleOffer (bundleNumber: 4), -1);

      // The null check lets the page load even when no gameplay instance exists; then no video
      // offer is added.
      if (Gameplay.Instance != null
         && Gameplay.Instance.IsAbleToShowVungle)
      {
         AddOffer (CreateRewardedVideoOffer(new Vector2 (ItemSize.x, 130)), -1);
      }

      Sort ();
      
      base.Load ();
   }

   private CardsBundleOffer CardsBundleOffersFab(int bundleNumber, Color backColor) 
   {
      CardsBundleOffer offer = null;
   
      switch(bundleNumber) 
      {
         case 1: offer = CardsBundleOffer.Create (ItemSize, 1, backColor); break;
         case 2: offer = CardsBundleOffer.Create (ItemSize, 2, backColor); break;
         case 3: offer = CardsBundleOffer.Create (ItemSize, 3, backColor); break;
         case 4: offer = CardsBundleOffer.Create (ItemSize, 4, backColor); break;
         // Only bundle numbers 1 to 4 map to an offer; any other number throws OverflowException.
         default: throw new OverflowException();
      }

      return offer;
   }
      
   private GameOffer CreateCardsBundleOffer(int bundleNumber)
   {
      // Odd bundles get Palette.Red and even ones Palette.HighlightRed, e.g. 3 % 2 == 1 gives Red
      // and 4 gives HighlightRed.
      CardsBundleOffer offer = CardsBundleOffersFab(bundleNumber, (bundleNumber % 2 == 1) ? Palette.Red : Palette.HighlightRed);

      // Relies on the dialog's static Instance being set when the offer is about to be accepted.
      offer.BeforeAccepting += delegate {
         BlackMarketDialog.Instance.SwitchTo(BlackMarketPages.Waiting);
      };
      offer.OfferResult += OnOfferResult;

      return offer;
   }
}
