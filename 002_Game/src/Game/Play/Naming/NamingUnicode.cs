namespace Game.Play.Naming
{
    public static class NamingUnicode
    {
        /// <summary>
        /// Codepoint information.
        /// </summary>
        private class CodepointInfo
        {
            public CodepointInfo(int begin, int end, int width)
            {
                Begin = begin;
                End = end;
                Width = width;
            }
            /// <summary>
            /// Gets the begin.
            /// </summary>
            /// <value>The begin.</value>
            public int Begin
            {
                get;
                private set;
            }
            /// <summary>
            /// Gets the end.
            /// </summary>
            /// <value>The end.</value>
            public int End
            {
                get;
                private set;
            }
            /// <summary>
            /// Gets the width.
            /// </summary>
            /// <value>The width.</value>
            public int Width
            {
                get;
                private set;
            }
        }//CodepointInfo

        /// <summary>
        /// Ranges are inclusive and compared against single UTF-16 code units, so a surrogate pair
        /// counts as two invalid units.
        /// </summary>
        private static readonly CodepointInfo[]
                                AllowedCodepoints = new CodepointInfo[]{

            //digit '0'-'9'
            new CodepointInfo(48,57,1),	

            //english 'A'-'Z'
            new CodepointInfo(65,90,1),	

            //english 'a'-'z'
            new CodepointInfo(97,122,1),			

            //han
            new CodepointInfo(0x4E00,0x9FFF,2)
        };


        /// <summary>
        /// check if character is valid
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public static bool IsCharValid(char c)
        {
            int codepoint = (int)c;
            for (int i = 0; i < AllowedCodepoints.Length; i++)
            {
                var ci = AllowedCodepoints[i];
                // The first matching range wins; the ranges do not overlap.
                if (codepoint >= ci.Begin && codepoint <= ci.End)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// check if username is valid
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static bool IsNameValid(string name)
        {
            // Null or empty names are rejected here, while GetNameWidth returns 0 for them.
            if ( string.IsNullOrEmpty(name) ){
                return false;
            }

            for (int i = 0; i < name.Length; i++)
            {
                if (!IsCharValid(name[i]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// calculate the valid username width, chinese charactor is 2 
        /// while other character is 1
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static int GetNameWidth(string name)
        {
            if( string.IsNullOrEmpty(name) ){
                return 0 ;
            }
            int result = 0;
            for (int i = 0; i < name.Length; i++)
            {
                int codepoint = (int)name[i];
                // Characters outside every range still count as width 1, so the width of an
                // invalid name is not rejected, only estimated. Example: "ab" plus two han
                // characters gives 1 + 1 + 2 + 2 = 6.
                int wdth = 1;
                for (int ii = 0; ii < AllowedCodepoints.Length; ii++)
                {
                    var ci = AllowedCodepoints[ii];
                    if (codepoint >= ci.Begin && codepoint <= ci.End)
                    {
                        wdth = ci.Width;
                        break;
                    }
                }//inner for

                result += wdth;
            }//outter for

            return result;
        }
        
    }//NamingUnicode

}
