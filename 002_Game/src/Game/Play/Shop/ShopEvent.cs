/*
 * Payload for shop events, and the constructor chooses what to fill from the event type. For a buy
 * it sets the error and, on success, the shop, product and amount, with all three set to -1 on
 * failure. For a gacha it sets the error and the picked items.
 */
using System.Collections.Generic;
using Game.Core.Event;

using UnityEngine;
using Random = UnityEngine.Random;

namespace Game.Play.Shop
{
	public class ShopEvent : EventBase
	{
		public enum Cmd
		{
			Dummy = 1,
			BuyProduct,
			Gacha
		}
		
		//	enum shop open
		public int shopID = 0;
		
		//	enum shop buy
		public ShopBuyErrno buyErrno = ShopBuyErrno.Success;
		
		//	enum shop gacha
		public ShopGachaErrno gachaErrno = ShopGachaErrno.Success;
		
		//	value
		public int rpShopID;
		public int rpProductID;
		public int rpAmount;
		
		public int[] pickupItems = null;

		public ShopEvent(){}
		public ShopEvent(int arg){
			shopID = arg;
		}

		public ShopEvent(ShopBuyErrno arg){
			buyErrno = arg;
		}

		public ShopEvent(List<uint> args, int eventType)
		{
			if (eventType == (int)Cmd.BuyProduct)
			{
				SetBuyInfo(args);
			}else if( eventType == (int)Cmd.Gacha ){
				SetGachaInfo(args);
			}
		}
		
		private void SetBuyInfo(List<uint> args)
		{
			this.buyErrno	=	(ShopBuyErrno)args[(int)ShopReadIndex.ERROR_ID];
			if( this.buyErrno == ShopBuyErrno.Success )
			{
				this.rpShopID		=	(int)args[(int)ShopReadIndex.SHOP_ID];
				this.rpProductID	=	(int)args[(int)ShopReadIndex.PRODUCT_ID];
				this.rpAmount		=	(int)args[(int)ShopReadIndex.AMOUNT];
			}else{
				this.rpShopID		=	-1;
				this.rpProductID	=	-1;
				this.rpAmount		=	-1;
			}
		}

		private void SetGachaInfo(List<uint> args)
		{
			this.gachaErrno	=	(ShopGachaErrno)args[(int)ShopReadIndex.ERROR_ID];
			int size = args.Count;

			// The array always has eleven slots. Integers from index 2 onward are copied in order
			// and unused slots stay 0, so five arguments fill slots 0 to 2.
			pickupItems = new int[11];
			for( int i = 0 ; i < size-2 ; i ++ ){
				pickupItems[i] = (int)args[i+2];
			}
		}
	}
}
