namespace Game.Education
{
    /// <summary>
    /// Asset folders of the education scenes, named like the avg and battle ones.
    /// </summary>
    public static class EduDefine
    {
        /// <summary>
        /// {0} is the scene prefab name, used for both the folder and the file.
        /// </summary>
        public const string Scene = "art/scene/{0}";
        /// <summary>
        /// Folder of the EduSceneData assets.
        /// </summary>
        public const string assetsPath = "data/eduscene_data";
    }
}
