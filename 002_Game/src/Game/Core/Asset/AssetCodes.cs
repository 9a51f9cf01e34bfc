/*
 * Shared asset-loading constants: numeric error codes for load and download failures, the
 * extension strings for asset files, and two internal enums for the kind of file requested and the
 * stage a load has reached. The enums are internal, so only this assembly can use them, while the
 * code and extension classes are public.
 */
namespace Game.Core.Asset
{
    public static class AssetExceptionNo
    {
        public const int LOAD_OBJECT_TIMEOUT = 1;
        public const int LOAD_OBJECT_ERROR = 2;
        public const int LOAD_OBJECT_NOT_EXIST = 3;
        public const int LOAD_OBJECT_NAME_NOT_MATCH = 4;
        public const int LOAD_OBJECT_NOT_IN_BUNDLE = 5;
        public const int DOWNLOAD_FILE_TIMEOUT = 6;
        public const int DOWNLOAD_FILE_ERROR = 7;
        public const int DOWNLOAD_FILE_FAILURE = 8;
        public const int DOWNLOAD_ABD_TIMEOUT = 9;
        /// <summary>
        /// The codes jump from 9 to 16 here, so values 10 through 15 are unassigned in this class.
        /// </summary>
        public const int DOWNLOAD_ABD_ERROR = 16;
        public const int DOWNLOAD_HOLDER_TIMEOUT = 17;
        public const int DOWNLOAD_HOLDER_ERROR = 18;
        public const int DOWNLOAD_HOLDER_ERROR_WITH_ERROR = 19;
        public const int LOAD_OBJECT_FILE_OR_ADDRESS_EMPTY = 20;
    }

    //资源文件扩展名
    public static class FileExtension
    {
        /// <summary>
        /// The abd extension is ".unity3d", not ".abd".
        /// </summary>
        public const string abd = ".unity3d";
        public const string abi = ".abi";
        public const string anim = ".anim";
        /// <summary>
        /// Kept in upper case, so an ordinal, case-sensitive comparison against ".fbx" would not
        /// match.
        /// </summary>
        public const string fbx = ".FBX";
        public const string prefab = ".prefab";
        public const string asset = ".asset";
        public const string png = ".png";
        public const string json = ".json";
        public const string mat = ".mat";
        public const string ogg = ".ogg";
        public const string wav = ".wav";
        public const string txt = ".txt";
        public const string controller = ".controller";
    }

    internal enum GetFileType
    {
        obj,
        texture,
        text,
        bytes,
    }

    internal enum LoadFileState
    {
        Init,
        DoLoad,
        DoAbdDownload,
        DoFileDownload,
    }
}
