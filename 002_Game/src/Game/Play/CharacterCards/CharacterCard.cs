/*
 * Holds one character card's values, which cannot be changed after construction. The constructor
 * stores the scalar fields, the equipment list and the future data as given. It then sorts each
 * attribute key into basic, battle or invisible attributes, depending on which enum defines it. A
 * group object is created only when a key of that kind appears, so any group can stay null.
 */
using Game.Core.Common;
using Game.Play.Attrs;
using Game.Play.Finale;
using System;
using System.Collections.Generic;

namespace Game.Play.CharacterCards {

    /// <summary>Define the class for store character new cards </summary>
    public class CharacterCard {

        #region Fields
        private Int32 _addition;
        private BasicAttrs _basicAttrs;
        private BattleAttrs _battleAttrs;
        private InvisibleAttrs _invisibleAttrs;
        private Int32 _cgFace;
        private Int32 _clothes;
        private Int32 _charID;
        private List<Int32> _equipments;
        private CharCardFuture _charCardFuture;
        #endregion

        #region Constructor method
        public CharacterCard(Int32 @add, Int32 charID, Int32 cgFace, Int32 clothes, List<Int32> equipments, Dictionary<Int32, Int32> attrs,
                             CharCardFuture charCardFuture) {
            _addition = @add;
            _charID = charID;
            _cgFace = cgFace;
            _clothes = clothes;
            // The list is stored by reference, so any later change the caller makes to it shows
            // through Equipments.
            _equipments = equipments;
            _charCardFuture = charCardFuture;

            // Each key is checked against BasicAttrType first, then BattleAttrType, then
            // InvisibleAttrType. The first enum that defines the key wins, and a key defined by
            // none of them is dropped without error.
            foreach(var attr in attrs) {
                switch(Enum.IsDefined(typeof(BasicAttrType), attr.Key)) {
                    case true: {
                        // Appending String.Empty turns the integer key into text such as "12",
                        // which Enum.Parse reads back as the member with that numeric value.
                        var typebasic = (BasicAttrType)Enum.Parse(typeof(BasicAttrType), attr.Key + String.Empty);
                        // The group is created on first use, so BasicAttrs stays null when attrs
                        // holds no basic key.
                        if(_basicAttrs== null) {
                            _basicAttrs = new BasicAttrs();
                        }
                        _basicAttrs[typebasic] = attr.Value;
                        break;
                    }
                    case false: {
                        switch(Enum.IsDefined(typeof(BattleAttrType), attr.Key)) {
                            case true: {
                                var typebattle = (BattleAttrType)Enum.Parse(typeof(BattleAttrType), attr.Key + String.Empty);
                                if(_battleAttrs == null) {
                                    _battleAttrs = new BattleAttrs();
                                }
                                _battleAttrs[typebattle] = attr.Value;
                                break;
                            }
                            case false: {
                                switch(Enum.IsDefined(typeof(InvisibleAttrType), attr.Key)) {
                                    case true: {
                                        var typeInvisible = (InvisibleAttrType)Enum.Parse(typeof(InvisibleAttrType), attr.Key + String.Empty);
                                        if(_invisibleAttrs == null) {
                                            _invisibleAttrs = new InvisibleAttrs();
                                        }
                                        _invisibleAttrs[typeInvisible] = attr.Value;
                                        break;
                                    }
                                }
                                // This break ends the battle switch's false case; a key with no
                                // invisible match is simply skipped.
                                break;
                            }
                        }
                        break;
                    }
                }
            }
        }
        #endregion

        #region Properties

        /// <summary> Function for Addition Property </summary>
        public Int32 Addition {
            get { return _addition; }
        }

        /// <summary> Function for BasicAttrs Property </summary>
        public BasicAttrs BasicAttrs {
            // Null when attrs held no basic attribute. The same holds for BattleAttrs and
            // InvisibleAttrs, so callers must check before indexing.
            get { return _basicAttrs; }
        }

        /// <summary> Function for BattleAttrs Property </summary>
        public BattleAttrs BattleAttrs {
            get { return _battleAttrs; }
        }

        /// <summary> Function for InvisibleAttrs Property </summary>
        public InvisibleAttrs InvisibleAttrs {
            get { return _invisibleAttrs; }
        }

        /// <summary> Function for CgFace Property </summary>
        public Int32 CgFace {
            get { return _cgFace; }
        }

        public Int32 Clothes {
            get { return _clothes; }
        }

        /// <summary> Function for CharID Property </summary>
        public Int32 CharID {
            get { return _charID; }
        }

        /// <summary> Function for Equipments Property </summary>
        public List<Int32> Equipments {
            get { return _equipments; }
        }

        /// <summary> Function for CharCardFuture Property </summary>
        public CharCardFuture CharCardFuture {
            get { return _charCardFuture; }
        }

        #endregion
    } // class CharacterCard 
} // namespace Game.Play.CharacterCards
