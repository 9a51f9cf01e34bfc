/*
 * Serializable sound and effect entries, and the ScriptableObject assets that list them:
 * FieldEffectInfo for terrain and HeadshotInfo for the finisher cut-in. Each entry pairs a delay
 * with a cache name, a data name, a target and a target part, plus a hold flag. The two entry
 * types have identical fields, and each asset holds one array of each kind.
 */
namespace Game.Battle
{
  using System;
  using System.Runtime.CompilerServices;
  using UnityEngine;

  /// <summary>
  /// 音の情報
  /// </summary>
  [Serializable]
  public class SfxData
  {
    public float delay; //あるタイミングで鳴らすためのミントなどのタイミング
    public string name = string.Empty; //キャッシュ用の名前
    public string cutname = string.Empty; //情報データ用の名前
    public string target = string.Empty;
    public string targetpart = string.Empty;
    public bool hold = true; //ターンが交代したとき、終了させるなら「false」
  }

  /// <summary>
  /// エフェクトの情報
  /// </summary>
  [Serializable]
  public class FxData
  {
    public float delay; //あるタイミングで鳴らすためのミントなどのタイミング
    public string name = string.Empty; //キャッシュ用の名前
    public string cutname = string.Empty; //情報データ用の名前
    public string target = string.Empty;
    public string targetpart = string.Empty;
    public bool hold = true; //ターンが交代したとき、終了させるなら「false」
  }

  /// <summary>
  /// 地形の情報
  /// </summary>
  public class FieldEffectInfo : ScriptableObject
  {
    /// <summary>
    /// Starts as an empty array, so a freshly created asset has no null array to read.
    /// </summary>
    public SfxData[] sfx = new SfxData[0]; //SE
    public FxData[] fx = new FxData[0]; //エフェクト
  }
}

namespace Game.Battle
{
  using UnityEngine;

  /// <summary>
  /// 必殺カットインの情報
  /// </summary>
  public class HeadshotInfo : ScriptableObject
  {
    public SfxData[] sfx = new SfxData[0]; //SE
    public FxData[] fx = new FxData[0]; //エフェクト
  }
}
