/*
 * The contract between the messaging server and a server plug-in: the server subscribes to
 * OnSend, starts and stops the plug-in, and hands it client data and user logins and logouts.
 */
using System;

namespace PriteTix
{
    public delegate void OnSendEventArgsHandler(object sender, SisenSendEventArgs e);

    public delegate void OnSendDataEventArgsHandler(object sender, EventArgs e);

    public interface SisenMESS_Server_Inteface
    {
        event OnSendEventArgsHandler OnSend;

        event OnSendDataEventArgsHandler OnSendData;

        void StartService();

        void StopService();

        string _ID { get; }

        string _ManageApplicationName { get; }

        string _Product { get; }

        string _Company { get; }

        void _ReceiveData(object data);

        void _UserOnline(string userid, string user_online_type, string userip);

        void _UserOutLine(string userid);
    }
}
