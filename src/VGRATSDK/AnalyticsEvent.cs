namespace VGRATSDK
{
    /// <summary>
    /// An AnalyticsEvent represents an analytics event to be logged.
    /// </summary>
    public abstract class AnalyticsEvent
    {
        private static AnalyticsEventNull _NullEvent;

        protected AnalyticsEvent()
        {
        }

        /// <summary>
        /// Gets an event that does not log.
        /// </summary>
        public static AnalyticsEvent NullEvent
        {
            get {
                // Lazy creation with no locking, so two threads reading at once may each build an
                // instance; harmless, since the instance holds no state.
                if (_NullEvent == null)
                {
                    _NullEvent = new AnalyticsEventNull();
                }
                return _NullEvent;
            }
        }

        /// <summary>
        /// Add a key to the event
        /// </summary>
        /// <returns>this</returns>
        /// <param name="Key">key value</param>
        /// <param name="Value">Value.</param>
        public AnalyticsEvent AddParam(string Key, string Value)
        {
            // Parameters are discarded and the same instance is returned, so calls can be chained
            // while nothing is recorded.
            return this;
        }

        private sealed class AnalyticsEventNull : AnalyticsEvent
        {
            public AnalyticsEventNull() : base() { }
        }
    }
}
