/*
 * Presents an in-app store product, optionally paired with a second product, as a game offer that
 * fetches prices and runs purchases. Load stores the products and size, and with the Autoload flag
 * it requests product data at once. Each request locks the interface until OnProductsDataResponse
 * unlocks it and records whether price info arrived. RequestProductsInfo batches several offers
 * into one store call and then hands each offer its own result. In IsAllForFree mode, price
 * requests show "Free" and purchases report success without contacting the store.
 */
using System;
using Alpha;
using UnityEngine;
using Hive.InAppPurchases;

public class InAppOffer: GameOffer
{
	protected InAppProduct _product;
	protected InAppProduct _additionalProduct;

	private bool _hasProductInfo;
	private bool _purchasingInProgress;

	public InAppOffer()
	{
	}

	public static InAppOffer Create(InAppProduct product, InAppProduct additionalProduct = null, InAppOfferFlags flags = InAppOfferFlags.Autoload)
	{
		InAppOffer offer = new GameObject("InAppOffer").AddComponent<InAppOffer>();
		offer.Load(product, additionalProduct, Vector2.zero, flags);
		return offer;
	}

	#region KGUI Implementation
	public override int Layer
	{
		get
		{
			return this.gameObject.layer;
		}
		set
		{
			RuntimeTools.SetLayer(this.gameObject, value);
		}
	}
	#endregion

	#region Properties
	public InAppProduct Product
	{
		get 
		{ 
			return _product; 
		}
	}

	public InAppProduct AdditionalProduct
	{
		get
		{
			return _additionalProduct;
		}
	}
	#endregion

	#region Overrides

	public override void Load()
	{
		throw new NotSupportedException();
	}

	#endregion

	#region Methods

	public virtual void Load(InAppProduct product, InAppProduct additionalProduct, Vector2 size, InAppOfferFlags flags)
	{
		// A zero size means the caller gave none, so the default offer size is used.
		if(size == new Vector2())
		{
			size = GameOffer.OfferDefaultSize;
		}
		
		_size = size;
		_product = product;
		_additionalProduct = additionalProduct;

		// Flags are a bitmask, and only the Autoload bit starts the price request here.
		if((flags & InAppOfferFlags.Autoload) != 0)
		{
			this.RequestProductsData();
		}
		
		_isLoaded = true;
	}

	public static void RequestProductsInfo(params InAppOffer[] offers)
	{
		// In free mode no offer is locked; each offer receives a synthetic successful response.
		if(IsAllForFree)
		{
			for (int i = 0; i < offers.Length; i++)
			{
				 offers[i].SetProductAsFree();
			}
			return;
		}
		// request products info:
		InAppProduct[] products = new InAppProduct[offers.Length];
		for (int i = 0; i < offers.Length; i++)
		{
			products[i] = offers[i].Product;
			offers[i].LockInterface();
		}
		InAppPurchases.RequestProductsData(products, delegate(object sender, InAppEventArgs args)
		{
			for (int i = 0; i < offers.Length; i++)
			{
				bool succeeded = false;
				if(args.Succeeded)
				{
					// An offer succeeds only if the whole batch succeeded and its own product
					// reached PriceUpdated. So if the batch succeeds but one product is not
					// updated, only that offer gets Error and shows "N/A".
					succeeded = (offers[i].Product.State == InAppProductState.PriceUpdated);
				}
				InAppEventArgs offerinAppEventArgs = new InAppEventArgs(
					succeeded ? InAppResultCodes.Success : InAppResultCodes.Error
				);
				offerinAppEventArgs.Products = new InAppProduct[] {offers[i].Product};
				offers[i].OnProductsDataResponse(sender, offerinAppEventArgs);
			}
		});
	}

	public void RequestProductsData()
	{
		if(IsAllForFree)
		{
			this.SetProductAsFree();
			return;
		}
		this.LockInterface();
		// The second product is fetched in the same request so its price is filled as well.
		if(this._additionalProduct != null)
		{  // 2 продукта
			InAppPurchases.RequestProductsData(new[] {_product, _additionalProduct}, OnProductsDataResponse);
		}
		else
		{  // один продукт
			InAppPurchases.RequestProductsData(new[] {_product}, OnProductsDataResponse);
		}
	}

	private void SetProductAsFree()
	{
		_hasProductInfo = true;
		_product.FormattedPrice = "Free";
		
		InAppEventArgs offerinAppEventArgs = new InAppEventArgs(InAppResultCodes.Success);
		offerinAppEventArgs.Products = new InAppProduct[] {this._product};
		this.OnProductsDataResponse(this, offerinAppEventArgs);
	}

	protected virtual void OnProductsDataResponse(object sender, InAppEventArgs args)
	{
		if(!args.Succeeded)
		{
			_hasProductInfo = false;
			// On failure the label shows "N/A" instead of a stale price, and HasProductInfo stays
			// false so a later press can retry.
			_product.FormattedPrice = "N/A";
		}
		else
		{
			_hasProductInfo = true;
		}
		this.UnlockInterface();
	}

	public void Purchase()
	{
		
		// The free path skips OnBeforeAccepting and never sets PurchasingInProgress.
		if(IsAllForFree)
		{
			this.OnPurchaseResponse(this, new InAppEventArgs(InAppResultCodes.Success));
			return;
		}
		_purchasingInProgress = true;
		OnBeforeAccepting();
		InAppPurchases.PurchaseProduct(_product, OnPurchaseResponse);
	}

	public bool HasProductInfo
	{
		get 
		{ 
			return _hasProductInfo; 
		}
	}

	public bool PurchasingInProgress
	{
		get 
		{ 
			return _purchasingInProgress; 
		}
	}

	protected virtual void OnPurchaseResponse(object sender, InAppEventArgs args)
	{
		_purchasingInProgress = false;
		// The result is reported first. Saving and the purchase sound happen only after a
		// successful purchase.
		OnOfferResult(args.Succeeded ? GameOfferResultCode.Accepted : GameOfferResultCode.Rejected);

		if(args.Succeeded)
		{
			Player.RealPlayer.SaveToFile(null, true);
			SoundManager.Instance.PlaySfx("Audio/SFX/ui_buy");
		}
	}
	#endregion

}
