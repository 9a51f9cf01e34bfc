/*
 * Asset data for a special move: animation clips, each paired with a curve, the sound and effect
 * entries it plays, and a flag to keep effects running through the charge motion.
 */
namespace Game.Battle
{
  using System;
  using System.Runtime.CompilerServices;
  using UnityEngine;

  /// <summary>
  /// ClipAnimationの情報
  /// </summary>
  [Serializable]
  public class ClipData
  {
    public string clipName = string.Empty;
    /// <summary>
    /// The default curve holds 1 at keys 0 and 1, a flat line.
    /// </summary>
    public AnimationCurve curve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 1f));
  }

  /// <summary>
  /// 必殺技の情報
  /// </summary>
  public class SkillInfo : ScriptableObject
  {
    public bool isChargeFxContinue; //エフェクトを溜めモーションまで継続する
    public ClipData[] clip = new ClipData[0]; //出っかいモーション
    public SfxData[] sfx = new SfxData[0]; //SE
    public FxData[] fx = new FxData[0]; //エフェクト
  }
}
