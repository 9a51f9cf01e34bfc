/*
 * Scrolls chat messages from other players across the screen one at a time, and can play a sound
 * for each incoming batch. ReceiveMessage queues messages in _msgList. PlayMarquee shows the head
 * of the queue and starts the position tween. TweenOnFinished drops that head and either starts
 * the next message or hides the UI. The _playing flag keeps only one scroll running, and both
 * settings are read again from ClientPrefs each time the object is enabled.
 */
namespace Game.Chatroom
{
  using System.Collections.Generic;
  using Game.Core.Common;
  using Game.Play;
  using Game.Chatroom;
  using Game.Core.Gui.Component;
  using Game.Core.Extension;
  using UnityEngine;

  public class CRUIMarquee : MonoBehaviour
  {
    [SerializeField]
    private GameObject _nameUI;
    [SerializeField]
    private GameObject _messageUI;
    [SerializeField]
    private UILabel _nameLabel;
    [SerializeField]
    private UILabel _messageLabel;
    [SerializeField]
    private TweenPosition _tween;
    [SerializeField]
    private float _speed;
    private bool _playing;
    private List<ChatMessage> _msgList;

    [SerializeField]
    private UJUIPlaysound _sound;

    private bool _notice = true;
    private bool _playSound = true;

    private void Awake()
    {

    }

    private void Start()
    {
      _msgList = new List<ChatMessage>();
    }

    private void OnEnable()
    {
      _nameUI.SetActive(false);
      _messageUI.SetActive(false);

      // A stored value of 0 turns the marquee on; any other value turns it off, which also empties
      // the queue.
      if (ClientPrefs.ShowChatMessage == 0)
        SetNotice(true);
      else
        SetNotice(false);

      if (ClientPrefs.PlayChatSound == 0)
        SetSound(true);
      else
        SetSound(false);
    }

    private void OnDisable()
    {
      _playing = false;
      _tween.ResetToBeginning();
      _msgList = new List<ChatMessage>();
    }

    private void Update()
    {

    }

    public void SetNotice(bool b)
    {
      _notice = b;
      
      if(!b)  //不需顯示則將訊息清空
        _msgList = new List<ChatMessage>();
    }

    public void SetSound(bool b)
    {
      _playSound = b;
    }

    public void ReceiveMessage(List<ChatMessage> list)
    {
      if (_notice)
      {
        for (int i = 0; i < list.Count; i++)
        {
          //自己的訊息就不用跑馬燈
          if (list[i].account != SingletonBase<Player>.Instance.PlayerAcc.Acc)
            _msgList.Add(list[i]);
        }

        if (_msgList.Count > 0)
          PlayMarquee();
      }

      // The sound plays even when notices are off, as long as sound is enabled.
      if(_playSound)
        _sound.Play();
    }

    private void PlayMarquee()
    {
      if (_msgList.Count == 0 || _playing) return;

      _playing = true;

      _nameUI.SetActive(true);
      _messageUI.SetActive(true);

      var msg = _msgList[0];

      _nameLabel.text = msg.name;
      _messageLabel.text = msg.message;

      // The scroll distance is the label width plus 400. For example, a 600-wide label gives from
      // = 1000, and with _speed 0.5 the duration is 1000 × 0.5 × 0.01 = 5 seconds.
      float from = _messageLabel.localSize.x + 400f;

      _tween.to = new Vector3(-from, _tween.from.y, _tween.from.z);
      _tween.duration = from * _speed * 0.01f;

      EventDelegate.Add(_tween.onFinished, TweenOnFinished);

      _tween.PlayForward();
    }

    private void TweenOnFinished()
    {
      _tween.ResetToBeginning();

      // This Remove pairs with the Add in PlayMarquee, so each scroll has one finish handler at a
      // time.
      EventDelegate.Remove(_tween.onFinished, TweenOnFinished);

      if(_msgList != null && _msgList.Count > 0)
        _msgList.Remove(_msgList[0]);

      _playing = false;

      if (_msgList.Count > 0)
      {
        PlayMarquee();
      }
      else
      {
        _nameUI.SetActive(false);
        _messageUI.SetActive(false);        
      }
    }
  }
}
