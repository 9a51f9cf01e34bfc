/*
 * Queues clothing level-up results and shows them one at a time. AddNotice appends to the queue,
 * and Play starts playback, first loading the result panel under the anchor if it is not yet
 * loaded. PlayNotice takes the head of the queue. A max-level result is shown as an info message
 * whose click calls NoticeOnClick; any other result is shown on the panel, whose leave-finished
 * event calls PlayFinished. Both handlers clear _playing and call PlayNotice again, so the queue
 * drains until it is empty.
 */
namespace Game.Clothes
{
  using Game.Core.Gui.Panel;
  using Game.Play;
  using Game.Core.Common;
  using Game.Core.Form;
  using Game.Gui.Panel;
  using Game.Core.Scene;
  using Game.Play.Clothes;
  using Game.Common;
  using Game.Form.Row;
  using Game.Form.Table;
  using System.Collections;
  using System.Collections.Generic;
  using UnityEngine;

  /// <summary>
  /// 服レベルアップ結果演出ストック
  /// </summary>
  public class ClothesLvUpCtrl : MonoBehaviour
  {
    private List<ClothesLvUpNotice> _list;
    private bool _playing;
    private PanelBreakThrough _clothesLvUpUI;

    /// <summary>
    /// アンカーテーブル
    /// </summary>
    private UIAnchor _anchor;

    /// <summary>
    /// ☆5最大レベルの時貰えるもの
    /// </summary>
    private int _giveItemId;

    /// <summary>
    /// ☆5最大レベルの時貰える量
    /// </summary>
    private int _giveAmount;

    /// <summary>
    /// Must be called before the first Play, since LoadPanel parents the panel to this anchor's
    /// transform.
    /// </summary>
    public void SetAnchor(UIAnchor anchor)
    {
      _anchor = anchor;
    }

    /// <summary>
    /// 服のレベルアップ結果追加
    /// </summary>
    /// <param name="notice"></param>
    public void AddNotice(ClothesLvUpNotice notice)
    {
      // The list is created lazily, and PlayNotice treats a null list as empty.
      if (_list == null)
        _list = new List<ClothesLvUpNotice>();

      _list.Add(notice);
    }

    /// <summary>
    /// 演出スタート
    /// </summary>
    public void Play()
    {
      if(_clothesLvUpUI == null)
        StartCoroutine(LoadPanel());
      else
        PlayNotice();
    }

    /// <summary>
    /// 結果パネルロード
    /// </summary>
    /// <returns></returns>
    private IEnumerator LoadPanel()
    {
      var req = SingletonBase<PanelManager>.Instance.LoadPanel(PanelNameDefine.PANEL_CLOTHES_LV_UP, _anchor.transform);
      while (!req.IsDone)
        yield return null;

      _clothesLvUpUI = req.Panel as PanelBreakThrough;
      _clothesLvUpUI.Event.AddListener<PanelBreakThroughEvent>(PanelBreakThroughEvent.EVENT_LEAVE_FINISHED, PlayFinished);
      // The panel starts hidden; PlayNotice activates it only for results below max level.
      _clothesLvUpUI.gameObject.SetActive(false);
      PlayNotice();
    }

    /// <summary>
    /// 結果演出クリック
    /// </summary>
    private void NoticeOnClick()
    {
      //アイテム交換不要警告
      if (_giveItemId != 0 && _giveAmount != 0)
      {
        // The give item stored by PlayNotice is announced once, after the max-level message is
        // clicked, then cleared so it is not shown again.
        var notice = new ChangeNoticeData(NoticeType.ItemChange);
        notice.SetChangeIdAndValue(_giveItemId, _giveAmount);
        SingletonBase<SceneGlobal>.Instance.ShowChangeNotice(notice, null);
        _giveItemId = 0;
        _giveAmount = 0;
      }

      _playing = false;
      PlayNotice();
    }

    /// <summary>
    /// 結果を見る
    /// </summary>
    private void PlayNotice()
    {
      // While one result is on screen, _playing blocks another, and calls made meanwhile return
      // without doing anything.
      if (_list != null && _list.Count > 0 && !_playing)
      {
        _playing = true;
        
        //服データ
        var notice = _list[0];

        if(notice.isMaxLv)
        {
          var itemTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<ItemDesignTable>();
          var itemData = itemTable.GetDesignData(notice.itemId);

          //交換アイテム表示
          if (notice.giveItemId != 0 && notice.giveAmount != 0)
          {
            // The item id and amount are kept so that NoticeOnClick can show the change notice
            // after this message is dismissed.
            var itemData2 = itemTable.GetDesignData(notice.giveItemId);
            _giveItemId = notice.giveItemId;
            _giveAmount = notice.giveAmount;

            SingletonBase<SceneGlobal>.Instance.ShowInfoMsg(SysMsgID.ClothesMaxGiveItemNotice, NoticeOnClick, itemData.name, itemData2.name, notice.giveAmount);
          }
          else
            SingletonBase<SceneGlobal>.Instance.ShowInfoMsg(SysMsgID.ClothesMaxNotice, NoticeOnClick, itemData.name);
        }
        else
        {
          //服のレベルから服情報取得
          int level = SingletonBase<Player>.Instance.PlayerClothes.GetClothesLevel(notice.itemId);
          var itemTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<ItemDesignTable>();
          var itemData = itemTable.GetDesignData(notice.itemId);

          var clothTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<ClothDesignTable>();
          var clothData = clothTable.GetDesignData(itemData.foreignId);

          // The panel shows the player's current level for the item, read now rather than taken
          // from the notice.
          _clothesLvUpUI.SetSDModel(clothData);
          _clothesLvUpUI.SetData(level, SingletonBase<Player>.Instance.PlayerClothes.IsMaxLevel(notice.itemId), itemData.name);
          _clothesLvUpUI.gameObject.SetActive(true);
          _clothesLvUpUI.PlayTweenGroup(PanelBreakThroughTweenGroup.Entering, true);
        }
        
        // The head is removed as soon as it is shown, so the next PlayNotice takes the following
        // result.
        _list.RemoveAt(0);
      }
    }

    /// <summary>
    /// 結果演出終わった
    /// </summary>
    private void PlayFinished(PanelBreakThroughEvent e)
    {
      _playing = false;
      PlayNotice();
    }

    private void Awake()
    {

    }

    private void Start()
    {
    }

    private void OnEnable()
    {
      if(_clothesLvUpUI != null)
        _clothesLvUpUI.Event.AddListener<PanelBreakThroughEvent>(PanelBreakThroughEvent.EVENT_LEAVE_FINISHED, PlayFinished);
    }

    private void OnDisable()
    {
      // The finish listener is removed when this object is disabled and added back in
      // OnEnable.
      if(_clothesLvUpUI != null)
        _clothesLvUpUI.Event.RemoveListener<PanelBreakThroughEvent>(PanelBreakThroughEvent.EVENT_LEAVE_FINISHED, PlayFinished);
    }

    private void OnDestroy()
    {
      _clothesLvUpUI = null;
    }

    private void Update()
    {
    }
  }
}
