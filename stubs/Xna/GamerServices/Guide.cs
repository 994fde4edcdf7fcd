// Stand-in for the XNA Framework 3.1: the Guide (trial licence, marketplace, message boxes, storage device selector).
// The game is never bought here: IsTrialMode stays true unless a test itself sets SimulateTrialMode to false.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>The Guide: a trial that is never bought, no marketplace, message boxes written to standard output.</summary>
    public static class Guide
    {
        /// <summary>For tests only: false makes IsTrialMode false. Nothing in the program sets it.</summary>
        public static bool SimulateTrialMode { get; set; } = true;

        public static bool IsTrialMode
        {
            get { return SimulateTrialMode; }
        }

        public static bool IsVisible
        {
            get { return false; }
        }

        public static void ShowMarketplace(PlayerIndex player)
        {
            Console.WriteLine("Marketplace: not available here; the game stays a trial.");
        }

        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons, int focusButton,
            MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            Console.WriteLine("[" + title + "] " + text);
            return Complete(callback, state);
        }

        public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback callback, object state)
        {
            return Complete(callback, state);
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return new StorageDevice();
        }

        private static IAsyncResult Complete(AsyncCallback callback, object state)
        {
            IAsyncResult result = new CompletedResult(state);
            if (callback != null)
            {
                callback(result);
            }
            return result;
        }
    }
}
