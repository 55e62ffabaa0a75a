/*
 * Stands in for the messaging server that loads the plug-ins, which is not part of this project:
 * creates both plug-ins, prints their details and every send they raise, starts them, hands each
 * line of standard input to them as client data, and stops them at the end of input.
 */
using System;
using System.Text;
using PriteTix;

namespace Example
{
    class Program
    {
        static void Main()
        {
            SisenMESS_Server_Inteface[] plugins = { new 布谷鸟服务器端插件.HeartbeatPlugin(), new 服务器端群发消息插件.SisenServerSendMsg_Plugins() };
            foreach (SisenMESS_Server_Inteface plugin in plugins)
            {
                Console.WriteLine("{0} {1} {2} {3}", plugin._ID, plugin._Product, plugin._Company, plugin._ManageApplicationName);
                plugin.OnSend += (sender, e) => Console.WriteLine("{0}: {1} from '{2}' to '{3}' IsMsg={4}: {5}",
                    ((SisenMESS_Server_Inteface)sender)._Product, e.SendToType, e.SenderID, e.ToUserID, e.IsMsg, Encoding.UTF8.GetString(e.SendBytes));
                plugin.StartService();
            }
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                foreach (SisenMESS_Server_Inteface plugin in plugins)
                {
                    plugin._ReceiveData(Encoding.UTF8.GetBytes(line));
                }
            }
            foreach (SisenMESS_Server_Inteface plugin in plugins)
            {
                plugin.StopService();
            }
        }
    }
}
