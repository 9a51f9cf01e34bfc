/*
 * Keeps two labels in step with the player's gem and gold balances. While enabled, it listens for
 * balance-change events on the player's currency and rewrites the matching label. On enable it
 * also fills both labels at once from the current balances, so they are correct before any event
 * arrives.
 */
using UnityEngine;
using Game.Core.Common;
using Game.Core.Scene;
using Game.Form.Row;
using Game.Form.Table;
using Game.Play;
using Game.Play.Currency;

namespace Game.Gui.Component {
	public sealed class MoneyInfoBar : MonoBehaviour {

        [SerializeField]
        private UILabel _gemLabel;

        [SerializeField]
        private UILabel _goldLabel;

        public UILabel GemLabel
        {
            get { return _gemLabel; }
            set { _gemLabel = value; }
        }

        public UILabel GoldLabel
        {
            get { return _goldLabel; }
            set { _goldLabel = value; }
        }

        void OnEnable()
        {
            PlayerCurrency currency = SingletonBase<Player>.Instance.PlayerCurrency;
            currency.Event.AddListener(CurrencyEventType.BALANCE_CHANGED, OnBalanceChangedEvent);

            UpdateGemLabel(currency.Balance(CurrencyType.Gem));
            UpdateGoldLabel(currency.Balance(CurrencyType.Gold));
        }

        void OnDisable()
        {
            // During shutdown the listener is left in place, so the Player singleton is not
            // touched while the runtime is being torn down.
            if (GameRuntime.IsShuttingDown)
            {
                return;
            }

            PlayerCurrency currency = SingletonBase<Player>.Instance.PlayerCurrency;
            currency.Event.RemoveListener(CurrencyEventType.BALANCE_CHANGED, OnBalanceChangedEvent);           
        }

        private void OnBalanceChangedEvent(CurrencyEvent e)
        {
            BalanceChangedEventArgs args = (BalanceChangedEventArgs)(e.EventArgs);
            // The balance is read again from PlayerCurrency rather than taken from the event; only
            // the currency type is used from the args.
            long balance = SingletonBase<Player>.Instance.PlayerCurrency.Balance(args.Type);
            
            // Currency types other than Gem and Gold are ignored.
            switch (args.Type)
            {
                case CurrencyType.Gem:
                    UpdateGemLabel(balance);
                    break;
                case CurrencyType.Gold:
                    UpdateGoldLabel(balance);
                    break;
            }
        }

        private void UpdateGemLabel(long balance)
        {
            _gemLabel.text = balance.ToString();
        }

        private void UpdateGoldLabel(long balance)
        {
            _goldLabel.text = balance.ToString();
        }
	}
}
