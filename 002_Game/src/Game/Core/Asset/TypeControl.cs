/*
 * Names the asset types the loader works with and maps each to the file extension it is stored
 * under.
 */
using UnityEngine;
using System;

namespace Game.Core.Asset
{
    public class TypeControl
    {
        public static Type Prefab = typeof(GameObject);
        public static Type Mat = typeof(Material);
        public static Type Texture = typeof(Texture);
        public static Type Texture2D = typeof(Texture2D);
        public static Type ScriptableObject = typeof(ScriptableObject);
        public static Type TextAsset = typeof(TextAsset);
        public static Type Audio = typeof(AudioClip);
        /// <summary>
        /// string stands for plain text files.
        /// </summary>
        public static Type Text = typeof(string);
        public static Type AnimatorController = typeof(RuntimeAnimatorController);
        public static Type AnimatorClip = typeof(AnimationClip);


        /// <summary>
        /// Types are compared by reference against the exact types above, so a subclass or any
        /// other type returns null. Texture and Texture2D both give ".png", TextAsset gives
        /// ".json", and string gives ".txt".
        /// </summary>
        public static string TypeToFileExt(Type type)
        {
            if (type == Prefab)
            {
                return ".prefab";
            }
            else if (type == Mat)
            {
                return ".mat";
            }
            else if (type == Texture)
            {
                return ".png";
            }
            else if (type == Texture2D)
            {
                return ".png";
            }
            else if (type == ScriptableObject)
            {
                return ".asset";
            }
            else if (type == TextAsset)
            {
                return ".json";
            }
            else if (type == Audio)
            {
                return ".ogg";
            }
            else if (type == Text)
            {
                return ".txt";
            }
            else if (type == AnimatorController)
            {
                return ".controller";
            }
            else if (type == AnimatorClip)
            {
                return ".anim";
            }
            return null;
        }
    }
}
