/*
 * Inspector-filled reference holders for a character screen, with no behaviour of their own,
 * covering basic attributes, battle attributes and personal details. In the two attribute classes
 * each value label is paired with a sprite named by a short prefix of the same attribute, such as
 * strength with strSprite.
 */
using System;
using Game.Core.Event;
using Game.Core.Extension;
using Game.Core.Gui;
using Game.Core.Gui.Component;
using Game.Core.Gui.Panel;
using Game.Gui.Component;
using Game.Play.Attrs;
using Game.Play.CommonInfo;
using UnityEngine;

namespace Game.Gui.Panel
{
    /// <summary>
    /// Thirteen basic attributes, each with one UILabel field and one UISprite field.
    /// </summary>
    [Serializable]
    public class BasicAttributeUI
    {
        public UILabel strength;
        public UILabel spear;
        public UILabel vitality;
        public UILabel dexterity;
        public UILabel intelligence;
        public UILabel sociality;
        public UILabel dancing;
        public UILabel riding;
        public UILabel manner;
        public UILabel music;
        public UILabel cooking;
        public UILabel chess;
        public UILabel fatigue;

        public UISprite strSprite;
        public UISprite speSprite;
        public UISprite vitSprite;
        public UISprite dexSprite;
        public UISprite intSprite;
        public UISprite socSprite;
        public UISprite danSprite;
        public UISprite ridSprite;
        public UISprite manSprite;
        public UISprite musSprite;
        public UISprite cooSprite;
        public UISprite cheSprite;
        public UISprite fatSprite; 
    }
    /// <summary>
    /// Four battle attributes, each with one UILabel field and one UISprite field.
    /// </summary>
    [Serializable]
    public class BattleAttributeUI
    {
        public UILabel attack;
        public UILabel precision;
        public UILabel dodge;
        public UILabel luck;
        public UISprite atkSprite;
        public UISprite pcsSprite;
        public UISprite dodSprite;
        public UISprite lukSprite;
    }
    /// <summary>
    /// Personal details are labels only, with no sprites.
    /// </summary>
    [Serializable]
    public class PersonalInfoUI
    {
        public UILabel money;
        public UILabel birthday;
        public UILabel tall;
        public UILabel measurements;                //3围
    }
}
