/*
 * What a plug-in hands the server to send: the bytes, whether they are a message, the sender
 * and the target, and how the target is matched.
 */
using System;

namespace PriteTix
{
    public enum SisenSendtoType
    {
        UserID,
        IP,
        等于
    }

    public class SisenSendEventArgs : EventArgs
    {
        public bool IsMsg { get; set; }

        public string SenderID { get; set; }

        public string ToUserID { get; set; }

        public SisenSendtoType SendToType { get; set; }

        public byte[] SendBytes { get; set; }
    }
}
