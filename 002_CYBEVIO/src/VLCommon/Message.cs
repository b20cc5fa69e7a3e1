using System;
using System.Collections.Generic;

namespace VLEditorLogic
{
    /// <summary>
    /// The editor's messages: listeners are called, in the order they were added, when a message
    /// of their name is broadcast.
    /// </summary>
    public class Message
    {
        private static readonly Dictionary<string, List<Action>> s_Listeners = new Dictionary<string, List<Action>>();

        public static void AddListener(string name, Action listener)
        {
            List<Action> listeners;
            if (!s_Listeners.TryGetValue(name, out listeners))
                s_Listeners[name] = listeners = new List<Action>();
            listeners.Add(listener);
        }

        public static void RemoveListener(string name, Action listener)
        {
            List<Action> listeners;
            if (s_Listeners.TryGetValue(name, out listeners))
                listeners.Remove(listener);
        }

        public static void Broadcast(string name)
        {
            List<Action> listeners;
            if (s_Listeners.TryGetValue(name, out listeners))
                foreach (Action listener in listeners.ToArray())
                    listener();
        }
    }
}

namespace VL.Common
{
    /// <summary>The editor's message class under the name the circuit lab uses.</summary>
    public class MessageHelper : VLEditorLogic.Message
    {
    }

    public static class MessageName
    {
        public const string MN_LAB_LOAD_COMPLETE = "MN_LAB_LOAD_COMPLETE";
        public const string MN_LINE_CLICK = "MN_LINE_CLICK";
        public const string MN_SFCP31_VALUED_CHANGED = "MN_SFCP31_VALUED_CHANGED";
    }
}
