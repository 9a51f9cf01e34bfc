namespace Game.Play.Attrs
{
    //隐藏属性
    public enum InvisibleAttrType
    {
        //打落率
        FallChance=18,
        //降低对⽅方的打落率
        ResistFallChance,
        //爆头率
        HeadshotChance,
        //降低对⽅方的爆头率
        ResistHeadshotChance,
        //暴击率
        CriticalHitChance,
        //降低对⽅方的暴击率
        ResistCriticalHitChance,
        //暴击强度，真正的攻击值=本来的攻击值+攻击值*暴击强度
        CriticalHitDamage,
        //减伤
        DamageReduction,
        //减伤率，最终减伤 = 减伤 + （总伤害-减伤）* 减伤率
        DamageReductionRate,
    }
}
