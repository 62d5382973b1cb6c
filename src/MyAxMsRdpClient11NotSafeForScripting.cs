/*
 * Derives from the AxMSTSCLib version 11 RDP client control; this part declares only an empty
 * constructor.
 */
using AxMSTSCLib;
using MSTSCLib;
namespace RdpTest_Net8
{
    public partial class MyAxMsRdpClient11NotSafeForScripting : AxMsRdpClient11NotSafeForScripting
    {
        public MyAxMsRdpClient11NotSafeForScripting() { }
    }
}
