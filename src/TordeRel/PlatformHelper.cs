/*
 * Classifies Unity's Application.platform: whether it is driven by mouse or touch, whether it is
 * mobile or an editor. It also maps a RuntimePlatform onto the smaller Platform enum, which groups
 * both editors into one value.
 */
using UnityEngine;

namespace TordeRel
{
    public static class PlatformHelper
    {
        public enum Platform
        {
            Editor,
            Ios,
            Android,
            WP8,
            Windows,
            Mac,
            Linux,
        }


        /// <summary>
        /// True for the Windows and OSX editors, the Windows, OSX and Linux players and the two web
        /// players; every other platform gives false.
        /// </summary>
        public static bool IsPlatformWithMouse()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.WindowsEditor:
                case RuntimePlatform.OSXEditor:
                case RuntimePlatform.WindowsPlayer:
                case RuntimePlatform.OSXPlayer:
                case RuntimePlatform.WindowsWebPlayer:
                case RuntimePlatform.OSXWebPlayer:
                case RuntimePlatform.LinuxPlayer:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Same three platforms as IsMobilePlatform: iPhone, Android and WP8.
        /// </summary>
        public static bool IsPlatformWithTouchPad()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.IPhonePlayer:
                case RuntimePlatform.Android:
                case RuntimePlatform.WP8Player:
                    return true;

                default:
                    return false;
            }
        }

        public static bool IsMobilePlatform()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.IPhonePlayer:
                case RuntimePlatform.Android:
                case RuntimePlatform.WP8Player:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// True only for the Windows and OSX editors.
        /// </summary>
        public static bool IsEditorPlatform()
        {
            return Application.platform == RuntimePlatform.WindowsEditor
                || Application.platform == RuntimePlatform.OSXEditor;
        }

        /// <summary>
        /// For example, OSXEditor and WindowsEditor both give Platform.Editor. Values not listed,
        /// such as the web players, log an error and then throw NotImplementedException.
        /// </summary>
        public static Platform GetPlatform(RuntimePlatform runtimePlatform)
        {
            switch (runtimePlatform)
            {
                case RuntimePlatform.WindowsEditor:
                case RuntimePlatform.OSXEditor:
                    return Platform.Editor;

                case RuntimePlatform.Android:
                    return Platform.Android;

                case RuntimePlatform.IPhonePlayer:
                    return Platform.Ios;

                case RuntimePlatform.WP8Player:
                    return Platform.WP8;

                case RuntimePlatform.WindowsPlayer:
                    return Platform.Windows;

                case RuntimePlatform.OSXPlayer:
                    return Platform.Mac;

                case RuntimePlatform.LinuxPlayer:
                    return Platform.Linux;

                default:
                    Debug.LogError("Runtime platform " + runtimePlatform + " is not mapped to a platform!");
                    throw new System.NotImplementedException();
            }
        }
    }
}
