namespace lorrevia.com.Bridge.Common {
    public static class BRGEnvironments {
        /// <summary>
        /// The shared event source that CreateEventSource registers first.
        /// </summary>
        public static string AppBridgeEventSource {
            get { return "AppBridge"; }
        }
    }
}
