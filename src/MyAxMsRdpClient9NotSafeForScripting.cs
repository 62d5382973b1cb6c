/*
 * Derives from the AxMSTSCLib version 9 RDP client control; this part declares only an empty
 * constructor.
 */
using AxMSTSCLib;
using MSTSCLib;
namespace RdpTest_Net8
{
    public partial class MyAxMsRdpClient9NotSafeForScripting : AxMsRdpClient9NotSafeForScripting
    {
        public MyAxMsRdpClient9NotSafeForScripting() { }
    }
}
