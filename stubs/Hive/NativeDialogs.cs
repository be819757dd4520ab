// Stand-in for Hive's native dialogs (share sheet, store rating prompt): records what was asked, shows nothing.
using System.Collections.Generic;
using UnityEngine;

namespace Hive.NativeDialogs
{
    public static class ShareDialog
    {
        private static readonly List<string> _messages = new List<string>();

        public static void Show(string message, Texture2D image)
        {
            _messages.Add(message);
            Debug.Log("Share asked: " + message);
        }
    }

    public static class RateDialog
    {
        public static int ShownCount { get; private set; }

        public static void Show()
        {
            ShownCount++;
            Debug.Log("Store rating prompt asked");
        }
    }
}
