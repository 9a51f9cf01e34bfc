/*
 * Computes one clothing item's stats from design tables for a given level. The constructor stores
 * the item id and level, then runs SetAttrs. SetAttrs looks up the item, cloth, refine-level and
 * refine-ability rows, caps the level, and fills an addition table and a multiplier table keyed by
 * attribute type as int. GetAttrAddition and GetAttrMultiplication read those tables, returning 0
 * and 1 for types that are not present.
 */
namespace Game.Clothes
{
  using Game.Play;
  using Game.Play.Attrs;
  using Game.Core.Common;
  using Game.Core.Form;
  using Game.Form.Table;
  using Game.Form.Row;
  using System;
  using System.Collections.Generic;

  /// <summary>
  /// 服データ
  /// </summary>
  public class ClothesBase
  {
    /// <summary>
    /// アイテムのID　keyはこれ
    /// </summary>
    private int _itemId;
    /// <summary>
    /// 服のID
    /// </summary>
    private int _clothesId;
    /// <summary>
    /// キャラのID
    /// </summary>
    private int _charId;
    /// <summary>
    /// 服の現在のレベル
    /// </summary>
    private int _level;
    /// <summary>
    /// 服変化能力データ
    /// </summary>
    private RefineAbilityDesignData _abilityData;
    /// <summary>
    /// 服変化により増えた数値の辞書
    /// </summary>
    private Dictionary<int, int> _attrAddition;
    /// <summary>
    /// 服変化により増えた倍率の辞書
    /// </summary>
    private Dictionary<int, float> _attrMultiplication;

    /// <summary>
    /// アイテムID、レベルから情報を割り振る
    /// </summary>
    /// <param name="id"></param>
    /// <param name="level"></param>
    public ClothesBase(int id, int level)
    {
      _itemId = id;
      _level = level;
      SetAttrs();
    }

    /// <summary>
    /// アイテムのID
    /// </summary>
    public int ItemId
    {
      get { return _itemId; }
    }

    /// <summary>
    /// 服のID
    /// </summary>
    public int ClothesId
    {
      get { return _clothesId; }
    }

    /// <summary>
    /// キャラのID
    /// </summary>
    public int CharId
    {
      get { return _charId; }
    }
    /// <summary>
    /// 服のレベル
    /// </summary>
    public int Level
    {
      get { return _level; }
    }

    /// <summary>
    /// 服の変化能力データ（step毎）
    /// </summary>
    public RefineAbilityDesignData AbilityData
    {
      get { return _abilityData; }
    }

    /// <summary>
    /// attrが追加値のとき、その値
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public int GetAttrAddition(int type)
    {
      // Types with no entry read 0, and so does every type when SetAttrs returned early.
      if (_attrAddition.ContainsKey(type))
        return _attrAddition[type];

      return 0;
    }

    /// <summary>
    /// attrが倍率のとき、その値
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public float GetAttrMultiplication(int type)
    {
      // Missing types read 1, the neutral multiplier.
      if (_attrMultiplication.ContainsKey(type))
        return _attrMultiplication[type];

      return 1f;
    }

    /// <summary>
    /// データ計算
    /// </summary>
    private void SetAttrs()
    {
      _attrAddition = new Dictionary<int, int>();
      _attrMultiplication = new Dictionary<int, float>();

      var itemTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<ItemDesignTable>();
      var refineAbilityTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<RefineAbilityDesignTable>();
      var refineOtherTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<RefineOtherDesignTable>();
      var clothTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<ClothDesignTable>();

      //服情報
      var itemData = itemTable.GetDesignData(_itemId);
      // A missing item or cloth row leaves both tables empty and AbilityData null. ClothesId and
      // CharId then stay 0.
      if (itemData == null)
        return;
      var clothData = clothTable.GetDesignData(itemData.foreignId);
      if (clothData == null)
        return;

      _clothesId = itemData.foreignId;
      _charId = clothData.charID;

      //レベルチェック
      if (_level > itemData.maxLevel)
        _level = itemData.maxLevel;

      //服レベルデータの計算（加算値は基礎値に％）
      var otherData = refineOtherTable.GetDesignData(_level);
      // The refine-level row just read uses the capped level: a level over maxLevel becomes
      // maxLevel, while lower values pass through unchanged. The ability row is chosen by the
      // item's refine group.
      _abilityData = refineAbilityTable.GetDesignData(itemData.refineGroup);

      // If either refine row is missing, the tables stay empty, though the ids and the capped
      // level are already set.
      if (otherData == null || _abilityData == null)
        return;

      var rare = itemData.rare;
      // Each base stat grows by a rarity-based percent and is truncated to int. For example,
      // attack 200 with GetAtk(rare) returning 15 gives 200 × 1.15 = 230.
      _attrAddition.Add((int)BattleAttrType.Attack, (int)(itemData.attack * (1.0d + otherData.GetAtk(rare) / 100.0d)));
      _attrAddition.Add((int)BattleAttrType.Precision, (int)(itemData.hit * (1.0d + otherData.GetHit(rare) / 100.0d)));
      _attrAddition.Add((int)BattleAttrType.Dodge, (int)(itemData.dodge * (1.0d + otherData.GetDodge(rare) / 100.0d)));
      _attrAddition.Add((int)BattleAttrType.Luck, (int)(itemData.luck * (1.0d + otherData.GetLuck(rare) / 100.0d)));

      //基本値
      foreach (BasicAttrType type in Enum.GetValues(typeof(BasicAttrType)))
      {
        // Every enum value gets an entry starting from 0, unless a key added above already exists.
        // The per-level ability addition is then added to it.
        if(!_attrAddition.ContainsKey((int)type))
          _attrAddition.Add((int)type, 0); 

        _attrAddition[(int)type] += _abilityData.GetAttrAddition(_level, (int)type);
      }
      
      foreach (BattleAttrType type in Enum.GetValues(typeof(BattleAttrType)))
      {
        // Keys are plain ints, so a BattleAttrType value equal to a BasicAttrType value shares one
        // entry and receives both additions.
        if(!_attrAddition.ContainsKey((int)type))
          _attrAddition.Add((int)type, 0); 

        _attrAddition[(int)type] += _abilityData.GetAttrAddition(_level, (int)type);
      }

      //基本値倍率
      foreach (BasicAttrType type in Enum.GetValues(typeof(BasicAttrType)))
      {
        // Multipliers start at 1 and the ability value is added, not multiplied; an ability value
        // of 0.2 gives 1.2.
        if(!_attrMultiplication.ContainsKey((int)(BasicAttrType)type))
          _attrMultiplication.Add((int)(BasicAttrType)type, 1f); 

        _attrMultiplication[(int)type] += _abilityData.GetAttrMultiplication(_level, (int)type); 
      }
      
      foreach (BattleAttrType type in Enum.GetValues(typeof(BattleAttrType)))
      {
        if(!_attrMultiplication.ContainsKey((int)(BattleAttrType)type))
          _attrMultiplication.Add((int)(BattleAttrType)type, 1f); 

        _attrMultiplication[(int)type] += _abilityData.GetAttrMultiplication(_level, (int)type);
      }
    }
  }
}
