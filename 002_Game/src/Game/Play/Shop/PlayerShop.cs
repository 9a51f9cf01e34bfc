/*
 * Keeps the client's shop state and exchanges shop commands with the server. Product lists are
 * stored per shop and filled from the open-shop reply, while buy and gacha results become notices
 * and ShopEvent dispatches. Requests go out as ShopRpcReq operations created through
 * AsyncOpManager. Every server reply enters OnClientCmdReceived, which reads the error number,
 * updates state and dispatches events, and only then completes the matching request.
 */
using System;
using System.Collections.Generic;
using Game.Common;
using Game.Core.Async;
using Game.Core.Common;
using Game.Core.Event;
using Game.Core.Form;
using Game.Core.Scene;
using Game.Form.Row;
using Game.Form.Table;
using Game.Play.Session;
using Game.Scene.Global;
using SolbeNix;
using TitanUtil;
using UnityEngine;

namespace Game.Play.Shop
{
	public sealed class PlayerShop
	{
		/// <summary>
		/// Positions in each product's integer array from the open-shop JSON: product id first,
		/// current amount second.
		/// </summary>
		private const int idxID = 0;
		private const int idxAmount = 1;

		public EventDispatcher<ShopEvent> Event;

		public PanelType panelType;
		/// <summary>
		/// The outer key is the shop id and the inner key is the product id.
		/// </summary>
		private Dictionary<int, Dictionary<int, ProductInfo>> _shopList = new Dictionary<int, Dictionary<int, ProductInfo>>();

		public bool _openStoreFl;

		public int moneyKc;
		public int moneyFranc;
		public int nowShopID;

		public int gachaNumber;
		public int gachaID;
		public List<int> gachaItem = new List<int>();
		public bool _waitGacha;
		private bool _tutorialClickMall;
		private bool _closeGacha;

		private Dictionary<int, int> _lastOpenStoreDay = new Dictionary<int, int>();

		public PlayerShop()
		{
			Event = new EventDispatcher<ShopEvent>();
			moneyKc = 0;
			moneyFranc = 0;

			nowShopID = 1;
			gachaID = 0;
			_waitGacha = false;
			_openStoreFl = false;
			panelType = PanelType.Mall;
			_tutorialClickMall = false;
			_closeGacha = false;
		}

		public Dictionary<int, Dictionary<int, ProductInfo>> ShopList
		{
			get { return _shopList; }
			set { _shopList = value; }
		}

		public bool OpenStoreFl
		{
			get { return _openStoreFl; }
			set { _openStoreFl = value; }
		}

		public Dictionary<int, int> LastOpenStoreDay
		{
			get { return _lastOpenStoreDay; }
			set { _lastOpenStoreDay = value; }
		}

		public bool TutorialClickMall
		{
			get { return _tutorialClickMall; }
			set { _tutorialClickMall = value; }
		}

		public bool CloseGachaFl
		{
			get { return _closeGacha; }
			set { _closeGacha = value; }
		}

		/// <summary>
		/// Returns an opened shop's product ids ordered by design-table group, lowest first, or an
		/// empty array for an unknown shop. List.Sort is not stable, so ids with equal groups have
		/// no fixed order.
		/// </summary>
		public int[] GetIds(int shopId)
		{
			if (!_shopList.ContainsKey(shopId))
			{
				return new int[0];
			}

			List<int> idList = new List<int>(_shopList[shopId].Keys);
			ShopDesignTable tbl = SingletonBase<DesignTableManager>.Instance.GetDesignTable<ShopDesignTable>();
			idList.Sort((int x, int y) =>{
				ShopDesignData lData = tbl.GetDesignData(x);
				ShopDesignData rData = tbl.GetDesignData(y);
				if(lData.group > rData.group)
					return 1;
				if(lData.group < rData.group)
					return -1;
				return 0;
			});
			return idList.ToArray();
		}

		/// <summary>
		/// Rebuilds one shop's product list from the open reply. intArgs[1] is the shop id, and
		/// strArgs[0] is a JSON object whose values are [product id, current amount] arrays.
		/// </summary>
		public void SetShopList(List<uint> intArgs, List<string> strArgs)
		{
			ShopDesignTable shopTbl = SingletonBase<DesignTableManager>.Instance.GetDesignTable<ShopDesignTable>();
			string jsonResult = strArgs[0];
			int shopID = (int)intArgs[1];

			// An empty reply still dispatches a Dummy event for the shop but leaves its list as it
			// was.
			if (jsonResult == string.Empty)
			{
				Event.Dispatch((int)ShopEvent.Cmd.Dummy, new ShopEvent(shopID));
				return;
			}

			if (!_shopList.ContainsKey(shopID)) _shopList[shopID] = new Dictionary<int, ProductInfo>();

			Dictionary<string, int[]> resultDic;
			int evtShopID = shopID;

			try
			{
				resultDic = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, int[]>>(jsonResult);

			}
			catch (Exception e)
			{
				TitanUtil.Log.Warn("result decode error: {0}", e.Message);
				Event.Dispatch((int)ShopEvent.Cmd.Dummy, new ShopEvent(evtShopID));
				return;
			}

			// The JSON literal null decodes to null, and this path returns without dispatching any
			// event.
			if (resultDic == null)
			{
				return;
			}

			// The list is cleared only after a successful decode, so a reply that fails to decode
			// keeps the previous list.
			_shopList[shopID].Clear();

			foreach (KeyValuePair<string, int[]> kvPair in resultDic)
			{
				int productId = kvPair.Value[idxID];
				int nowAmount = kvPair.Value[idxAmount];

				ProductInfo productInfo = new ProductInfo();
				productInfo.productID = productId;
				productInfo.nowItemAmount = nowAmount;

				ShopDesignData data = shopTbl.GetDesignData(productId);
				// Products missing from the design table are left out of the list.
				if (data == null)
					continue;

				productInfo.itemAmount = data.itemAmount;
				productInfo.shopID = data.shopID;
				productInfo.itemID = data.itemID;
				
				productInfo.currencyType = data.currentyType;
				
				productInfo.value = data.value;
				productInfo.sale = data.sale;

				// A positive sale overrides value: value 100 with sale 80 gives price 80, and sale
				// 0 gives price 100.
				if (productInfo.sale > 0)
					productInfo.price = productInfo.sale;
				else
					productInfo.price = productInfo.value;
				
				productInfo.limited = shopTbl.GetDesignData(productId).limited;

				// When two entries carry the same product id, the later one replaces the earlier,
				// because Add alone would throw on a duplicate key.
				if (_shopList[shopID].ContainsKey(productId)) _shopList[shopID].Remove(productId);

				_shopList[shopID].Add(productId, productInfo);
			}

			Event.Dispatch((int)ShopEvent.Cmd.Dummy, new ShopEvent(evtShopID));
		}

		/// <summary>
		/// Handles a buy reply by reading fields at ShopReadIndex positions. On success it stores
		/// the product's new amount, which requires that shop and product to be loaded in _shopList
		/// already. It then shows either the reward actions decoded from the JSON or a plain
		/// item-change notice.
		/// </summary>
		private void BuyProductFinish(List<uint> args, List<string> strs)
		{
			ShopBuyErrno errid = (ShopBuyErrno)args[(int)ShopReadIndex.ERROR_ID];

			if( errid == ShopBuyErrno.Success ){
				int shopID = (int)args[(int)ShopReadIndex.SHOP_ID];
				int productID = (int)args[(int)ShopReadIndex.PRODUCT_ID];
				int amount = (int)args[(int)ShopReadIndex.AMOUNT];

				_shopList[shopID][productID].nowItemAmount = amount;
				
				string json = strs[(int)ShopReadIndex.REWARD];
				SceneGlobalItem.ConsumeActions acts = SingletonBase<SceneGlobal>.Instance.Item.ConvertConsumeActions(json);

				if( acts != null ){
					Action endCB = ()=>{
						SingletonBase<SceneGlobal>.Instance.Item.ExecuteConsumeRoundEnd(acts);
						SingletonBase<Player>.Instance.PlayerClothes.PlayLevelUpNotice();
					};
					SingletonBase<SceneGlobal>.Instance.Item.ExecuteConsumeNoticeData(acts, endCB);
				}else{
					int itemID = _shopList[shopID][productID].itemID;
					int itemAmount = _shopList[shopID][productID].itemAmount;
					ItemDesignTable itemTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<ItemDesignTable>();
					var itemData = itemTable.GetDesignData(itemID);
					
					// Audiograph pieces get no item-change notice, but the level-up notice still
					// plays.
					if(itemData.type != (int)Game.Backpack.ItemType.AUDIOGRAPH_PIECE){
						ChangeNoticeData cData = new ChangeNoticeData(NoticeType.ItemChange);
						cData.SetChangeIdAndValue(itemID, itemAmount);
						SingletonBase<SceneGlobal>.Instance.ShowChangeNotice(cData);
					}
					SingletonBase<Player>.Instance.PlayerClothes.PlayLevelUpNotice();
				}

				SingletonBase<SceneGlobal>.Instance.ShowAchievementHint();
			}
			// This is dispatched on failure too, and the event carries the buy error number.
			Event.Dispatch((int)ShopEvent.Cmd.BuyProduct, new ShopEvent(args, (int)ShopEvent.Cmd.BuyProduct));
		}
		

		public void GachaFinish(List<uint> args)
		{
			Event.Dispatch((int)ShopEvent.Cmd.Gacha, new ShopEvent(args, (int)ShopEvent.Cmd.Gacha));
		}

		public void SetNextOpenStore()
		{
			_openStoreFl = true;
		}

		/// <summary>
		/// 发送开商店请求
		/// </summary>
		/// <param name="shopID"></param>
		/// <returns></returns>
		public ShopRpcReq SendOpenShopReq(int shopID)
		{
			List<uint> int_args = new List<uint>();
			int_args.Add((uint)shopID);
			ShopRpcReq req = SendServerReq(ShopRpcCmd.OpenReq, int_args, null);
			return req;
		}

		/// <summary>
		/// Integer arguments are sent in this order: shop, product, currency type, money, amount.
		/// Each one is cast to uint.
		/// </summary>
		public ShopRpcReq SendBuyReq(int shopID, int productID, int currencyType, int money, int amount)
		{
			List<uint> int_args = new List<uint>();
			int_args.Add((uint)shopID);
			int_args.Add((uint)productID);
			int_args.Add((uint)currencyType);
			int_args.Add((uint)money);
			int_args.Add((uint)amount);
			ShopRpcReq req = SendServerReq(ShopRpcCmd.BuyReq, int_args, null);
			return req;
		}

		public ShopRpcReq SendGachaReq(int gacgaID, PickupType type)
		{
			List<uint> int_args = new List<uint>();
			int_args.Add((uint)gacgaID);
			int_args.Add((uint)type);
			ShopRpcReq req = SendServerReq(ShopRpcCmd.GachaReq, int_args, null);
			
			return req;
		}


		/// <summary>
		/// 發送Server包
		/// </summary>
		/// <param name="cmd"></param>
		/// <param name="intArgs"></param>
		/// <param name="strArgs"></param>
		/// <returns></returns>
		public ShopRpcReq SendServerReq(ShopRpcCmd cmd, List<uint> intArgs, List<string> strArgs)
		{
			// Execute runs only when the new request has no error yet. The request is returned
			// either way, so callers must check Error.
			ShopRpcReq req = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<ShopRpcReq>(7f);
			if( req.Error == null ){
				req.Execute(cmd, intArgs, strArgs);
			}
			return req;
		}

		public void OnClientCmdReceived(ShopRpcCmd cmd, ulong id, List<uint> intArgs, List<string> strArgs)
		{
			// The first integer is the error number. SetShopList reads the shop id from index 1 of
			// the same list.
			ShopRpcErrno err = (ShopRpcErrno) intArgs[0];

			// On an error, only OpenReply dispatches an event, a Dummy with shop id 0. Failed buy
			// and gacha replies dispatch nothing here.
			if ( err != ShopRpcErrno.Success )
			{
				switch( cmd )
				{
				case ShopRpcCmd.OpenReply:
					Event.Dispatch((int)ShopEvent.Cmd.Dummy, new ShopEvent(0));
					break;
				}
			}else{
				switch( cmd )
				{
				case ShopRpcCmd.OpenReply:
					SetShopList(intArgs, strArgs);
					break;
				case ShopRpcCmd.BuyRply:
					BuyProductFinish(intArgs, strArgs);
					break;
				case ShopRpcCmd.GachaRply:
					GachaFinish(intArgs);
					break;
				default:
					break;
				}
			}

			// The matching request is completed after the events above, with null on success or
			// with a ShopException mapped from the error.
			if (SingletonBase<AsyncOpManager>.Instance.HasManagedAsyncOp(id))
			{
				ShopRpcReq req;
				req = SingletonBase<AsyncOpManager>.Instance.GetManagedAsyncOp<ShopRpcReq>(id);
				req.Done(ShopRpcReq.ToShopException(err));
			}

		}



	}

	/// <summary>
	/// Async operation for one shop RPC. OnExecute sends the command and the integer and string
	/// lists along with the operation's Id.
	/// </summary>
	public class ShopRpcReq : AsyncOpBase
	{
		private ShopException _shopException;

		public ShopRpcReq(ulong id, float timeout) : base(id, timeout)
		{
			_shopException = null;

		}

		protected override void OnExecute(params object[] args)
		{
			ShopRpcCmd cmd = (ShopRpcCmd)args[0];
			List<uint> intArgs = args[1] as List<uint>;
			List<string> strArgs = args[2] as List<string>;

			SendShopServerCmd(cmd, Id, intArgs, strArgs);
		}


		/// <summary>
		/// Lazily converts the base class's internal error and caches the result: error 4 becomes
		/// code 16, and any other becomes code 17 with its text.
		/// </summary>
		public ShopException ShopException {
			get {
				if (_shopException == null && InternalError != null) {
					switch (InternalError.No) {
					case 4:
						_shopException = new ShopException(16);
						break;
					default:
						_shopException = new ShopException(17, InternalError.ToString());
						break;
					}
				}
				return _shopException;
			}
		}

		public override ExceptionBase Error {
			get {
				return ShopException;
			}
		}

		/// <summary>
		/// set as done with error
		/// </summary>
		/// <param name="shopException"></param>
		public void Done(ShopException shopException)
		{
			// The exception is stored here, and the base class is completed with null, so Error
			// returns this value.
			_shopException = shopException;
			base.Done(null);
		}
		
		#region Helper methods
		
		/// <summary>
		/// Convert to ShopException
		/// </summary>
		public static ShopException ToShopException(ShopRpcErrno errno, params object[] args)
		{
			switch( errno ){
			case ShopRpcErrno.Success:
				return null;
			case ShopRpcErrno.CooldownNotOver:
				return new ShopException(32);
			}
			// Any errno other than success or cooldown becomes code 33 and carries the errno
			// itself.
			return new ShopException(33, errno);
		}
		
		protected static void SendShopServerCmd(ShopRpcCmd cmd, ulong id, List<uint> intArgs, List<string> strArgs)
		{
			SolbeNix.ServerRpc.PlayerShopServerCmd((uint)cmd, id, intArgs, strArgs);
		}
		
		#endregion
	}

	/// <summary>
	/// One product, merged from the server's open-shop reply and the shop design table; price is
	/// the sale when it is positive and the value otherwise.
	/// </summary>
	[Serializable]
	public class ProductInfo
	{
		public int productID;
		public int shopID;
		public int itemID;
		public int itemAmount;
		public int currencyType;
		public int value;
		public int sale;
		public int limited;
		public int nowItemAmount;
		public int price;
	}
}
