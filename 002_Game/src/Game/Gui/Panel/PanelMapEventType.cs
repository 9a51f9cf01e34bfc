using UnityEngine;
namespace Game.Gui.Panel {
	/// <summary>
	/// 有關地圖會發生的事件。
	/// <para>地圖打開聊天室的事件請使用 PanelChatroomEventType。</para>
	/// </summary>
	public static class PanelMapEventType {

		/// <summary>
        /// 按下聊天室按鈕事件
        /// </summary>
        public const int CHATROOM_ON_CLICK = 1;
	}
}
