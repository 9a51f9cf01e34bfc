namespace Game.Interaction {
	/// <summary>
	/// 觸控類型
	/// </summary>
	public struct TouchTypeDefine {
		/// <summary>
		/// 點按
		/// </summary>
		public const int CLICK = 1;
		/// <summary>
		/// 滑動
		/// </summary>
		public const int SLIDE = 2;
	}
}
