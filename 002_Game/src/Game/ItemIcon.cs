/*
 * Shows an item as three stacked NGUI sprites: a rarity background, the item icon loaded through
 * an AssignAtlasCtrl, and a small rarity badge. Init runs once, lazily, from OnEnable or from any
 * public setter. It sets the three depths, applies the hide flags and attaches the atlas
 * controller; OnDestroy releases the atlas. SetItemID fetches the item's row from ItemDesignTable
 * and passes it to SetItemData. SetItemData picks rarity sprites only for weapon, armor,
 * decoration and mount items and shows no rarity for any other type. SetEmpty clears all three
 * layers.
 */
using System.Collections.Generic;
using Game.Backpack;
using Game.Core.Common;
using Game.Core.Extension;
using Game.Core.Gui.Component;
using Game.Form.Row;
using Game.Form.Table;
using UnityEngine;

namespace Game
{
    namespace Gui
    {
        namespace Component
        {
            public class ItemIcon : MonoBehaviour
            {
                [SerializeField]
                private UISprite bg;
                [SerializeField]
                private UISprite icon;
                [SerializeField]
                private UISprite rare;

                /// <summary>
                /// Base sorting depth. The icon draws one above it and the badge two above, so the
                /// badge covers the icon and the icon covers the background. Example: depth 10
                /// gives 10, 11 and 12.
                /// </summary>
                [SerializeField]
                private int depth;
                /// <summary>
                /// hideBg and hideRare are read only in Init, so changing either one after the
                /// first Init has no effect until UnInit runs.
                /// </summary>
                [SerializeField]
                public bool hideBg;
                [SerializeField]
                public bool hideRare;
                
                /// <summary>
                /// Found or added on the icon object in Init. It is null before Init, after
                /// OnDestroy, and when no icon sprite is assigned; in that last case IconID does
                /// nothing.
                /// </summary>
                private AssignAtlasCtrl _iconAtlasCtrl;
                /// <summary>
                /// Makes Init run once. UnInit resets it so that a later Init builds everything
                /// again.
                /// </summary>
                private bool _initDone;

                /// <summary>
                /// Plus grades share their base grade's background, e.g. RP uses the same frame as
                /// R. ItemRare.None has no entry here, so it leads to a null background name.
                /// </summary>
                Dictionary<ItemRare, string> _itemRareBgSpriteName = new Dictionary<ItemRare, string>()
                {
                    { ItemRare.N, "icon_N" },
                    { ItemRare.NP, "icon_N" },
                    { ItemRare.R, "icon_R" },
                    { ItemRare.RP, "icon_R" },
                    { ItemRare.SR, "icon_SR" },
                    { ItemRare.SRP, "icon_SR" },
                };

                /// <summary>
                /// Unlike the backgrounds, every grade here has its own badge sprite.
                /// </summary>
                Dictionary<ItemRare, string> _itemRareSpriteName = new Dictionary<ItemRare, string>()
                {
                    { ItemRare.N, "sprite_rank_N_small" },
                    { ItemRare.NP, "sprite_rank_N+_small" },
                    { ItemRare.R, "sprite_rank_R_small" },
                    { ItemRare.RP, "sprite_rank_R+_small" },
                    { ItemRare.SR, "sprite_rank_SR_small" },
                    { ItemRare.SRP, "sprite_rank_SR+_small" },
                };

                private string BgSpriteName
                {
                    set
                    {
                        if (bg != null)
                        {
                            bg.spriteName = value;
                        }
                    }
                }

                /// <summary>
                /// Write-only. 0 removes the loaded atlas; any other value asks the controller to
                /// load that icon id.
                /// </summary>
                private int IconID
                {
                    set
                    {
                        if (_iconAtlasCtrl == null)
                        {
                            return;
                        }
                        if (value == 0)
                        {
                            _iconAtlasCtrl.RemoveAtlas();
                        }
                        else
                        {
                            _iconAtlasCtrl.SetIconAtlasById(value);
                        }
                    }
                }

                /// <summary>
                /// Null sets the sprite name to "None" rather than null. A real name also resizes
                /// the badge to its pixel-perfect size.
                /// </summary>
                private string RareSpriteName
                {
                    set
                    {
                        if (rare != null)
                        {
                            if (value != null)
                            {
                                rare.spriteName = value;
                                rare.MakePixelPerfect();
                            }
                            else
                            {
                                rare.spriteName = "None";
                            }
                        }
                    }
                }

                /// <summary>
                /// Toggles only whether the badge renders; its sprite name stays as it is.
                /// </summary>
                public bool RareVisibled
                {
                    set
                    {
                        if (rare == null)
                        {
                            return;
                        }
                        rare.enabled = value;
                    }
                }

                public UISprite Icon
                {
                    get
                    {
                        return icon;
                    }
                }

                /// <summary>
                /// Each public setter also calls Init, so data set while the object is disabled is
                /// still applied correctly.
                /// </summary>
                private void OnEnable()
                {
                    if (!_initDone)
                    {
                        Init();
                    }
                }

                private void OnDestroy()
                {
                    UnInit();
                }

                /// <summary>
                /// Applies the serialized depth and hide flags to whichever sprites are assigned
                /// and attaches the atlas controller to the icon.
                /// </summary>
                private void Init()
                {
                    if (_initDone)
                    {
                        return;
                    }
                    _initDone = true;

                    if (bg != null)
                    {
                        bg.depth = depth;
                        bg.enabled = !hideBg;
                    }
                    if (icon != null)
                    {
                        _iconAtlasCtrl = icon.gameObject.GetAddComponent<AssignAtlasCtrl>();
                        icon.depth = depth + 1;
                    }
                    if (rare != null)
                    {
                        rare.depth = depth + 2;
                        rare.enabled = !hideRare;
                    }
                }

                private void UnInit()
                {
                    // Removing the atlas and clearing _initDone lets a later Init start with a
                    // fresh controller.
                    if (_initDone)
                    {
                        _iconAtlasCtrl.RemoveAtlas();
                        _iconAtlasCtrl = null;
                        _initDone = false;
                    }
                }

                public void SetEmpty()
                {
                    if (!_initDone)
                    {
                        Init();
                    }

                    // Leaves no background name, removes the icon atlas and sets the badge to
                    // "None".
                    BgSpriteName = null;
                    IconID = 0;
                    RareSpriteName = null;
                }

                public void SetItemID(int itemID)
                {
                    if (!_initDone)
                    {
                        Init();
                    }

                    // If the manager has no item table, the icon keeps whatever it showed before;
                    // it is not emptied.
                    ItemDesignTable itemDesignTable = SingletonBase<Game.Core.Form.DesignTableManager>.Instance.GetDesignTable<ItemDesignTable>();
                    if (itemDesignTable == null)
                    {
                        return;
                    }

                    // A null result from the table makes SetItemData empty the icon.
                    ItemDesignData itemDesignData = itemDesignTable.GetDesignData(itemID);
                    SetItemData(itemDesignData);
                }

                public void SetItemData(ItemDesignData itemData)
                {
                    if (!_initDone)
                    {
                        Init();
                    }

                    // IsDefined checks the raw number before any use of the cast, so an undefined
                    // type number shows an empty icon instead of reaching the switch.
                    if (itemData == null || !System.Enum.IsDefined(typeof(ItemType), (ItemType)itemData.type))  // УІЦТ▓АТюЅУ«ЙУ«АТЋ░ТЇ«ТѕќУ«ЙУ«АТЋ░ТЇ«жџЈТёЈС┐«Тћ╣уџётЄАТўЪ
                    {
                        SetEmpty();
                        return;
                    }

                    ItemType itemType = (ItemType)itemData.type;
                    // Stays None for every other item type. None has no entry in either map, so
                    // such items get a null background name and a "None" badge.
                    ItemRare itemRare = ItemRare.None;
                    int iconID = itemData.icon;

                    switch (itemType)
                    {
                        case ItemType.Weapon:  // жў╝тЎе
                        case ItemType.Armor:  // НФ╣жЊаУБЁтцЄ
                        case ItemType.Decoration:  // тБЂуЅЕ№╝ѕжФўтИїТюЏтєЁжЃесђЂт«ють«Хтєюухёуё╝ухёТъХсђЂу║ЕуЄЃу								
                        case ItemType.Mount:  // т║ДжЕг                      
                            // An undefined rare number also leaves None. Example: a Weapon with
                            // rare equal to ItemRare.SR gets "icon_SR" and "sprite_rank_SR_small".
                            if (System.Enum.IsDefined(typeof(ItemRare), (ItemRare)itemData.rare))
                            {
                                itemRare = (ItemRare)itemData.rare;
                            }
                            break;
                        default:
                            break;
                    }

                    if (_itemRareBgSpriteName.ContainsKey(itemRare))
                    {
                        BgSpriteName = _itemRareBgSpriteName[itemRare];
                    }
                    else
                    {
                        BgSpriteName = null;
                    }
                    // 0 here removes the atlas; any other id loads it.
                    IconID = iconID;
                    if (_itemRareSpriteName.ContainsKey(itemRare))
                    {
                        RareSpriteName = _itemRareSpriteName[itemRare];
                    }
                    else
                    {
                        RareSpriteName = null;
                    }
                }
            }
        }
    }
}
