/*
 * Holds a character part's serialized build settings: its root bone, named materials, hard points
 * for both hands, the mount and others, body colliders and flat mesh shadow values. Materials and
 * hard points are looked up by name through two dictionaries, each filled from its arrays on first
 * use and then kept, so HasMaterial, GetMaterial, HasHp and GetHp see the arrays as they were at
 * that first call. The Get methods throw a CharException when a name is absent, number 2 for
 * materials and 1 for hard points, while the Has methods only report presence.
 */
using Game.Core.Common;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Core.Model.Character
{
    /// <summary>
    /// 零件配置資訊客戶端。
    /// </summary>
    [Serializable()]
    public sealed class CharPartInfo : IHardpointConfigurable
    {
        /// <summary>
        /// 零件根骨骼。
        /// </summary>
        [SerializeField()]
        private Transform _boneRoot = null;

        /// <summary>
        /// 零件材質陣列。
        /// </summary>
        [SerializeField()]
        private Material[] _materials = new Material[0];

        /// <summary>
        /// 右手骨骼掛接點。
        /// </summary>
        [SerializeField()]
        private Hardpoint _hpHandR;

        /// <summary>
        /// 左手骨骼掛接點。
        /// </summary>
        [SerializeField()]
        private Hardpoint _hpHandL;

        /// <summary>
        /// 掛乘物骨骼掛接點。
        /// </summary>
        [SerializeField()]
        private Hardpoint _hpMount;

        /// <summary>
        /// 其它掛接點。
        /// </summary>
        [SerializeField()]
        private Hardpoint[] _hpOthers = new Hardpoint[0];

        /// <summary>
        /// 頭部碰撞器。
        /// </summary>
        [SerializeField()]
        private Collider _colliderHead;

        /// <summary>
        /// 臉部碰撞器。
        /// </summary>
        [SerializeField()]
        private Collider _colliderFace;

        /// <summary>
        /// 胸部碰撞器。
        /// </summary>
        [SerializeField()]
        private Collider _colliderChest;

        /// <summary>
        /// 右手碰撞器。
        /// </summary>
        [SerializeField()]
        private Collider _colliderHandR;

        /// <summary>
        /// 左手碰撞器。
        /// </summary>
        [SerializeField()]
        private Collider _colliderHandL;

        /// <summary>
        /// 裙子碰撞器。
        /// </summary>
        [SerializeField()]
        private Collider _colliderSkirt;

        /// <summary>
        /// 啟用簡易陰影。
        /// </summary>
        [SerializeField()]
        private Boolean _flatMeshShadowEnabled = false;

        /// <summary>
        /// 簡易陰影顏色。
        /// </summary>
        [SerializeField()]
        private Color _flatMeshShadowColor;

        /// <summary>
        /// 簡易陰影貼圖 X 軸偏移。
        /// </summary>
        [SerializeField()]
        private Single _flatMeshShadowPosX = 0f;

        /// <summary>
        /// 簡易陰影貼圖 Z 軸偏移。
        /// </summary>
        [SerializeField()]
        private Single _flatMeshShadowPosZ = 0f;

        /// <summary>
        ///	零件材質陣列參考。用於物件材質更換。
        /// </summary>
        private Dictionary<String, Material> _materialLookup = null;

        /// <summary>
        /// 零件掛接點陣列參考。用於物件綁定。
        /// </summary>
        private Dictionary<String, Hardpoint> _hpLookup = null;



        /// <summary>
        /// 取得或設定零件根骨骼。
        /// </summary>
        public Transform BoneRoot
        {
            get
            {
                return _boneRoot;
            }
            set
            {
                _boneRoot = value;
            }
        }

        /// <summary>
        /// 取得或設定零件材質陣列。
        /// </summary>
        public Material[] Materials
        {
            // Returns the live array, not a copy; once a material lookup has run, replacing or
            // editing this array no longer changes what HasMaterial and GetMaterial find.
            get
            {
                return _materials;
            }
            set
            {
                _materials = value;
            }
        }

        /// <summary>
        /// 取得或設定右手骨骼掛接點。
        /// </summary>
        public Hardpoint HpHandR
        {
            get
            {
                return _hpHandR;
            }
            set
            {
                _hpHandR = value;
            }
        }

        /// <summary>
        /// 取得或設定左手骨骼掛接點。
        /// </summary>
        public Hardpoint HpHandL
        {
            get
            {
                return _hpHandL;
            }
            set
            {
                _hpHandL = value;
            }
        }

        /// <summary>
        /// 取得或設定掛乘物骨骼掛接點。
        /// </summary>
        public Hardpoint HpMount
        {
            get
            {
                return _hpMount;
            }
            set
            {
                _hpMount = value;
            }
        }

        /// <summary>
        /// 取得或設定其它掛接點。
        /// </summary>
        public Hardpoint[] HpOthers
        {
            // Same as Materials: changes made after the first hard point lookup are not picked up,
            // because HpLookup caches its dictionary.
            get
            {
                return _hpOthers;
            }
            set
            {
                _hpOthers = value;
            }
        }


        /// <summary>
        /// 取得或設定頭部碰撞器。
        /// </summary>
        public Collider ColliderHead
        {
            // The collider properties, like BoneRoot, are only stored and returned here; nothing
            // in this class reads them.
            get
            {
                return _colliderHead;
            }
            set
            {
                _colliderHead = value;
            }
        }

        /// <summary>
        /// 取得或設定臉部碰撞器。
        /// </summary>
        public Collider ColliderFace
        {
            get
            {
                return _colliderFace;
            }
            set
            {
                _colliderFace = value;
            }
        }

        /// <summary>
        /// 取得或設定胸部碰撞器。
        /// </summary>
        public Collider ColliderChest
        {
			get
            {
                return _colliderChest;
            }
            set
            {
                _colliderChest = value;
            }
        }

        /// <summary>
        /// 取得或設定右手碰撞器。
        /// </summary>
        public Collider ColliderHandR
        {
            get
            {
                return _colliderHandR;
            }
            set
            {
                _colliderHandR = value;
            }
        }

        /// <summary>
        /// 取得或設定左手碰撞器。
        /// </summary>
        public Collider ColliderHandL
        {
            get
            {
                return _colliderHandL;
            }
            set
            {
                _colliderHandL = value;
            }
        }

        /// <summary>
        /// 取得或設定裙子碰撞器。
        /// </summary>
        public Collider ColliderSkirt
        {
            get
            {
                return _colliderSkirt;
            }
            set
            {
                _colliderSkirt = value;
            }
        }

        /// <summary>
        /// 取得或設定啟用簡易陰影。
        /// </summary>
        public Boolean FlatMeshShadowEnabled
        {
            // The four flat mesh shadow values are plain data; this class does not apply them
            // itself.
            get
            {
                return _flatMeshShadowEnabled;
            }
            set
            {
                _flatMeshShadowEnabled = value;
            }
        }

        /// <summary>
        /// 取得或設定簡易陰影顏色。
        /// </summary>
        public Color FlatMeshShadowColor
        {
            get
            {
                return _flatMeshShadowColor;
            }
            set
            {
                _flatMeshShadowColor = value;
            }
        }

        /// <summary>
        /// 取得或設定簡易陰影貼圖 X 軸偏移。
        /// </summary>
        public Single FlatMeshShadowPosX
		{
			get
			{
				return _flatMeshShadowPosX;
			}
			set
			{
				_flatMeshShadowPosX = value;
			}
		}

        /// <summary>
        /// 取得或設定簡易陰影貼圖 Z 軸偏移。
        /// </summary>
        public Single FlatMeshShadowPosZ
        {
            get
            {
                return _flatMeshShadowPosZ;
            }
            set
            {
                _flatMeshShadowPosZ = value;
            }
        }


        /// <summary>
        /// 查詢零件材質陣列參考。
        /// </summary>
        private Dictionary<String, Material> MaterialLookup
        {
            get
            {
                // Built once on first use and never rebuilt, so changing Materials afterwards is
                // not seen by lookups. Empty slots are skipped, and two materials with the
                // same name make Add throw.
                if (_materialLookup == null)
                {
                    _materialLookup = new Dictionary<String, Material>();
                    // Walks the array in order; e.g. materials named {"Skin", null, "Hair"} give
                    // two entries, Skin and Hair.
                    Material[] arr = _materials;
                    for (Int32 i = 0; i < arr.Length; i++)
                    {
                        Material mm = arr[i];
                        if (mm == null)
                        {
                            continue;
                        }
                        _materialLookup.Add(mm.name, mm);
                    }
                }
                return _materialLookup;
            }
        }

        /// <summary>
        ///	查詢指定材質是否存在於零件材質陣列中。
        /// </summary>
        /// <param name="materialName">材質名稱。</param>
        /// <returns>
        /// true 表示存在；false 則否。
        /// </returns>
        public Boolean HasMaterial(String materialName)
        {
            // Keys are material names compared with the dictionary's default case-sensitive
            // ordinal comparer, so "skin" does not match "Skin"; a null name throws
            // ArgumentNullException.
            return MaterialLookup.ContainsKey(materialName);
        }

        /// <summary>
        ///	取得指定材質從零件材質陣列中。
        /// </summary>
        /// <param name="materialName">材質名稱。</param>
        /// <returns>
        /// 材質; null 表示不存在。
        /// </returns>
        public Material GetMaterial(String materialName)
        {
            // Goes through TryGetMaterial and turns a null result into an exception, so a found
            // material is always returned and a miss throws rather than returning null.
            Material matFound = TryGetMaterial(materialName);
            if (matFound == null)
            {
                // Number 2 formats as "No material '{0}' found at '{1}'", with this part info's
                // ToString() in the second slot.
                throw new CharException(2, materialName, this);
            }
            return matFound;
        }

        /// <summary>
        /// Returns null for a missing name, since TryGetValue leaves its out value at default on a
        /// miss.
        /// </summary>
        private Material TryGetMaterial(String materialName)
        {
            Material matFound;
            MaterialLookup.TryGetValue(materialName, out matFound);
            return matFound;
        }

        /// <summary>
        /// 查詢零件掛接點陣列參考。
        /// </summary>
        private Dictionary<String, Hardpoint> HpLookup
        {
            get
            {
                // Filled once, on the first HasHp, GetHp or TryGetHp call, and reused after that.
                if (_hpLookup == null)
                {
                    // 組合所有掛接點
                    List<Hardpoint> displays = new List<Hardpoint>();
                    // The right hand, left hand and mount points go in first, then every entry of
                    // _hpOthers in array order; a null _hpOthers makes AddRange throw
                    // ArgumentNullException.
                    displays.Add(_hpHandR);
                    displays.Add(_hpHandL);
                    displays.Add(_hpMount);
                    displays.AddRange(_hpOthers);

                    _hpLookup = new Dictionary<String, Hardpoint>();
                    foreach (Hardpoint display in displays)
                    {
                        // Unset slots and hard points whose Hp is unset are skipped; e.g. a part
                        // with only a right hand point set yields a one-entry dictionary.
                        if (display == null || display.Hp == null)
                        {
                            continue;
                        }
                        // The key is the name of the object in Hp, not a name stored on the
                        // Hardpoint, so two hard points whose Hp objects share a name make Add
                        // throw ArgumentException.
                        _hpLookup.Add(display.Hp.name, display);
                    }
                }
                return _hpLookup;
            }
        }

        /// <summary>
        /// 查詢指定掛接點是否存在於零件掛接點陣列中。
        /// </summary>
        /// <param name="hpName">掛接點名稱。</param>
        /// <returns>
        /// true 表示存在；false 則否。
        /// </returns>
        public Boolean HasHp(String hpName)
        {
            // Builds the lookup on the first call; a null name throws ArgumentNullException from
            // ContainsKey.
            return HpLookup.ContainsKey(hpName);
        }

        /// <summary>
        /// 取得指定掛接點從零件掛接點陣列中。
        /// </summary>
        /// <param name="hpName">掛接點名稱。</param>
        /// <returns>
        /// 掛接點; null 表示不存在。
        /// </returns>
        public Hardpoint GetHp(String hpName)
        {
            // Throws instead of returning null, so callers that only want to test a name should
            // use HasHp first.
            Hardpoint hpFound = TryGetHp(hpName);
            if (hpFound == null)
            {
                // Number 1 formats as "No hard point '{0}' found at '{1}'", with this object as
                // the location.
                throw new CharException(1, hpName, this);
            }
            return hpFound;
        }


        private Hardpoint TryGetHp(String hpName)
        {
            Hardpoint hpFound;
            // On a miss hpFound stays null, which GetHp turns into the exception.
            HpLookup.TryGetValue(hpName, out hpFound);
            return hpFound;
        }
    }
}
