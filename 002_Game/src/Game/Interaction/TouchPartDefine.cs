namespace Game.Interaction {
	/// <summary>
	/// 身體部位設定
	/// </summary>
	public struct TouchPartDefine {
		/// <summary>
		/// 無
		/// </summary>
		public const int NONE = 0;
		/// <summary>
		/// 頭
		/// </summary>
		public const int HEAD = 1;
		/// <summary>
		/// 臉
		/// </summary>
		public const int FACE = 2;
		/// <summary>
		/// 胸上
		/// </summary>
		public const int CHEST = 3;
		/// <summary>
		/// 手
		/// </summary>
		public const int HAND = 4;
		/// <summary>
		/// 下身
		/// </summary>
		public const int SKIRT = 5;
	}
}
