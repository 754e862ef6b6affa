// Stand-in for the TwitchUnity plugin: the channel's chat room, in process and with no network.
using System;
using System.Collections.Generic;

namespace TwitchUnity {
    /// <summary>
    /// Viewers' messages are posted by a host or a test with PostViewerMessage and PostViewerLeave;
    /// each connected chat passes them on in Update. What the game sends is kept in SentMessages and
    /// printed.
    /// </summary>
    public class Chat {
        public class Message {
            public string Username { get; private set; }
            public string DisplayName { get; private set; }
            public string Text { get; private set; }
            /// <summary>
            /// The words of Text, split at spaces.
            /// </summary>
            public string[] TextArray { get; private set; }
            public DateTime Timestamp { get; private set; }
            public bool IsSubscriber { get; private set; }

            public Message(string username, string displayName, string text, bool isSubscriber) {
                Username = username;
                DisplayName = displayName;
                Text = text;
                TextArray = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                Timestamp = DateTime.Now;
                IsSubscriber = isSubscriber;
            }
        }

        private static readonly List<Chat> connected = new List<Chat>();

        /// <summary>
        /// Every message the game has sent to a chat, oldest first.
        /// </summary>
        public static readonly List<string> SentMessages = new List<string>();

        // A Message, or the username (string) of a viewer who left.
        private readonly Queue<object> received = new Queue<object>();
        private string channel;

        public event Action<Message> OnMessage;
        public event Action<string> OnLeave;

        public bool IsConnected { get { return connected.Contains(this); } }

        public void Connect(string username, string oauthToken) {
            channel = username;
            if (!IsConnected) {
                connected.Add(this);
            }
        }

        public void Disconnect() {
            connected.Remove(this);
            received.Clear();
        }

        /// <summary>
        /// Passes on what viewers posted since the last Update, in the order posted.
        /// </summary>
        public void Update() {
            while (IsConnected && received.Count > 0) {
                object item = received.Dequeue();
                Message message = item as Message;
                if (message != null) {
                    if (OnMessage != null) {
                        OnMessage(message);
                    }
                } else if (OnLeave != null) {
                    OnLeave((string)item);
                }
            }
        }

        public void SendMessage(string message) {
            if (!IsConnected) {
                return;
            }
            SentMessages.Add(message);
            Console.WriteLine("[Twitch chat #" + channel + "] " + message);
        }

        /// <summary>
        /// A viewer writes in the chat room; every connected chat receives it.
        /// </summary>
        public static void PostViewerMessage(string username, string text, bool isSubscriber = false) {
            foreach (Chat chat in connected) {
                chat.received.Enqueue(new Message(username, username, text, isSubscriber));
            }
        }

        /// <summary>
        /// A viewer leaves the chat room; every connected chat receives it.
        /// </summary>
        public static void PostViewerLeave(string username) {
            foreach (Chat chat in connected) {
                chat.received.Enqueue(username);
            }
        }
    }
}
