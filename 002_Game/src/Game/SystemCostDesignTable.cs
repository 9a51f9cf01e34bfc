using Game.Form.Row;

namespace Game
{
    namespace Form
    {
        namespace Table
        {
            /// <summary>
            /// Тђфуюфт▒ъТђДУАе
            /// </summary>
            public class SystemCostDesignTable : DesignTable<SystemCostDesignData>
            {
                public SystemCostDesignTable()
                {
                    // The rows come from the "system_cost" data file.
                    fileName = "system_cost";
                }
            }
        }
    }
}
