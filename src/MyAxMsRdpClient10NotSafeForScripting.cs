/*
 * Derives from the AxMSTSCLib version 10 RDP client control; this part declares only an empty
 * constructor.
 */
using AxMSTSCLib;
using MSTSCLib;
namespace RdpTest_Net8
{
    public partial class MyAxMsRdpClient10NotSafeForScripting : AxMsRdpClient10NotSafeForScripting
    {
        public MyAxMsRdpClient10NotSafeForScripting() { }
    }
}
