/*
 * Checks that the player holds enough of a currency before a caller spends it, and prompts the
 * user when not. EnsureBalance answers at once when the balance suffices, and otherwise routes to
 * a per-currency handler. Gem offers to open the billing sub-scene, Gold only shows a notice, and
 * FPoint fails without a prompt. The billing sub-scene is fetched or created once in the
 * constructor and driven by a coroutine that waits until it reports done. Every outcome passes
 * through a completion delegate that rechecks the balance, so true means the amount is covered at
 * that moment.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Common;
using Game.Core.Common;
using Game.Core.Form;
using Game.Core.Scene;
using Game.Form;
using Game.Form.Table;
using Game.Gui.Panel;
using Game.Play;
using Game.Play.Currency;
using Game.Scene.SubScene;
using TitanUtil;

namespace Game.Scene.Global
{
    public sealed class SceneGlobalCurrency : IDisposable
    {
        private const SysMsgID MSG_NOT_ENOUGH = SysMsgID.CurrencyNotEnough;
        private const SysMsgID MSG_BTN_GO_BILLING = SysMsgID.BillingTitle;
        private const SysMsgID MSG_BTN_CANCEL = SysMsgID.PanelSysBtnCancel;
        private const SysMsgID MSG_BTN_CONFIRM = SysMsgID.PanelSysBtnConfirm;

        private delegate void CbEnsureBalanceDone(bool ensureDone);
        /// <summary>
        /// Per-currency handler signature; a handler that never calls cbDone leaves the caller
        /// without an answer.
        /// </summary>
        private delegate void CbEnsureBalance(CurrencyType currType, long amount, CbEnsureBalanceDone cbDone);

        private SceneGlobal root { get { return SingletonBase<SceneGlobal>.Instance; } }
        private Player player { get { return SingletonBase<Player>.Instance; } }
        private DesignTableManager designTblMgr { get { return SingletonBase<DesignTableManager>.Instance; } }

        private SubSceneBilling _subScene;
        private Dictionary<CurrencyType, CbEnsureBalance> _currTypeEnsureHook;

        public SceneGlobalCurrency()
        {
            // Reuses a billing sub-scene already attached to root, and only a newly added one gets
            // its panel anchored to the center.
            _subScene = root.GetSubScene<SubSceneBilling>();
            if (_subScene == null)
            {
                _subScene = root.AddNewSubScene<SubSceneBilling>();
                _subScene.PanelAnchor = root.GetAnchor(UIAnchor.Side.Center);
            }

            // EnsureBalance logs any currency type missing from this map and reports failure for
            // it.
            _currTypeEnsureHook = new Dictionary<CurrencyType, CbEnsureBalance>
            {
                {CurrencyType.Gem , HandleEnsureBalanceGem},
                {CurrencyType.Gold , HandleEnsureBalanceGold},
                {CurrencyType.FPoint , HandleEnsureBalance},
            };
        }

        public void Dispose()
        {
            if (GameRuntime.IsShuttingDown)
                return;
            
            if (_subScene != null)
                _subScene = null;

            _currTypeEnsureHook.Clear();
            _currTypeEnsureHook = null;
        }

        public void OpenBilling()
        {
            // Null completion, so the billing sub-scene opens with no follow-up.
            root.StartCoroutine(CoProcessBilling(null));
        }

        private string GetCurrName(CurrencyType currType)
        {
            // The currency type's integer value doubles as an item id. When the item table lacks
            // that id, the number itself is shown, so a type with value 3 displays as "3".
            var sType = (int) currType;
            var tblItem = designTblMgr.GetDesignTable<ItemDesignTable>();
            var name = sType.ToString();
            if (tblItem != null && tblItem.IsIDExist(sType))
            {
                name = tblItem.GetDesignData(sType).name;     
            }

            return name;
        }

        public void ShowNotEnoughMsg(CurrencyType currType, Action cbConfirm = null)
        {
            root.ShowInfoMsg(MSG_NOT_ENOUGH, cbConfirm, GetCurrName(currType));
        }

        public void EnsureBalance(CurrencyType currType, long amount, Action<bool, object[]> cb, params object[] agrs)
        {
            // Evaluated again at completion, so it reads the live balance rather than the one at
            // call time.
            Func<bool> fnCheckBalance = () => { return player.PlayerCurrency.Balance(currType) >= amount; };

            var _CbEnsureBalanceDone = new CbEnsureBalanceDone(ensureDone =>
            {
                if (cb == null)
                    return;

                // Only true is rechecked, and false is never upgraded. Returning from billing
                // passes true, which stays true only if the balance now reaches amount.
                if (ensureDone)
                    ensureDone = fnCheckBalance();

                cb.Invoke(ensureDone, agrs);
            });

            if (fnCheckBalance())
            {
                // 不需要詢問
                _CbEnsureBalanceDone(true);
                return;
            }
            
            // An unmapped type is reported as false through the same completion path, so cb still
            // fires.
            if (!_currTypeEnsureHook.ContainsKey(currType))
            {
                Log.Error("undefined currency type: {0}", currType);
                _CbEnsureBalanceDone(false);
                return;
            }
            _currTypeEnsureHook[currType](currType, amount, _CbEnsureBalanceDone);
        }

        private void HandleEnsureBalance(CurrencyType currType, long amount, CbEnsureBalanceDone cbDone)
        {
            // FPoint gets no prompt and reports failure straight away.
            cbDone(false);
        }

        private void HandleEnsureBalanceGem(CurrencyType currType, long amount, CbEnsureBalanceDone cbDone)
        {
            var data = new QueryData();
            data.SetContent(MSG_NOT_ENOUGH, GetCurrName(currType));
            // The billing coroutine reports true when the sub-scene finishes, and the completion
            // delegate then decides by the real balance.
            data.SetLeftBtn(MSG_BTN_GO_BILLING, () => root.StartCoroutine(CoProcessBilling(cbDone)));
            data.SetRightBtn(MSG_BTN_CANCEL, () => cbDone(false));
            root.ShowMsg(data);
        }

        private void HandleEnsureBalanceGold(CurrencyType currType, long amount, CbEnsureBalanceDone cbDone)
        {
            var data = new QueryData();
            data.SetContent(MSG_NOT_ENOUGH, GetCurrName(currType));
            // Gold has only a confirm button, so this handler always reports false.
            data.SetMiddleBtn(MSG_BTN_CONFIRM, () => cbDone(false));
            root.ShowMsg(data);
        }

        private IEnumerator CoProcessBilling(CbEnsureBalanceDone cb)
        {
            // IsInGlobal stays true while this helper drives the billing sub-scene, which is
            // polled each frame. Once IsDone is seen the flag is cleared and the sub-scene is
            // deactivated before cb runs.
            _subScene.IsInGlobal = true;
            root.SwitchSubScene(_subScene.SceneName);
            while (!_subScene.IsDone)
                yield return null;
            _subScene.IsInGlobal = false;
            _subScene.SetActive(false);

            if (cb != null)
                cb(true);
        }
    }
}
