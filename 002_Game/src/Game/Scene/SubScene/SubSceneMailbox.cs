/*
 * Runs the mailbox screen: when enabled it loads the mail panel, subscribes to mail and Esc
 * events, and requests the mail list from the server. Panel clicks send receive or receive-all
 * requests, and the player's mail events feed the results back into the panel.
 * SetColliderEnable(true) is called whenever a request goes out, and each response handler sets it
 * back to false. Leaving starts the panel's Leaving tween; when that tween finishes, expired and
 * read mail are removed and IsDone is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Core.Common;
using Game.Core.Scene;
using Game.Core.Form;
using Game.Core.Gui;
using Game.Core.Gui.Panel;
using Game.Common;
using Game.Play;
using Game.Play.Mail;
using Game.Gui.Panel;
using Game.Form.Table;
using UnityEngine;


namespace Game.Scene.SubScene
{
	public class SubSceneMailbox : SceneBase
	{
	    [SerializeField]
	    private Transform centerAnchor = null;

	    /// <summary>
	    /// 邮箱Panel
	    /// </summary>
	    private PanelMailbox _panelMailbox = null;

	    public SubSceneMailbox() { }

		protected override void OnSceneAwake() 
		{
            SceneName = "mailbox";
		}

		protected override void OnSceneStart() { }
		protected override void OnSceneUpdate() { }

		protected override void OnSceneEnabled() 
		{
			// The panel loads through a callback, so _panelMailbox stays null until OnPanelLoaded
			// runs. Every handler checks for null because mail events can arrive before the panel
			// exists.
			SingletonBase<PanelManager>.Instance.LoadPanelAndSwitch("panel_mail", centerAnchor, OnPanelLoaded);

			// Subscriptions here are paired one-for-one with the removals in OnSceneDisabled, so
			// each enable/disable cycle leaves a single listener per event.
			SingletonBase<Player>.Instance.PlayerMail.Event.AddListener(MailEventType.RECEIVE_MAIL_LIST, ReceiveMailList);
			SingletonBase<Player>.Instance.PlayerMail.Event.AddListener(MailEventType.RECEIVE_ATTACHMENT, ReceiveAttachment);
			SingletonBase<Player>.Instance.PlayerMail.Event.AddListener(MailEventType.RECEIVE_ALL_ATTACHMENTS, ReceiveAllAttachments);
			SingletonBase<SceneGlobal>.Instance.Event.AddListener((int)SceneGlobalEventType.ON_KEY_ESC_DOWN, OnSceneGlobalKeyEscDown);
			// The list request starts on every enable, so the panel is refreshed each time the
			// scene is shown.
			StartCoroutine(SendRPC());
		}

		protected override void OnSceneDisabled() 
		{
			SingletonBase<Player>.Instance.PlayerMail.Event.RemoveListener(MailEventType.RECEIVE_MAIL_LIST, ReceiveMailList);
			SingletonBase<Player>.Instance.PlayerMail.Event.RemoveListener(MailEventType.RECEIVE_ATTACHMENT, ReceiveAttachment);
			SingletonBase<Player>.Instance.PlayerMail.Event.RemoveListener(MailEventType.RECEIVE_ALL_ATTACHMENTS, ReceiveAllAttachments);
			SingletonBase<SceneGlobal>.Instance.Event.RemoveListener((int)SceneGlobalEventType.ON_KEY_ESC_DOWN, OnSceneGlobalKeyEscDown);

            // Panel listeners are only added in OnPanelLoaded, so they can only be removed once
            // the panel reference has been set.
            if (_panelMailbox != null)
            {
                _panelMailbox.Event.RemoveListener(PanelMailboxEventType.MAIL_ON_CLICK, MailOnClick);
                _panelMailbox.Event.RemoveListener(PanelMailboxEventType.RECEIVE_ALL_ON_CLICK, ReceiveAllOnClick);

                _panelMailbox.Event.RemoveListener(PanelMailboxEventType.HOME_ON_CLICK, HomeOnClick);
                _panelMailbox.Event.RemoveListener(PanelMailboxEventType.PLAY_TWEEN_FINISHED, PlayTweenFinished);
            }
		}

		protected override void OnSceneDestroy() { }

        //panel loaded then call
        private void OnPanelLoaded(string panelName, GameObject panelGo, PanelException exception, params object[] args)
        {
            if (panelName == "panel_mail")
            {
                _panelMailbox = SingletonBase<PanelManager>.Instance.GetPanel<PanelMailbox>("panel_mail");
                _panelMailbox.PlayTweenGroup(PanelScheduleTweenGroup.Entering, true);
                _panelMailbox.SetDesignTable(SingletonBase<DesignTableManager>.Instance.GetDesignTable<MailDesignTable>(), SingletonBase<DesignTableManager>.Instance.GetDesignTable<SysMsgDesignTable>());

                // Mail already cached on the player is shown right away; an empty cache waits for
                // RECEIVE_MAIL_LIST to fill the panel.
                if (SingletonBase<Player>.Instance.PlayerMail.MailList.Count != 0)
                {
                    _panelMailbox.SetMailList(SingletonBase<Player>.Instance.PlayerMail.MailList);
                }

                // The HasListener guards matter because the panel is kept and reloaded on every
                // enable. Without them, a second visit would register each handler twice if the
                // panel still held listeners.
                if (!_panelMailbox.Event.HasListener(PanelMailboxEventType.HOME_ON_CLICK, HomeOnClick))
                {
                    _panelMailbox.Event.AddListener(PanelMailboxEventType.HOME_ON_CLICK, HomeOnClick);
                }

                if (!_panelMailbox.Event.HasListener(PanelMailboxEventType.MAIL_ON_CLICK, MailOnClick))
                {
                    _panelMailbox.Event.AddListener(PanelMailboxEventType.MAIL_ON_CLICK, MailOnClick);
                }

                if (!_panelMailbox.Event.HasListener(PanelMailboxEventType.RECEIVE_ALL_ON_CLICK, ReceiveAllOnClick))
                {
                    _panelMailbox.Event.AddListener(PanelMailboxEventType.RECEIVE_ALL_ON_CLICK, ReceiveAllOnClick);
                }

                if (!_panelMailbox.Event.HasListener(PanelMailboxEventType.PLAY_TWEEN_FINISHED, PlayTweenFinished))
                {
                    _panelMailbox.Event.AddListener(PanelMailboxEventType.PLAY_TWEEN_FINISHED, PlayTweenFinished);
                }
            }
        }

        private void ReceiveMailList(MailEvent e)
        {
            if (_panelMailbox != null)
                _panelMailbox.SetMailList(SingletonBase<Player>.Instance.PlayerMail.MailList);

            // Response handlers turn the collider off again, closing the SetColliderEnable(true)
            // made when the request was sent.
            SingletonBase<SceneGlobal>.Instance.SetColliderEnable(false);
        }

        private void ReceiveAttachment(MailEvent e)
        {
            // For this event, Value carries the uid of the mail whose attachment was received.
            int uID = (int)e.Value;

            if (_panelMailbox != null)
                _panelMailbox.SetRead(uID, true);

            SingletonBase<SceneGlobal>.Instance.SetColliderEnable(false);
        }

        private void ReceiveAllAttachments(MailEvent e)
        {
            // For the receive-all event, Value carries the list of uids. Each uid is marked read
            // in the panel.
            List<int> uIDs = e.Value as List<int>;

            if (_panelMailbox != null)
            {
                for (int index = 0; index < uIDs.Count; index++)
                {
                    _panelMailbox.SetRead(uIDs[index], true);
                }
            }

            SingletonBase<SceneGlobal>.Instance.SetColliderEnable(false);
        }

        private IEnumerator SendRPC()
        {
            MailRpcReq rpcReq = SingletonBase<Player>.Instance.PlayerMail.SendMailListReq();
            // The collider stays enabled until ReceiveMailList switches it off, or until a timeout
            // or error returns to init.
            SingletonBase<SceneGlobal>.Instance.SetColliderEnable(true);

            while (!rpcReq.IsDone) yield return null;

            // A timeout is checked before Error, so a timed-out request shows only the timeout
            // message.
            if (rpcReq.TimeOut)
            {
                SingletonBase<SceneGlobal>.Instance.ShowConnectingTimeOutMsgAndReturnInit();
                yield break;
            }

            if (rpcReq.Error != null)
            {
                TitanUtil.Log.Error("Failed to send RPC request: {0} ", rpcReq.Error.ToString());
                SingletonBase<SceneGlobal>.Instance.ShowErrorMsgAndReturnInit();
                yield break;
            }
        }

        #region button callback
        private void OnSceneGlobalKeyEscDown(SceneGlobalEvent evt)
        {
            // Esc events are global, so an inactive mailbox ignores them.
            if (!gameObject.activeInHierarchy) return;

            // The input lock is set here and cleared in PlayTweenFinished after the Leaving tween
            // ends, which blocks repeated Esc presses meanwhile.
            SingletonBase<SceneGlobal>.Instance.InputKey.Lock = true;
            HomeOnClick(null);
        }
        private void MailOnClick(PanelMailboxEvent e)
        {
            int uID = (int)e.Value;
            Mail mail = SingletonBase<Player>.Instance.PlayerMail.GetMail(uID);

            if (mail != null)
            {
                // Seconds since the Unix epoch, computed from the UTC clock.
                double curTimeStampSec = (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds;
                // The remaining lifetime is 1209600 s (14 × 86400) minus the mail's age. For
                // example, timestamp 1,000,000 and now 2,300,000 give 1209600 − 1,300,000 =
                // −90,400, so the mail counts as expired.
                double surplusTime = 1209600d - (curTimeStampSec - mail.timestamp);

                if (surplusTime < 0)
                {
                    //is expired
                    SingletonBase<SceneGlobal>.Instance.ShowInfoMsg(SysMsgID.MailExpiredMsg);
                    return;
                }

                // The collider is enabled after the coroutine starts. The coroutine's first step
                // runs immediately, so a null request ends it before then.
                MailRpcReq req = SingletonBase<Player>.Instance.PlayerMail.SendReceiveReq(mail.uid);
                StartCoroutine(WaitMailRpcReq(req));

                SingletonBase<SceneGlobal>.Instance.SetColliderEnable(true);
            }
        }
        private void ReceiveAllOnClick(PanelMailboxEvent e)
        {
            // Receive-all is only sent when there is unread mail. A count of zero shows the NoMail
            // message and sends no request.
            if (SingletonBase<Player>.Instance.PlayerMail.UnreadMailCount == 0)
            {
                //无未读邮件
                SingletonBase<SceneGlobal>.Instance.ShowInfoMsg(SysMsgID.NoMail);
            }
            else
            {
                MailRpcReq req = SingletonBase<Player>.Instance.PlayerMail.SendReceiveAllReq();
                StartCoroutine(WaitMailRpcReq(req));

                SingletonBase<SceneGlobal>.Instance.SetColliderEnable(true);
            }
        }
        private void HomeOnClick(PanelMailboxEvent e)
        {
            // Leaving is a two-step process: this only starts the tween, and PlayTweenFinished
            // finishes the exit.
            if (_panelMailbox != null) _panelMailbox.PlayTweenGroup(PanelScheduleTweenGroup.Leaving, true);
        }
        #endregion
        private void PlayTweenFinished(PanelMailboxEvent e)
        {
            // Value is the tween group that finished. Only the Leaving group triggers cleanup; the
            // Entering tween from OnPanelLoaded is ignored.
            int playerTweenGroup = (int)e.Value;

            if (playerTweenGroup == (int)PanelScheduleTweenGroup.Leaving)
            {
				// Mail is pruned when the player leaves rather than when it is received, so read
				// mail stays visible while the screen is open.
				SingletonBase<Player>.Instance.PlayerMail.RemoveExpiredMail();
				SingletonBase<Player>.Instance.PlayerMail.RemoveReadMail();
                IsDone = true;

                // This releases the lock taken by the Esc handler. A Home click that never locked
                // input leaves it untouched.
                if (SingletonBase<SceneGlobal>.Instance.InputKey.Lock) SingletonBase<SceneGlobal>.Instance.InputKey.Lock = false;
            }
        }
        private IEnumerator WaitMailRpcReq(MailRpcReq rpcReq)
        {
            // Only timeouts are handled here. Successful results arrive through the
            // RECEIVE_ATTACHMENT and RECEIVE_ALL_ATTACHMENTS listeners instead.
            if (rpcReq == null) yield break;
            while (!rpcReq.IsDone) yield return null;

            if (rpcReq.TimeOut)
            {
                SingletonBase<SceneGlobal>.Instance.ShowConnectingTimeOutMsgAndReturnInit();
                yield break;
            }
        }
    }
}
