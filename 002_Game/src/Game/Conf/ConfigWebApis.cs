/*
 * Keeps, as a Unity asset, each web module's URL path and the checksum key for every API ID that
 * module serves, and turns them into request URIs and key lookups. In the editor outside play
 * mode, Refresh and Reset rebuild the serialized lists to match a fixed checklist, keeping paths
 * and keys already entered. At runtime ConfigSetupAgent sets the two roots. GetApiUri and
 * GetApiChecksumKey then read dictionaries that are built on first use and never rebuilt, so they
 * do not see later edits to the module list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Conf
{
    public sealed class ConfigWebApis : ScriptableObject
    {
        public enum WebApiID : int
        {
            LoginAccCreate = 1,
            LoginTokenCreate = 2,

            RedeemCodeCreate = 17,
            RedeemCodeStatus = 18,
            RedeemCodeSubmit = 19,

            BillingGetList = 31,
            BillingPurchase = 33,
            BillingPurchaseVerify = 35,
            BillingPurchaseUpdate = 37,
            BillingGetMPPrepay = 39,
            BillingGetMPReport = 41,

            GameGetVersionReq = 101,
            GameGetServerList = 102,
        }

        public enum WebModule : int
        {
            Login,
            Billing,
            Game,
        }

        [Serializable]
        public sealed class WebApiCnf
        {
            [SerializeField]
            WebApiID _id = 0;
            [SerializeField]
            string _checksumKey;

            /// <summary>
            /// The internal setter lets RefreshApis create an entry for a new ID. That entry's
            /// checksum key stays unset until someone enters it in the inspector.
            /// </summary>
            public WebApiID ID { get { return _id; } internal set { _id = value; } }
            public string ChecksumKey { get { return _checksumKey; } }
        }

        [Serializable]
        public sealed class WebModuleCnf
        {
            [SerializeField]
            WebModule _module = 0;
            [SerializeField]
            string _path;
            [SerializeField]
            List<WebApiCnf> _webApiCnfs = new List<WebApiCnf>();

            internal WebModule Module { get { return _module; } set { _module = value; } }
            internal string Path { get { return _path; } set { _path = value; } }
            internal List<WebApiCnf> WebApiCnfs { get { return _webApiCnfs; } set { _webApiCnfs = value; } }
        }

        [NonSerialized]
        string _webApiRoot;
        [NonSerialized]
        string _webBillingRoot;
        [SerializeField]
        List<WebModuleCnf> _modules = new List<WebModuleCnf>();
        [NonSerialized]
        Dictionary<WebModule, Dictionary<WebApiID, string>> _apiLookup;
        [NonSerialized]
        Dictionary<WebModule, string> _modPath;

        public string WebApiRoot { get { return _webApiRoot; } internal set { _webApiRoot = value; } }
        public string WebBillingRoot { get { return _webBillingRoot; } internal set { _webBillingRoot = value; } }

        /// <summary>
        /// Built once from _modules, mapping each module that has an API list to its API IDs and
        /// checksum keys. Dictionary.Add throws ArgumentException if two modules share a value or
        /// one module repeats an ID.
        /// </summary>
        Dictionary<WebModule, Dictionary<WebApiID, string>> ApiLookup
        {
            get
            {
                if (_apiLookup == null)
                {
                    _apiLookup = new Dictionary<WebModule, Dictionary<WebApiID, string>>();
                    for (int i = 0; i < _modules.Count; i++)
                    {
                        if (_modules[i].WebApiCnfs != null)
                        {
                            Dictionary<WebApiID, string> apis = new Dictionary<WebApiID, string>();
                            _modules[i].WebApiCnfs.ForEach(item => apis.Add(item.ID, item.ChecksumKey));
                            _apiLookup.Add(_modules[i].Module, apis);
                        }
                    }
                }
                return _apiLookup;
            }
        }

        /// <summary>
        /// Rebuilds _modules with one entry per WebModule value in enum order, reusing the first
        /// existing entry for each value so its path and keys survive. Repeated or unknown module
        /// entries are dropped. Each module's API list is then trimmed and ordered by the
        /// checklist.
        /// </summary>
        public void Refresh()
        {
            if (!Application.isEditor || Application.isPlaying)
                return;

            var checklist = new Dictionary<WebModule, List<WebApiID>>
            {
                { WebModule.Login, new List<WebApiID>
                    {
                        WebApiID.LoginAccCreate,
                        WebApiID.LoginTokenCreate,
                        WebApiID.RedeemCodeCreate,
                        WebApiID.RedeemCodeStatus,
                        WebApiID.RedeemCodeSubmit,
                    }
                },
                { WebModule.Billing, new List<WebApiID>
                    {
                        WebApiID.BillingGetList,
                        WebApiID.BillingPurchase,
                        WebApiID.BillingPurchaseVerify,
                        WebApiID.BillingPurchaseUpdate,
                        WebApiID.BillingGetMPPrepay,
						WebApiID.BillingGetMPReport,
                    }
                },
                { WebModule.Game, new List<WebApiID>
                    {
                        WebApiID.GameGetServerList,
                    }
                },
            };

            List<WebModuleCnf> newCnfList = new List<WebModuleCnf>();
            foreach (WebModule mod in Enum.GetValues(typeof(WebModule)))
            {
                WebModuleCnf mods = _modules.Find(m => m.Module == mod);
                if (mods == null)
                {
                    newCnfList.Add(new WebModuleCnf { Module = mod });
                    mods = newCnfList[newCnfList.Count - 1];
                }
                else
                {
                    newCnfList.Add(mods);
                }

                if (checklist.ContainsKey(mod))
                    RefreshApis(mods, checklist[mod]);
            }
            _modules = newCnfList;
        }

        /// <summary>
        /// An existing entry with a listed ID is reused with its key, a missing ID is added blank,
        /// and IDs not in the list are removed. For example, an old Game list holding
        /// GameGetVersionReq and GameGetServerList ends up holding only the reused
        /// GameGetServerList entry.
        /// </summary>
        void RefreshApis(WebModuleCnf apis, List<WebApiID> ids)
        {
            if (!Application.isEditor || Application.isPlaying)
                return;

            List<WebApiCnf> newApis = new List<WebApiCnf>();
            ids.ForEach(id =>
            {
                WebApiCnf api = apis.WebApiCnfs.Find(item => item.ID == id);
                if (api == null)
                {
                    newApis.Add(new WebApiCnf { ID = id });
                }
                else
                {
                    newApis.Add(api);
                }
            });
            apis.WebApiCnfs = newApis;
        }

        /// <summary>
        /// Empties the module list first, so Refresh recreates every module and API entry blank and
        /// all paths and keys are lost.
        /// </summary>
        public void Reset()
        {
            if (!Application.isEditor || Application.isPlaying)
                return;

            _modules.Clear();
            Refresh();
        }

        bool HasApi(WebModule mod, WebApiID id)
        {
            Dictionary<WebApiID, string> apis;
            if (ApiLookup.ContainsKey(mod))
            {
                apis = ApiLookup[mod];
                return apis.ContainsKey(id);
            }
            return false;
        }

        /// <summary>
        /// Returns null when the module or ID is absent, and request code passes that null on as
        /// the checksum key.
        /// </summary>
        public string GetApiChecksumKey(WebModule mod, WebApiID id)
        {
            if (HasApi(mod, id))
                return ApiLookup[mod][id];
            return null;
        }

        /// <summary>
        /// Joins root and module path with nothing between them, so root "r/" and path "game" give
        /// "r/game". Billing uses WebBillingRoot, while Login and Game use WebApiRoot. A module
        /// with no entry yields a null path, which string.Format writes as empty, leaving just the
        /// root. The root must be set first, because EndsWith on a null root throws
        /// NullReferenceException.
        /// </summary>
        public string GetApiUri(WebModule mod)
        {
            // Built on the first call only; a repeated module value would make Add throw.
            if (_modPath == null)
            {
                _modPath = new Dictionary<WebModule, string>();
                for (int i = 0; i < _modules.Count; i++)
                {
                    _modPath.Add(_modules[i].Module, _modules[i].Path);
                }
            }

            string modPath = _modPath.ContainsKey(mod) ? _modPath[mod] : null;
            if (mod == WebModule.Billing)
            {
                if (WebBillingRoot.EndsWith("/"))
                    return string.Format("{0}{1}", WebBillingRoot, modPath);
                return string.Format("{0}{1}", WebBillingRoot, modPath);
            }
            else
            {
                if (WebApiRoot.EndsWith("/"))
                    return string.Format("{0}{1}", WebApiRoot, modPath);
                return string.Format("{0}{1}", WebApiRoot, modPath);
            }
        }
    }
}
