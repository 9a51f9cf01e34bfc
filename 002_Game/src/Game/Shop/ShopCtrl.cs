/*
 * Opens the store or token-bonus panel on demand, connects panel, shop and token-system events to
 * its handlers while it is open, and reports through two callbacks when the panel has finished
 * opening and when the player leaves. Each OpenShop overload and OpenTokeShop activates this
 * object and starts a coroutine. The coroutine waits for the panel to load, sets the player's shop
 * state, subscribes the handlers and shows the panel, after which IsOpened fires openedCb. Leaving
 * through the home button sets IsDone, which deactivates the object, and OnDisable then
 * unsubscribes the handlers. SetAnchor must be called before any open, because both loaders parent
 * the panel under _anchor.
 */
using System.Collections;
using UnityEngine;


using Game.Common;
using Game.Core.Common;
using Game.Core.Scene;
using Game.Core.Gui.Panel;
using Game.Core.Model.Character;
using Game.Gui.Panel;
using Game.Play.Shop;
using Game.Play;
using Game.Play.TokenSystem;
using Game.Form.Table;
using Game.Form.Row;
using Game.Scene;
using Game.Core.Form;

namespace Game.Shop
{
  public class ShopCtrl : MonoBehaviour
  {
    public delegate void ShopCtrlIsDone();
    public delegate void ShopCtrlIsOpened();

    /// <summary>
    /// Called from the IsDone setter after this object has been deactivated, once per open cycle;
    /// may be null.
    /// </summary>
    public ShopCtrlIsDone doneCb;
    /// <summary>
    /// Called when IsOpened turns true, either after the store panel reports its shop set or right
    /// after the token panel is shown; may be null.
    /// </summary>
    public ShopCtrlIsOpened openedCb;
    /// <summary>
    /// Parent transform for loaded panels; both loaders read _anchor.transform, so it must be set
    /// before opening.
    /// </summary>
    UIAnchor _anchor;

    bool _isDone;
    bool _isOpened;
    /// <summary>
    /// Only a change of value acts. Turning true deactivates this GameObject, which in Unity runs
    /// OnDisable and its unsubscribes immediately, and only then calls doneCb.
    /// </summary>
    public bool IsDone
    {
      get { return _isDone; }

      private set
      {
        if(_isDone != value)
        {
          _isDone = value;

          if(_isDone)
          {
            gameObject.SetActive(false);

            if(doneCb != null)
              doneCb();
          }
        }
      }
    }
    /// <summary>
    /// Fires openedCb only on a change from false to true, so each open cycle reports once.
    /// </summary>
    public bool IsOpened
    {
      get { return _isOpened; }

      private set
      {
        if(_isOpened != value)
        {
          _isOpened = value;

          if(_isOpened && openedCb != null)
            openedCb();
        }
      }
    }

    /// <summary>
    /// While the token system is disabled this returns before activating anything, so neither
    /// callback ever fires for the call.
    /// </summary>
    public void OpenTokeShop()
    {
      // check state limit
      if(!SingletonBase<Player>.Instance.PlayerTokenSystem.IsEnable)
      {
        return;
      }
      gameObject.SetActive(true);
      StartCoroutine(LoadTokePanel());
    }
    /// <summary>
    /// The overloads differ only in whether a ready CharCtrl or a character id is given and whether
    /// a background id is passed; 0 is used for whichever is left out.
    /// </summary>
    public void OpenShop(ShopId id, int charID, int bgID)
    {
      gameObject.SetActive(true);
      StartCoroutine(LoadPanel(id, null, charID, bgID));
    }
    public void OpenShop(ShopId id, CharCtrl ctrl, int bgID)
    {
      gameObject.SetActive(true);
      StartCoroutine(LoadPanel(id, ctrl, 0, bgID));
    }
    public void OpenShop(ShopId id, int charID)
    {
      gameObject.SetActive(true);
      StartCoroutine(LoadPanel(id, null, charID, 0));
    }
    public void OpenShop(ShopId id, CharCtrl ctrl)
    {
      gameObject.SetActive(true);
      StartCoroutine(LoadPanel(id, ctrl, 0, 0));
    }
    /// <summary>
    /// Moves an existing model under the model position of the visible panel: the store panel when
    /// it exists and is active, otherwise the token-bonus panel.
    /// </summary>
    public void SetCharCtrl(CharCtrl ctrl)
    {
      PanelStore panel = SingletonBase<PanelManager>.Instance.GetPanel<PanelStore>("panel_store");
      if(panel == null || !panel.IsActive)
        panel = SingletonBase<PanelManager>.Instance.GetPanel<PanelStore>("panel_tokenbonus");

      ctrl.transform.parent = panel.modelPosition.transform;
      ctrl.transform.position = panel.modelPosition.transform.position;

      panel.ModelCtrl = ctrl;
    }
    public void SetAnchor(UIAnchor anchor)
    {
      _anchor = anchor;
    }
    void Awake()
    {

    }
    /// <summary>
    /// The flag setters compare against the old value, so clearing both here is what lets the next
    /// open report done and opened again.
    /// </summary>
    void OnEnable()
    {
      IsDone = false;
      IsOpened = false;
    }
    void Start()
    {
    }
    void Update()
    {

    }
    /// <summary>
    /// Skipped while GameRuntime reports shutdown. Otherwise removes the handlers that either
    /// loader adds, including the token-system handlers after a store open, where they were not
    /// added.
    /// </summary>
    void OnDisable()
    {
      if(GameRuntime.IsShuttingDown)
        return;

      PanelStore panel = SingletonBase<PanelManager>.Instance.GetPanel<PanelStore>("panel_store");
      if(panel == null)
        panel = SingletonBase<PanelManager>.Instance.GetPanel<PanelStore>("panel_tokenbonus");

      panel.Event.RemoveListener(PanelStoreEventType.HOME_ON_CLICK, HomeOnClick);

      SingletonBase<Player>.Instance.PlayerShop.Event.RemoveListener(ShopEventType.SET_LIST_COMPLETE, SetListComplete);
      SingletonBase<Player>.Instance.PlayerShop.Event.RemoveListener(ShopEventType.BUY_REPLY, BuyReply);

      SingletonBase<Player>.Instance.PlayerTokenSystem.Event.RemoveListener(TokenSystemEventType.ADD_TOKEN_COUNT, UpdateToken);
      SingletonBase<Player>.Instance.PlayerTokenSystem.Event.RemoveListener(TokenSystemEventType.GET_EXCHANGE_DATA, UpdateToken);
      SingletonBase<Player>.Instance.PlayerTokenSystem.Event.RemoveListener(TokenSystemEventType.BUY_FINISH, GetRewardFin);
      SingletonBase<Player>.Instance.PlayerTokenSystem.Event.RemoveListener(TokenSystemEventType.REMOVE_EXCHANGE_DATA, UpdateToken);
    }
    void OnDestroy()
    {

    }

    /// <summary>
    /// Hides the visible panel, hands the character back to the home scene when that is the current
    /// scene, then sets IsDone. UpdateToken also calls this with a null event, which the body never
    /// reads.
    /// </summary>
    void HomeOnClick(PanelStoreEvent e)
    {
      PanelStore panel = SingletonBase<PanelManager>.Instance.GetPanel<PanelStore>("panel_store");
      if(panel == null || !panel.IsActive)
        panel = SingletonBase<PanelManager>.Instance.GetPanel<PanelStore>("panel_tokenbonus");
      panel.SetActive(false);

      // sking follow char
      SceneHome sceneHome = SingletonBase<SceneManager>.Instance.CurScene as SceneHome;
      if(sceneHome != null)
      {
        sceneHome.ResetCharCtrl();
      }

      IsDone = true;
    }
    /// <summary>
    /// Passes the finished list for e.shopID to the visible panel; LoadPanel polls that panel's
    /// IsSetShopComplete before reporting opened.
    /// </summary>
    void SetListComplete(ShopEvent e)
    {
      PanelStore panel = SingletonBase<PanelManager>.Instance.GetPanel<PanelStore>("panel_store");
      if(panel == null || !panel.IsActive)
        panel = SingletonBase<PanelManager>.Instance.GetPanel<PanelStore>("panel_tokenbonus");

      panel.SetShopList(e.shopID);
    }
    /// <summary>
    /// Hands the purchase result code, together with the shop, product and amount it refers to, to
    /// the visible panel, then has the panel refresh. Returns quietly if neither panel is found.
    /// </summary>
    void BuyReply(ShopEvent e)
    {
      ShopBuyErrno errno = e.buyErrno;
      PanelStore panel = SingletonBase<PanelManager>.Instance.GetPanel<PanelStore>("panel_store");
      if(panel == null || !panel.IsActive)
        panel = SingletonBase<PanelManager>.Instance.GetPanel<PanelStore>("panel_tokenbonus");

      if(panel == null)
        return;

      int shopID = e.rpShopID;
      int productID = e.rpProductID;
      int amount = e.rpAmount;

      panel.BuyProductRply(errno, shopID, productID, amount);
      panel.UpdateAfterBuyProduct();
    }
    /// <summary>
    /// e.Value holds the achievement id that was bought. Its design row supplies the reward item
    /// and count for a change notice, and then the token display is refreshed.
    /// </summary>
    void GetRewardFin(TokenSystemEvent e)
    {
      int achieveID = (int)e.Value;

      TokenAchievementDesignTable table = SingletonBase<DesignTableManager>.Instance.GetDesignTable<TokenAchievementDesignTable>();
      TokenAchievementDesignData data = table.GetDesignData(achieveID);
      ChangeNoticeData notice_data = new ChangeNoticeData(NoticeType.ItemChange);
      notice_data.SetChangeIdAndValue(data.rewardItem, data.rewardCount);
      SingletonBase<SceneGlobal>.Instance.ShowChangeNotice(notice_data, null);
      UpdateToken(null);
    }
    /// <summary>
    /// If the token system has become disabled, shows the exchange-over message with HomeOnClick as
    /// its callback and stops. Otherwise refreshes the token info on the token-bonus panel.
    /// </summary>
    void UpdateToken(TokenSystemEvent e)
    {
      if(!SingletonBase<Player>.Instance.PlayerTokenSystem.IsEnable)
      {
        SingletonBase<SceneGlobal>.Instance.ShowInfoMsg(SysMsgID.TokenExchangeOver, () =>
        {
          HomeOnClick(null);
        });
        return;
      }
      PanelStore panel = SingletonBase<PanelManager>.Instance.GetPanel<PanelStore>("panel_tokenbonus");
      panel.UpdateTokenInfo();
    }
    /// <summary>
    /// Waits for the store panel to load under _anchor. It then records the shop id and chooses the
    /// Mall panel type for ShopId.Global and the Store type for any other id.
    /// </summary>
    IEnumerator LoadPanel(ShopId id, CharCtrl ctrl, int charID, int bgID)
    {
      LoadPanelRequest req = SingletonBase<PanelManager>.Instance.LoadPanel("panel_store", _anchor.transform);
      while(!req.IsDone)
        yield return null;

      SingletonBase<Player>.Instance.PlayerShop.nowShopID = (int)id;
      if(id != ShopId.Global)
        SingletonBase<Player>.Instance.PlayerShop.panelType = PanelType.Store;
      else
        SingletonBase<Player>.Instance.PlayerShop.panelType = PanelType.Mall;

      // Handlers are added only once the panel exists; OnDisable removes them.
      PanelStore panel = SingletonBase<PanelManager>.Instance.GetPanel<PanelStore>("panel_store");
      panel.Event.AddListener(PanelStoreEventType.HOME_ON_CLICK, HomeOnClick);

      SingletonBase<Player>.Instance.PlayerShop.Event.AddListener(ShopEventType.SET_LIST_COMPLETE, SetListComplete);
      SingletonBase<Player>.Instance.PlayerShop.Event.AddListener(ShopEventType.BUY_REPLY, BuyReply);

      // A given CharCtrl is moved onto the panel's model position and charID is ignored; without
      // one, the panel receives charID.
      if(ctrl != null)
      {
        ctrl.transform.parent = panel.modelPosition.transform;
        ctrl.transform.position = panel.modelPosition.transform.position;

        panel.ModelCtrl = ctrl;
      }
      else
      {
        panel.SetCharID(charID);
      }

      panel.SetBg(bgID);

      // open shop window
      panel.SetActive(true);

      // Opened is reported only once the panel reports its shop set, which may take several
      // frames.
      while(!panel.IsSetShopComplete)
        yield return null;

      IsOpened = true;
    }
    /// <summary>
    /// Follows the same flow for the token-bonus panel, with the Token panel type and no shop id.
    /// The home scene's current character is borrowed as the model, and outside the home scene no
    /// model is set. Token-system events are subscribed as well, and opened is reported as soon as
    /// the panel is shown, without waiting for a list.
    /// </summary>
    IEnumerator LoadTokePanel()
    {
      LoadPanelRequest req = SingletonBase<PanelManager>.Instance.LoadPanel("panel_tokenbonus", _anchor.transform);
      while(!req.IsDone)
        yield return null;

      SingletonBase<Player>.Instance.PlayerShop.panelType = PanelType.Token;
      PanelStore panel = SingletonBase<PanelManager>.Instance.GetPanel<PanelStore>("panel_tokenbonus");

      SceneHome sceneHome = SingletonBase<SceneManager>.Instance.CurScene as SceneHome;
      if(sceneHome != null)
      {
        panel.ModelCtrl = sceneHome.GetCharCtrl();
        panel.ModelCtrl.transform.parent = panel.modelPosition.transform;
        panel.ModelCtrl.transform.position = panel.modelPosition.transform.position;
      }

      panel.Event.AddListener(PanelStoreEventType.HOME_ON_CLICK, HomeOnClick);

      SingletonBase<Player>.Instance.PlayerShop.Event.AddListener(ShopEventType.SET_LIST_COMPLETE, SetListComplete);
      SingletonBase<Player>.Instance.PlayerShop.Event.AddListener(ShopEventType.BUY_REPLY, BuyReply);

      SingletonBase<Player>.Instance.PlayerTokenSystem.Event.AddListener(TokenSystemEventType.REMOVE_EXCHANGE_DATA, UpdateToken);
      SingletonBase<Player>.Instance.PlayerTokenSystem.Event.AddListener(TokenSystemEventType.ADD_TOKEN_COUNT, UpdateToken);
      SingletonBase<Player>.Instance.PlayerTokenSystem.Event.AddListener(TokenSystemEventType.GET_EXCHANGE_DATA, UpdateToken);
      SingletonBase<Player>.Instance.PlayerTokenSystem.Event.AddListener(TokenSystemEventType.BUY_FINISH, GetRewardFin);

      // open shop window
      panel.SetActive(true);

      IsOpened = true;
    }
  }
}
