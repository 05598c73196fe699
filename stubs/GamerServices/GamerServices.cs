// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices (Xbox LIVE sign-in, marketplace and the
// system's dialogs), which MonoGame does not have. Billing and sign-in are not rebuilt: the game always
// runs as the unpaid trial, the marketplace buys nothing, and a message box answers with its default button.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon
    {
        None,
        Error,
        Warning,
        Alert
    }

    public class GamerPrivilegeException : Exception
    {
    }

    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }

    public static class Guide
    {
        private class MessageBoxResult : IAsyncResult
        {
            public int? Button;
            public object AsyncState { get; set; }
            public System.Threading.WaitHandle AsyncWaitHandle { get { return null; } }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }

        private static bool isTrialMode = true;

        /// <summary>
        /// Always the unpaid trial; only a test's own call may set it.
        /// </summary>
        public static bool IsTrialMode
        {
            get { return isTrialMode; }
            internal set { isTrialMode = value; }
        }

        public static void ShowMarketplace(PlayerIndex player)
        {
        }

        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
        }

        public static IAsyncResult BeginShowMessageBox(PlayerIndex player, string title, string text,
            IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            MessageBoxResult result = new MessageBoxResult { Button = focusButton, AsyncState = state };
            if (callback != null)
                callback(result);
            return result;
        }

        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return ((MessageBoxResult)result).Button;
        }
    }
}
