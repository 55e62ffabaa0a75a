/*
 * Declares a single parameterless void method that every implementing type must supply.
 */
using System.Windows.Forms;
using System.Net.Sockets;

namespace PriteTix
{
    public interface SelnoRex_Page_OnClick_Interface 
    {
        void _Show();
    }

}
