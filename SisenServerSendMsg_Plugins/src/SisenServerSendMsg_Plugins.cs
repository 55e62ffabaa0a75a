/*
 * Watches a folder under the application's startup path for new .sisenmsg files, turns each file
 * into a send request, raises OnSend with it, and then deletes the file. StartService runs
 * work_Fun on a background thread, which creates the folder and the watcher and then returns,
 * while the watcher keeps raising Created events. StopService aborts that thread and disposes the
 * watcher, so it expects StartService to have run first.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using PriteTix;

namespace 服务器端群发消息插件
{
    public class SisenServerSendMsg_Plugins : SisenMESS_Server_Inteface
    {
        /// <summary>
        /// Only sets up the watcher and then ends, so it is usually finished by the time
        /// StopService aborts it.
        /// </summary>
        Thread work_thread;
        /// <summary>
        /// Assigned by work_Fun and read by StopService, so it is null if StopService runs before
        /// the worker thread gets this far.
        /// </summary>
        FileSystemWatcher Fsw;

        public event OnSendDataEventArgsHandler OnSendData;

        /// <summary>
        /// Raised once for each message file that parses fully; handlers receive the target, sender
        /// and body bytes.
        /// </summary>
        public event OnSendEventArgsHandler OnSend;

        public void StartService()
        {
            work_thread = new Thread(new ThreadStart(work_Fun));
            work_thread.IsBackground = true;
            work_thread.Start();
        }

        public void StopService()
        {
            work_thread.Abort();

            try
            {
                if (Fsw != null)
                {
                    // Stops further Created events before the watcher is disposed; any error here
                    // is ignored.
                    Fsw.EnableRaisingEvents = false;
                    Fsw.Dispose();
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// 插件自身的标识ID,请随机生成一个GUID值即可
        /// </summary>
        public string _ID
        {
            get
            {
                return "a2a4dee3-5ed1-4236-a653-2f8d3b4bcc31";//千万不能重复,否则在服务器端可能会错乱
            }
        }

        /// <summary>
        /// 功能模块管理应用程序的名称(即插件管理器,请确保名称一致)
        /// 例如:服务器端监控插件.exe
        /// </summary>
        public string _ManageApplicationName
        {
            get
            {
                return "服务器端群发消息插件.exe";
            }
        }

        public string _Product
        {
            get
            {
                return "服务器端群发消息插件";
            }
        }

        public string _Company
        {
            get
            {
                return "ZenroTor";
            }
        }

        /// <summary>
        /// 客户端通过插件发来的数据,处理后在此传入插件
        /// </summary>
        public void _ReceiveData(object data)
        {
        }

        /// <summary>
        /// 用户上线触发这个方法.userid为上线用户的用户ID
        /// 该方法为系统在用户登录成功后自动调用,插件无需调用该方法
        /// </summary>
        /// <param name="userid">上线的用户的ID</param>
        public void _UserOnline(string userid, string user_online_type, string userip)
        {
        }

        /// <summary>
        /// 用户下线触发这个方法.userid为下线用户的用户ID
        /// 该方法为系统在用户走服务端自动调用,插件无需调用该方法
        /// </summary>
        public void _UserOutLine(string userid)
        {
        }


        private void work_Fun()
        {
            try
            {
                // CreateDirectory does nothing if the folder already exists, and a failure is
                // ignored so that the watcher setup is still tried.
                Directory.CreateDirectory(Application.StartupPath + @"\Server_Plug_in\Abet_File\ServerMsgList\");
            }
            catch
            {

            }

            // Only files whose names match *.sisenmsg raise events, and only creation is handled,
            // so changes to an existing file are not resent.
            Fsw = new FileSystemWatcher(Application.StartupPath + @"\Server_Plug_in\Abet_File\ServerMsgList\", @"*.sisenmsg");
            Fsw.Created += new FileSystemEventHandler(Fsw_Created);
            Fsw.EnableRaisingEvents = true;
        }

        private void Fsw_Created(object sender, FileSystemEventArgs e)
        {
            // Together with the one-second sleep in sendmsg, the file is read about three seconds
            // after it appears.
            System.Threading.Thread.Sleep(2000);
            sendmsg(e.FullPath);
        }

        /// <summary>
        /// Expects four lines (IsMsg, sender, target, target-is-user-ID flag) and then the body,
        /// for example "True", "A", "B", "False", "hi\nthere", which sends "hi&lt;br&gt;there" to
        /// IP B.
        /// </summary>
        private void sendmsg(string filepath)
        {
            StreamReader sr = null;
            try
            {
                System.Threading.Thread.Sleep(1000);

                sr = new StreamReader(filepath, System.Text.Encoding.UTF8);

                SisenSendEventArgs sendclient = new SisenSendEventArgs();
                // bool.Parse accepts only True or False, ignoring case; anything else throws, the
                // catch skips the send, and the file is still deleted.
                sendclient.IsMsg = bool.Parse(sr.ReadLine());
                sendclient.SenderID = sr.ReadLine();
                sendclient.ToUserID = sr.ReadLine();
                bool botouserid = bool.Parse(sr.ReadLine());
                if (botouserid)
                {
                    sendclient.SendToType = SisenSendtoType.UserID;
                }
                else
                {
                    sendclient.SendToType = SisenSendtoType.IP;
                }

                string rtf = sr.ReadToEnd();
                
                // Only LF is replaced, so a CRLF body keeps its CR before each <br>.
                if (sendclient.IsMsg)
            {
                    //发送的是消息,做回车替换
                rtf = rtf.Replace("\n", "<br>");
                }

                sendclient.SendBytes = System.Text.Encoding.UTF8.GetBytes(rtf);

                sr.Dispose();
               
                //发送
                OnSend(this, sendclient);

            }
            catch
            {

            }
            finally
            {
                if (sr != null)
                {
                    sr.Dispose();
                }
            }

            try
            {
                // Runs whether the send succeeded or failed, so each file is processed at most
                // once.
                File.Delete(filepath);
            }
            catch
            {

            }
        }
    }
}
