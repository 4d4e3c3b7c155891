/*
 * Supplies the fixed details of a native traceback integration (its name, display name, version
 * and library paths) and keeps one lazily created instance.
 */
using UnityEngine;

namespace Soomla.Traceback.Integrations {
    public class AdMobTracebackIntegration : NativeTracebackIntegration {

        private const string TAG = "SoomlaTraceback AdMobIntegration";

        private static AdMobTracebackIntegration instance;

        private AdMobTracebackIntegration() {}

        /// <summary>
        /// Makes the instance on first read and returns that same object after; the private
        /// constructor stops other code from making more.
        /// </summary>
        private static AdMobTracebackIntegration Instance {
            get {
                if (instance == null) {
                    instance = new AdMobTracebackIntegration();}
                return instance; }
        }

        public override string GetIntegrationName() {
            return "admob";
        }

        public override string GetIntegrationDisplayName() {
            return "AdMob";
        }

        public override string GetIntegrationVersion() {
            return "3.1.1";
        }

        /// <summary>
        /// Builds a new array on each call, holding an iOS static library path and an Android jar
        /// path.
        /// </summary>
        public override string[] GetDependencies() {
            return new string[] { 
                "Plugins/iOS/SoomlaTraceback/libAdMobTracebackIntegration.a",
                "Plugins/Android/SoomlaTraceback/libs/AdMobTracebackIntegration.jar"
            };
        }

        public override string GetiOSClassName() {
            return "";
        }

        public override string GetAndroidClassName() {
            return "";
        }
    }
}
