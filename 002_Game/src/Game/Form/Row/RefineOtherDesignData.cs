/*
 * Holds per-rarity refine values from one table row: level-up, feed experience, feed money,
 * attack, hit, dodge and luck. Each of these seven stats has five columns, one for each of the N,
 * NP, R, RP and SR rarities. DetailParseDesignData fills all 35 fields and uses zero for any
 * missing key. The seven getters share one pattern: they check that the int is a defined ItemRare
 * value, cast it, and return that rarity's field, otherwise zero. Any ItemRare member without a
 * case in the switch also yields zero.
 */
using System;
using System.Collections.Generic;
using Game.Backpack;

namespace Game.Form.Row
{
    [Serializable]
    public class RefineOtherDesignData : DesignData
    {
        /// <summary>
        /// Fields are grouped by stat. Within each group the n, np, r, rp and sr prefixes line up
        /// with the ItemRare members N, NP, R, RP and SR used in the getters' switches.
        /// </summary>
        public int nLvUp;
        public int npLvUp;
        public int rLvUp;
        public int rpLvUp;
        public int srLvUp;

        public int nFeed;
        public int npFeed;
        public int rFeed;
        public int rpFeed;
        public int srFeed;
        
        public int nMoney;
        public int npMoney;
        public int rMoney;
        public int rpMoney;
        public int srMoney;
        
        public int nAtk;
        public int npAtk;
        public int rAtk;
        public int rpAtk;
        public int srAtk;

        public int nHit;
        public int npHit;
        public int rHit;
        public int rpHit;
        public int srHit;

        public int nDodge;
        public int npDodge;
        public int rDodge;
        public int rpDodge;
        public int srDodge;
        
        public int nLuck;
        public int npLuck;
        public int rLuck;
        public int rpLuck;
        public int srLuck;
        
        protected override void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {
            // Column keys spell the plus rarities out, so npLvUp reads npluslvup and rpLvUp reads
            // rpluslvup. Every later group follows the same scheme, as in nplusfeed or rplusluck.
            nLvUp = jsonRowData.ContainsKey("nlvup") ? Convert.ToInt32(jsonRowData["nlvup"]) : 0;
            npLvUp = jsonRowData.ContainsKey("npluslvup") ? Convert.ToInt32(jsonRowData["npluslvup"]) : 0;
            rLvUp = jsonRowData.ContainsKey("rlvup") ? Convert.ToInt32(jsonRowData["rlvup"]) : 0;
            rpLvUp = jsonRowData.ContainsKey("rpluslvup") ? Convert.ToInt32(jsonRowData["rpluslvup"]) : 0;
            srLvUp = jsonRowData.ContainsKey("srlvup") ? Convert.ToInt32(jsonRowData["srlvup"]) : 0;
            
            // The feed group is returned by GetFeedExp, and the money group below it by
            // GetFeedMoney.
            nFeed = jsonRowData.ContainsKey("nfeed") ? Convert.ToInt32(jsonRowData["nfeed"]) : 0;
            npFeed = jsonRowData.ContainsKey("nplusfeed") ? Convert.ToInt32(jsonRowData["nplusfeed"]) : 0;
            rFeed = jsonRowData.ContainsKey("rfeed") ? Convert.ToInt32(jsonRowData["rfeed"]) : 0;
            rpFeed = jsonRowData.ContainsKey("rplusfeed") ? Convert.ToInt32(jsonRowData["rplusfeed"]) : 0;
            srFeed = jsonRowData.ContainsKey("srfeed") ? Convert.ToInt32(jsonRowData["srfeed"]) : 0;
            
            nMoney = jsonRowData.ContainsKey("nmoney") ? Convert.ToInt32(jsonRowData["nmoney"]) : 0;
            npMoney = jsonRowData.ContainsKey("nplusmoney") ? Convert.ToInt32(jsonRowData["nplusmoney"]) : 0;
            rMoney = jsonRowData.ContainsKey("rmoney") ? Convert.ToInt32(jsonRowData["rmoney"]) : 0;
            rpMoney = jsonRowData.ContainsKey("rplusmoney") ? Convert.ToInt32(jsonRowData["rplusmoney"]) : 0;
            srMoney = jsonRowData.ContainsKey("srmoney") ? Convert.ToInt32(jsonRowData["srmoney"]) : 0;
            
            nAtk = jsonRowData.ContainsKey("natk") ? Convert.ToInt32(jsonRowData["natk"]) : 0;
            npAtk = jsonRowData.ContainsKey("nplusatk") ? Convert.ToInt32(jsonRowData["nplusatk"]) : 0;
            rAtk = jsonRowData.ContainsKey("ratk") ? Convert.ToInt32(jsonRowData["ratk"]) : 0;
            rpAtk = jsonRowData.ContainsKey("rplusatk") ? Convert.ToInt32(jsonRowData["rplusatk"]) : 0;
            srAtk = jsonRowData.ContainsKey("sratk") ? Convert.ToInt32(jsonRowData["sratk"]) : 0;
            
            nHit = jsonRowData.ContainsKey("nhit") ? Convert.ToInt32(jsonRowData["nhit"]) : 0;
            npHit = jsonRowData.ContainsKey("nplushit") ? Convert.ToInt32(jsonRowData["nplushit"]) : 0;
            rHit = jsonRowData.ContainsKey("rhit") ? Convert.ToInt32(jsonRowData["rhit"]) : 0;
            rpHit = jsonRowData.ContainsKey("rplushit") ? Convert.ToInt32(jsonRowData["rplushit"]) : 0;
            srHit = jsonRowData.ContainsKey("srhit") ? Convert.ToInt32(jsonRowData["srhit"]) : 0;
            
            // Missing keys give zero, so a row without dodge or luck columns makes the matching
            // getters return zero for every rarity.
            nDodge= jsonRowData.ContainsKey("ndodge") ? Convert.ToInt32(jsonRowData["ndodge"]) : 0;
            npDodge = jsonRowData.ContainsKey("nplusdodge") ? Convert.ToInt32(jsonRowData["nplusdodge"]) : 0;
            rDodge = jsonRowData.ContainsKey("rdodge") ? Convert.ToInt32(jsonRowData["rdodge"]) : 0;
            rpDodge = jsonRowData.ContainsKey("rplusdodge") ? Convert.ToInt32(jsonRowData["rplusdodge"]) : 0;
            srDodge = jsonRowData.ContainsKey("srdodge") ? Convert.ToInt32(jsonRowData["srdodge"]) : 0;
            
            nLuck= jsonRowData.ContainsKey("nluck") ? Convert.ToInt32(jsonRowData["nluck"]) : 0;
            npLuck = jsonRowData.ContainsKey("nplusluck") ? Convert.ToInt32(jsonRowData["nplusluck"]) : 0;
            rLuck = jsonRowData.ContainsKey("rluck") ? Convert.ToInt32(jsonRowData["rluck"]) : 0;
            rpLuck = jsonRowData.ContainsKey("rplusluck") ? Convert.ToInt32(jsonRowData["rplusluck"]) : 0;
            srLuck = jsonRowData.ContainsKey("srluck") ? Convert.ToInt32(jsonRowData["srluck"]) : 0;
        }
        
        /// <summary>
        /// Returns the level-up value for the given rarity; an unknown rarity and a zero or missing
        /// cell both return 0, so callers cannot tell them apart.
        /// </summary>
        public int GetLvUp(int rare)
        {
            int i = 0;
            // Casting an int to an enum never fails in C#, so this check is what limits the lookup
            // to named ItemRare values; an undefined int leaves i at zero.
            if (Enum.IsDefined(typeof(ItemRare), rare))
            {
                ItemRare itemRare = (ItemRare)rare;
                switch (itemRare)
                {
                    // Example: passing the int value of ItemRare.R returns rLvUp, which came from
                    // the rlvup column.
                    case ItemRare.N:
                        i = nLvUp;
                        break;
                    case ItemRare.NP:
                        i = npLvUp;
                        break;
                    case ItemRare.R:
                        i = rLvUp;
                        break;
                    case ItemRare.RP:
                        i = rpLvUp;
                        break;
                    case ItemRare.SR:
                        i = srLvUp;
                        break;
                }
            }
            return i;
        }

        /// <summary>
        /// Same lookup as GetLvUp, but over the feed fields, which came from nfeed, nplusfeed,
        /// rfeed, rplusfeed and srfeed.
        /// </summary>
        public int GetFeedExp(int rare)
        {
            int i = 0;

            if (Enum.IsDefined(typeof (ItemRare), rare))
            {
                ItemRare itemRare = (ItemRare) rare;
                switch (itemRare)
                {
                    case ItemRare.N:
                        i = nFeed;
                        break;
                    case ItemRare.NP:
                        i = npFeed;
                        break;
                    case ItemRare.R:
                        i = rFeed;
                        break;
                    case ItemRare.RP:
                        i = rpFeed;
                        break;
                    case ItemRare.SR:
                        i = srFeed;
                        break;
                }
            }

            return i;
        }

        /// <summary>
        /// Same lookup over the money fields, which came from the nmoney through srmoney columns;
        /// undefined rarities give 0.
        /// </summary>
        public int GetFeedMoney(int rare)
        {
            int i = 0;

            if (Enum.IsDefined(typeof (ItemRare), rare))
            {
                ItemRare itemRare = (ItemRare) rare;
                switch (itemRare)
                {
                    case ItemRare.N:
                        i = nMoney;
                        break;
                    case ItemRare.NP:
                        i = npMoney;
                        break;
                    case ItemRare.R:
                        i = rMoney;
                        break;
                    case ItemRare.RP:
                        i = rpMoney;
                        break;
                    case ItemRare.SR:
                        i = srMoney;
                        break;
                }
            }

            return i;
        }
        
        /// <summary>
        /// Same lookup over the attack fields, which came from natk, nplusatk, ratk, rplusatk and
        /// sratk.
        /// </summary>
        public int GetAtk(int rare)
        {
            int i = 0;

            if (Enum.IsDefined(typeof(ItemRare), rare))
            {
                ItemRare itemRare = (ItemRare)rare;
                switch (itemRare)
                {
                    case ItemRare.N:
                        i = nAtk;
                        break;
                    case ItemRare.NP:
                        i = npAtk;
                        break;
                    case ItemRare.R:
                        i = rAtk;
                        break;
                    case ItemRare.RP:
                        i = rpAtk;
                        break;
                    case ItemRare.SR:
                        i = srAtk;
                        break;
                }
            }

            return i;
        }

        /// <summary>
        /// Same lookup over the hit fields, which came from the nhit through srhit columns.
        /// </summary>
        public int GetHit(int rare)
        {
            int i = 0;
            if (Enum.IsDefined(typeof(ItemRare), rare))
            {
                ItemRare itemRare = (ItemRare)rare;
                switch (itemRare)
                {
                    case ItemRare.N:
                        i = nHit;
                        break;
                    case ItemRare.NP:
                        i = npHit;
                        break;
                    case ItemRare.R:
                        i = rHit;
                        break;
                    case ItemRare.RP:
                        i = rpHit;
                        break;
                    case ItemRare.SR:
                        i = srHit;
                        break;
                }
            }
            return i;
        }

        /// <summary>
        /// Same lookup over the dodge fields, which came from the ndodge through srdodge columns.
        /// </summary>
        public int GetDodge(int rare)
        {
            int i = 0;

            if (Enum.IsDefined(typeof(ItemRare), rare))
            {
                ItemRare itemRare = (ItemRare)rare;
                switch (itemRare)
                {
                    case ItemRare.N:
                        i = nDodge;
                        break;
                    case ItemRare.NP:
                        i = npDodge;
                        break;
                    case ItemRare.R:
                        i = rDodge;
                        break;
                    case ItemRare.RP:
                        i = rpDodge;
                        break;
                    case ItemRare.SR:
                        i = srDodge;
                        break;
                }
            }

            return i;
        }

        /// <summary>
        /// Same lookup over the luck fields, which came from the nluck through srluck columns; a
        /// rarity with no case returns 0.
        /// </summary>
        public int GetLuck(int rare)
        {
            int i = 0;

            if (Enum.IsDefined(typeof(ItemRare), rare))
            {
                ItemRare itemRare = (ItemRare)rare;
                switch (itemRare)
                {
                    case ItemRare.N:
                        i = nLuck;
                        break;
                    case ItemRare.NP:
                        i = npLuck;
                        break;
                    case ItemRare.R:
                        i = rLuck;
                        break;
                    case ItemRare.RP:
                        i = rpLuck;
                        break;
                    case ItemRare.SR:
                        i = srLuck;
                        break;
                }
            }

            return i;
        }
    }
}
