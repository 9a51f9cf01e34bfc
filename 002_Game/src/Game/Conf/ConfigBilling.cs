/*
 * Billing settings stored as a Unity asset: a Google in-app billing RSA string and a nested
 * serialized plugin block. Of the plugin block, only its test-mode flag and its MyCard integer are
 * exposed.
 */
using UnityEngine;

namespace Game.Conf
{
    [System.Serializable]
    public sealed class UJPlugin
    {
        [SerializeField]
        private int _gameID;

        [SerializeField]
        private string _clientID;

        [SerializeField]
        private string _secret;

        [SerializeField]
        private bool _testMode;

        [SerializeField]
        private int _mycard;

        public bool TestMode
        {
            get { return _testMode; }
        }

        public int MyCard
        {
            get { return _mycard; }
        }
    }

    public sealed class ConfigBilling : ScriptableObject
    {
        [SerializeField]
        private string _googleIABRsa;

        [SerializeField]
        private UJPlugin _ujPlugin;

        public string GoogleIABRsa
        {
            get { return _googleIABRsa; }
            set { _googleIABRsa = value; }
        }

        public bool UJPluginTestMode
        {
            // Both plugin accessors read through _ujPlugin, which Unity fills from the serialized
            // asset data.
            get { return _ujPlugin.TestMode; }
        }

        public int UJPluginMyCard
        {
            get { return _ujPlugin.MyCard; }
        }
    }
}
