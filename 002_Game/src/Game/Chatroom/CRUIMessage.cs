/*
 * Fills one chat bubble in the chatroom list and holds the chat message model it reads from.
 * SetMessage sets the name, text and relative time, grows the bubble sprite to fit the text,
 * resizes the collider to match, and loads the icon. UIHeight then reports the bubble height.
 * ChatMessage builds its display name from name and account, and turns its Unix timestamp into an
 * elapsed-time string using system message text.
 */
namespace Game.Chatroom
{
  using System;
  using UnityEngine;
  using Game.Core.Common;
  using Game.Play;
  using Game.Chatroom;
  using Game.Play.Chat;
  using Game.Core.Form;
  using Game.Form.Table;
  using Game.Form.Row;
  using Game.Core.Gui.Component;
  using Game.Core.Extension;

  public class CRUIMessage : MonoBehaviour
  {
    [SerializeField]
    private UILabel _nameLabel;
    [SerializeField]
    private UILabel _messageLabel;
    [SerializeField]
    private UILabel _timeLabel;
    [SerializeField]
    private UISprite _charIcon;
    [SerializeField]
    private UISprite _chatSprite;
    //　UIHeight 68  , UISprite 167
    private int _labelHeight = 68;
    private int _spriteHeight = 167;

    [SerializeField]
    private BoxCollider _collider;

    private void Awake()
    {
      
    }

    private void Start()
    {
      
    }

    private void Update()
    {
      
    }

    public void SetMessage(ChatMessage msg)
    {
      _nameLabel.text = msg.fullName;
      _messageLabel.text = msg.message;
      _timeLabel.text = msg.timeString;

      // Text taller than 68 grows the sprite by the excess. A 100-high label gives 100 - 68 + 167
      // = 199, and the collider height becomes 219.
      if (_messageLabel.height > _labelHeight)
        _chatSprite.height = _messageLabel.height - _labelHeight + _spriteHeight;
      else
        _chatSprite.height = _spriteHeight;

      _collider.size = new Vector3(_collider.size.x, _chatSprite.height + 20  , _collider.size.z);

      //載入頭像
      //需顯示頭像才做動作
      if (msg.iconID != 0)
      {
        // Only reached for a nonzero iconID; an iconID of 0, the default, leaves the icon as it
        // was.
        var assingCtrl = _charIcon.gameObject.GetAddComponent<AssignAtlasCtrl>();
        assingCtrl.SetIconAtlasById(msg.iconID);
      }
    }

    public int UIHeight
    {
      get
      {
        return _chatSprite.height;
      }
    }
  }

  public class ChatMessage
  {
    public int charID = 2;
    public int iconID = 0;
    public string name = string.Empty;
    public string account = string.Empty;
    public string message = string.Empty;
    public long timestamp = 0;

    SysMsgDesignTable _sysMsgTable;

    public ChatMessage()
    {
      _sysMsgTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<SysMsgDesignTable>();
    }

    public string fullName
    {
      get
      {
        return string.Format("{0} ({1})", name, account);
      }
    }

    private string _timeStringTemp;
    public string timeString
    {
      get
      {
        var ret = "";

        // The current seconds since the Unix epoch, minus timestamp, give the age t in seconds. A
        // timestamp of 0 makes t the whole epoch time, which lands in the days bucket.
        double ts = (System.DateTime.UtcNow - new System.DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds;
        double t = ts - timestamp;
        SysMsgDesignData sdata;
        if (t < 60)
        {
          sdata = _sysMsgTable.GetDesignData(1621);
          ret = sdata.text;
        }
        else if (t < 3600)
        {
          sdata = _sysMsgTable.GetDesignData(1622);
          // Whole minutes are truncated; for example, t = 150 inserts "2" into the text of entry
          // 1622.
          ret = String.Format(sdata.text, ((int)(t / 60)).ToString());
        }
        else if (t < 86400)
        {
          sdata = _sysMsgTable.GetDesignData(1623);
          ret = String.Format(sdata.text, ((int)(t / 3600)).ToString());
        }
        else
        {
          sdata = _sysMsgTable.GetDesignData(1624);
          ret = String.Format(sdata.text, ((int)(t / 86400)).ToString());
        }

        return ret;
      }
    }
  }
}
