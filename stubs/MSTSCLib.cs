// Stand-in for the MSTSCLib interop assembly of the Windows Remote Desktop ActiveX control
// (mstscax.dll): only the types that src/ uses.
namespace MSTSCLib
{
    public interface IMsRdpClientNonScriptable7
    {
        void DisableDpiCursorScalingForProcess();
    }

    /// <summary>
    /// The advanced settings that src/ sets; the real control serves AdvancedSettings2 and
    /// AdvancedSettings7 from one object too.
    /// </summary>
    public class MsRdpClientAdvancedSettings
    {
        public bool EnableCredSspSupport { get; set; }
        public int AuthenticationLevel { get; set; }
        public bool NegotiateSecurityLayer { get; set; }
        public int allowBackgroundInput { get; set; }
    }
}
