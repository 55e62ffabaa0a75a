/*
 * Runs a background loop that raises OnSend every five seconds with the current local time as
 * UTF-8 bytes, and appends byte-array data from _ReceiveData to a text file. StartService creates
 * the loop thread that StopService aborts through work_thread, so StartService must run first.
 */
using System;
using System.Text;
using System.Threading;
using PriteTix;

namespace 布谷鸟服务器端插件
{
    /// <summary>
    /// 布谷鸟服务器端插件
    /// </summary>
    public class HeartbeatPlugin : SisenMESS_Server_Inteface
    {
        private Thread work_thread;
        public HeartbeatPlugin()
        {
        }


        public event OnSendEventArgsHandler OnSend;

        public event OnSendDataEventArgsHandler OnSendData;

        public void StartService()
        {
            work_thread = new Thread(new ThreadStart(work_Fun));
            // Background status lets the process exit while this endless loop still runs.
            work_thread.IsBackground = true;
            work_thread.Start();
        }

        public void StopService()
        {
            work_thread.Abort();
        }

        public string _ID
        {
            get { return "6d5da134-5b65-48a8-bf00-5ac6a02fb944"; }
        }

        public string _ManageApplicationName
        {
            get {  return "myserver-tools.exe"; }
        }

        public string _Product
        {
            get { return "服务器端插件演示"; }
        }

        public string _Company
        {
            get { return "Northwind Labs"; }
        }


        public void _ReceiveData(object data)
        {
            if (data == null) { return; }
            byte[] contract = data as byte[];
            // Input that is not a byte array becomes null here and is dropped; decoded text is
            // appended with no separator between calls.
            if (contract == null) { return; }
            System.IO.File.AppendAllText("C:\\Plug_aaa.txt", Encoding.UTF8.GetString(contract));
        }

        public void _UserOnline(string userid, string user_online_type, string userip)
        {
            
        }

        public void _UserOutLine(string userid)
        {
            
        }

        private void work_Fun()
        {
            while (true)
            {
                // Sleeping before building the message delays the first send by five seconds after
                // start.
                Thread.Sleep(5000);
                SisenSendEventArgs e = new SisenSendEventArgs();
                e.IsMsg = false;
                e.SendBytes = Encoding.UTF8.GetBytes(DateTime.Now.ToString());
                e.SenderID = "";
                e.ToUserID = "";
                e.SendToType = SisenSendtoType.等于;
                // The local copy avoids a null call if the last subscriber detaches between the
                // check and the invocation.
                OnSendEventArgsHandler handler = OnSend;
                if (handler != null)
                {
                    handler(this, e);
                }
            }
        }
    }
}
