// Stand-in for the pendant's application framework: category messages from the framework to subscribers.
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.WinCore.TPAppFwkRuntime
{
    public class TafReflectionMessage
    {
        internal TafReflectionMessage(string category)
        {
            Category = category;
        }

        public string Category { get; private set; }
    }

    public delegate void TafReflectorEventHandler(object sender, TafReflectionMessage message);

    public static class TafReflector
    {
        private static readonly object _lock = new object();
        private static readonly List<KeyValuePair<string, TafReflectorEventHandler>> _subscriptions =
            new List<KeyValuePair<string, TafReflectorEventHandler>>();

        public static void SubscribeCategory(object subscriber, TafReflectorEventHandler handler, string category)
        {
            lock (_lock)
            {
                _subscriptions.Add(new KeyValuePair<string, TafReflectorEventHandler>(category, handler));
            }
        }

        /// <summary>Stand-in extra: sends a message of that category to its subscribers, on the caller's thread.</summary>
        public static void Raise(string category)
        {
            List<TafReflectorEventHandler> handlers = new List<TafReflectorEventHandler>();
            lock (_lock)
            {
                foreach (KeyValuePair<string, TafReflectorEventHandler> s in _subscriptions)
                {
                    if (s.Key == category)
                    {
                        handlers.Add(s.Value);
                    }
                }
            }
            TafReflectionMessage message = new TafReflectionMessage(category);
            foreach (TafReflectorEventHandler handler in handlers)
            {
                handler(null, message);
            }
        }
    }
}
