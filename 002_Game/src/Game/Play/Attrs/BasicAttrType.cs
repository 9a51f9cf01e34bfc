namespace Game.Play.Attrs
{
    //基础能力
    public enum BasicAttrType
    {
        //腕力 ST
        Strength=1,
        //技巧 ⻓长枪
        Spear,
        //体⼒力 VT
        Vitality,
        //敏捷 DX
        Dexterity,
        //知⼒力 IT
        Intelligence,
        //社交 SO
        Sociality,
        //技巧舞蹈
        Dancing,
        //技巧骑术
        Riding,
        //社交礼仪
        Manner,
        //音乐
        Music,
        //料理
        Cooking,
        //象棋
        Chess,
        //疲劳度
        Fatigue,
    }
}
