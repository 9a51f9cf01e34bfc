namespace Game.Battle
{
  using UnityEngine;

  /// <summary>
  /// 戦闘Bgm
  /// </summary>    
  public static class BattleBgm
  {
    public const string Loss = "bgm025"; //敗北
    public const string Nimble = "bgm026"; //技巧地形
    public const string Struggle = "bgm027"; //力地形
    public const string Speed = "bgm028"; //速攻地形
    public const string Victory = "bgm029"; //勝利

    /// <summary>
    /// The battle music is picked from the three field tracks.
    /// </summary>
    public static string[] RandomBgm = new string[] { Nimble, Struggle, Speed }; //ランダムBGM
  }
}
