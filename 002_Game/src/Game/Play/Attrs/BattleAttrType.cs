namespace Game.Play.Attrs
{
    //可视属性，⼤大部分在战战⽃斗中体现
    public enum BattleAttrType
    {
        //攻击⼒力
        Attack=14,
        //精准⼒力
        Precision,
        //回避⼒力
        Dodge,
        //幸运 LU
        Luck,
    }
}
