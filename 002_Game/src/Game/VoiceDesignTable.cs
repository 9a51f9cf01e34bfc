/*
 * Voice design table loaded from the "voice" data file. It only sets the file name.
 */
using Game.Form.Row;

namespace Game
{
    namespace Form
    {
        namespace Table
        {
            /// <summary>
            /// У»ГжЪ│У┐ЏтљјтЈ░Уё╣ТюгТ▓ЪжђџС┐АТЂ»УДётѕњУ«ЙУ«А
            /// </summary>
            public class VoiceDesignTable : DesignTable<VoiceDesignData>
            {
                public VoiceDesignTable()
                {
                    fileName = "voice";
                }
            }
        }
    }
}
