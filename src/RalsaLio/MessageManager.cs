/*
 * Name-keyed publish and subscribe: handlers are kept in a list per message name, and SendMessage
 * calls each entry of that list in registration order with the given arguments.
 */
using System.Collections.Generic;

namespace RalsaLio
{
    public class MessageManager : Singleton<MessageManager>
    {
        public delegate void MessageCallback(params object[] objs);
        public Dictionary<string, List<MessageCallback>> mDictionary = new Dictionary<string, List<MessageCallback>>();


        public void AddMessageHandler(string name, MessageCallback cb)
        {
            // Duplicates are not checked, so a callback added twice runs twice for each message.
            if (mDictionary.ContainsKey(name))
            {
                mDictionary[name].Add(cb);
            }
            else
            {
                List<MessageCallback> newlist = new List<MessageCallback>();
                newlist.Add(cb);
                mDictionary.Add(name, newlist);
            }
        }


        /// <summary>
        /// Drops every handler registered under the name; a single callback cannot be removed on
        /// its own.
        /// </summary>
        public void RemoveMessageHandler(string name)
        {
            if (mDictionary.ContainsKey(name))
            {
                mDictionary.Remove(name);
            }

        }

        public void SendMessage(string name, params object[] objs)
        {
            foreach (KeyValuePair<string, List<MessageCallback>> item in mDictionary)
            {
                // A name with no handlers does nothing.
                if (item.Key == name)
                {
                    List<MessageCallback> callbacks = item.Value;
                    for (int i = 0; i < callbacks.Count; i++)
                    {
                        callbacks[i](objs);
                    }
                }
            }
        }
    }
}
