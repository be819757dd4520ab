/*
 * Keeps an ordered list of offers that matches the panel's children, and runs the black market
 * dialog's flip-in and flip-out animations over them. Rewarded-video offers are built here with
 * handlers that move the dialog to its waiting page before acceptance. Those handlers then send
 * every result through OnOfferResult. Show turns dialog touch back on once the items are visible,
 * while Hide leaves touch as it is.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

class BlackMarketBundlesPage : StackPanel, IBlackMarketPage
{
   public Vector2 ItemSize;
   
   protected List<GameOffer> _items = new List<GameOffer>();
   
   public GameOffer this[int i] {
      get {
         return _items[i];
      }
   }
   
   /// <summary>
   /// When no size is given, the page's ItemSize is used.
   /// </summary>
   public GameOffer CreateRewardedVideoOffer(Vector2? size = null)
   {
      if (size == null) {
         size = ItemSize;
      }

      RewardedVideoOffer offer = RewardedVideoOffer.Create(size.Value);

      offer.BeforeAccepting += delegate {
         BlackMarketDialog.Instance.SwitchTo(BlackMarketPages.Waiting);
      };
      offer.OfferResult += delegate(GameOffer sender, GameOfferResultCode result) {
         // On acceptance, stores the current turn count on gameplay, hides the gameplay video
         // button and removes the dialog's video offer, before the shared result handling runs.
         if (result == GameOfferResultCode.Accepted)
         {
            Gameplay.Instance.LastVungleTurn = GameSession.Current.Turns;
            Gameplay.Instance.HideVungleButton();
            BlackMarketDialog.Instance.RemoveRewardedVideoOffer();
         }

         OnOfferResult (offer, result);
      };

      return offer;
   }
   
   public int ItemsCount
   {
      get { return _items.Count; }
   }
   
   protected void AddOffer(GameOffer offer, int index = -1)
   {
      // A negative or out-of-range index appends to the list, but the index itself goes unchanged
      // to AddChild.
      if (index < 0 || index >= _items.Count) {
         _items.Add (offer);
      } else {
         _items.Insert (index, offer);
      }
      
      AddChild (offer, index);
   }
   
   public void RemoveOffer(GameOffer offer)
   {
      // An offer this page does not hold is ignored, so nothing is detached or destroyed.
      if (!_items.Remove(offer))
         return;
      
      RemoveChild (offer);

      GameObject.Destroy (offer.gameObject);
   }
   
   protected void OnOfferResult(GameOffer sender, GameOfferResultCode result)
   {
      if (result == GameOfferResultCode.Accepted) {
         BlackMarketDialog.LogAcceptance (sender);
         BlackMarketDialog.Instance.SwitchToOffersPage ();
      }
      else if (result != GameOfferResultCode.Timeout)
      {
         // Timeout results fall through without changing pages; any other result that is not an
         // acceptance shows the alert page.
         BlackMarketDialog.Instance.SwitchTo(BlackMarketPages.Alert);
      }
   }
   
   public void Show(bool animate = true, Action callback = null)
   {
      int count = _items.Count;
      
      // Without animation, items snap to full scale at once, and touch is turned back on after the
      // callback runs.
      if (!animate)
      {
         for(int i = 0; i < count; i++)
         {
            _items[i].StopAllActions();
            _items[i].Scale = new Vector3(1, 1, 1);
         }
         
         if (callback != null)
            callback();

         BlackMarketDialog.TouchEnabled = true;
      }
      else
      {
         Action lastCallback = delegate {
            BlackMarketDialog.TouchEnabled = true;

            if (callback != null)
               callback();
         };

         // Flips start 0.05 seconds apart; with four items the last starts at 0.15 seconds, and
         // only that one carries the callback that turns touch back on.
         for(int i = 0; i < count; i++)
         {
            _items[i].StopAllActions();
            Animations.HorizontalFlipIn (_items[i], delay: 0.05f * i, callBack: i == count - 1 ? lastCallback : null, scale: 1);
         }
      }
   }
   
   public void Hide(bool animate = true, Action callback = null)
   {
      int count = _items.Count;
      
      if (!animate)
      {
         for(int i = 0; i < count; i++)
         {
            _items[i].StopAllActions();
            // A zero Y scale collapses each item in place instead of flipping it.
            _items[i].Scale = new Vector3(1, 0, 1);
         }
         
         if (callback != null)
            callback();
      }
      else
      {
         for(int i = 0; i < count; i++)
         {
            _items[i].StopAllActions();
            Animations.HorizontalFlipOut (_items[i], delay: 0.05f * i, callBack: i == count - 1 ? callback : null);
         }
      }
   }
   
   public override Color Color {
      get {
         return base.Color;
      }
      set {
         base.Color = value;

         // Passes the colour on to every offer on the page.
         if (_items != null) {
            for(int i = 0; i < _items.Count; i++)
            {
               _items[i].Color = value;
            }
         }
      }
   }
}
