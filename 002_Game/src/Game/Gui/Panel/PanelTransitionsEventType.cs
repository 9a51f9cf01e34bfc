using UnityEngine;

namespace Game.Gui.Panel {
    /// <summary>
    /// 過場動畫相關事件
    /// </summary>
    public static class PanelTransitionsEventType {

            /// <summary>
            /// Hint的資訊改變時
            /// </summary>
            public const int CHANGE_HINT = 273;
    }
}
