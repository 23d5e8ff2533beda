/*
 * Builds a Unity WWW request from a Uri, adjusting the URL text for UNC network-share paths.
 */
using System;
using UnityEngine;

namespace TordeRel
{
    public static class WWWHelper
    {
        public static WWW FromUri(Uri uri)
        {
            if (uri.IsUnc)
            {
                // Workaround from http://forum.unity3d.com/threads/197108-WWW-file-url-without-file-and-Windows-network-share-hosted-file-on-Windows-machine
                return new WWW(uri.AbsoluteUri.Insert(5, "//"));
            }
            else
            {
                return new WWW(uri.AbsoluteUri);
            }
        }
    }
}
