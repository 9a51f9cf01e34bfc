/*
 * Holds one SetAtlas request so Awake can replay it and load replies can be matched against it.
 */
namespace Game.Core.Gui.Component
{
    internal class AssignAtlasData
    {
        public string path;

        public string atlasName;

        public string spriteName;

        public AssignAtlasCtrl.CompleteCallback cb;

        public object[] args;
    }
}
