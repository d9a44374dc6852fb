// Stand-in for the Swim social SDK's AskManager (the SDK's managed part, vendored beside Ask): it keeps
// the asks that are waiting for a native callback, so a static callback finds its ask by AskID.
using System.Collections.Generic;

namespace Swim.Social.Internal
{
    public class AskManager
    {
        private readonly Dictionary<uint, Ask> PendingAsks = new Dictionary<uint, Ask>();

        public T CreateAsk<T>() where T : Ask, new()
        {
            T ask = new T();
            PendingAsks[ask.AskID] = ask;
            return ask;
        }

        /// <summary>
        /// Null when no ask of type T waits under AskID; a found ask is removed, so a second callback
        /// for the same ID finds nothing.
        /// </summary>
        public T FindAndRemoveAskWithID<T>(uint AskID) where T : Ask
        {
            Ask ask;
            if (!PendingAsks.TryGetValue(AskID, out ask) || !(ask is T))
                return null;

            PendingAsks.Remove(AskID);
            return (T)ask;
        }
    }
}
