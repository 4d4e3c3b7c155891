// Stand-in for the Facebook SDK's FB entry point: Init succeeds at once and ActivateApp counts
// the app activations it would report.
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>App activations reported so far (for tests).</summary>
        public static int ActivationCount { get; private set; }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            // onHideUnity is not kept: nothing here ever covers the game. There is no login, so
            // authResponse has nothing to restore.
            IsInitialized = true;
            if (onInitComplete != null) onInitComplete();
        }

        public static void ActivateApp()
        {
            if (!IsInitialized)
            {
                Debug.Log("[Facebook] ActivateApp before Init: ignored");
                return;
            }

            ActivationCount++;
            Debug.Log("[Facebook] app activated");
        }

    }
}
