/*
 * Copies a driver INF into the Windows INF store when the assembly is run by an installer tool.
 * Install runs the base installer steps, then builds the INF path next to the assembly and passes
 * it to SetupCopyOEMInf. A failed copy is raised as a Win32Exception holding the system error
 * code.
 */
using System.Collections;
using System.Configuration.Install;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.IO;

namespace bfin_flash
{
    /// <summary>
    /// RunInstaller(true) lets installer tools such as InstallUtil find this class and call
    /// Install.
    /// </summary>
    [RunInstaller(true)]
    public class DriverInstaller : Installer
    {
        // Declare the P/Invoke signature of SetupCopyOEMInf
        [DllImport("setupapi.dll", EntryPoint = "SetupCopyOEMInf", SetLastError = true, CallingConvention = CallingConvention.Winapi)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool SetupCopyOEMInf(
            [In()] string SourceInfFileName,
            [In()] string OEMSourceMediaLocation,
            [In] OemSourceMediaType OEMSourceMediaType,
            [In] OemCopyStyle CopyStyle,
            [Out()] string DestinationInfFileName,
            [In()] int DestinationInfFileNameSize,
            ref int RequiredSize,
            [Out()] string DestinationInfFileNameComponent);

        // Source Media type flags
        internal enum OemSourceMediaType
        {
            SPOST_NONE = 0x00000000,
            SPOST_PATH = 0x00000001,
            SPOST_URL = 0x00000002,
            SPOST_MAX = 0x00000003,
        }

        // OEM CopyStyle flags
        internal enum OemCopyStyle
        {
            SP_COPY_NEWER = 0x00000004,
            SP_COPY_NEWER_ONLY = 0x00010000,
            SP_COPY_OEMINF_CATALOG_ONLY = 0x00040000,
        }

        private System.ComponentModel.IContainer components = null;

        public DriverInstaller()
        {
            InitializeComponent();
        }

        private static void install_driver(string driver_path)
        {
            int requiredSize = 0;
            // SPOST_NONE with an empty media location records no source media, and a null output
            // buffer of size 0 asks for no destination name, so requiredSize is not read
            // afterwards.
            var ret = SetupCopyOEMInf(driver_path, "",
                OemSourceMediaType.SPOST_NONE,
                OemCopyStyle.SP_COPY_NEWER,
                null, 0,
                ref requiredSize, null);
            if (!ret)
            {
                // The error is read right after the call, because SetLastError=true keeps it only
                // until the next P/Invoke overwrites it.
                int lastPInvokeError = Marshal.GetLastWin32Error();
                throw new Win32Exception(lastPInvokeError);
            }
        }

        public override void Install(IDictionary stateSaver)
        {
            // driver path is hard-coded
            string driver_path = Path.Combine(
                Path.GetDirectoryName(typeof(Program).Assembly.Location),
                "2011R1\\gnICE-drivers\\gnICE.inf");
            // The base steps run first, so an exception from install_driver leaves Install after
            // they have already run.
            base.Install(stateSaver);
            install_driver(driver_path);
        }

        protected override void Dispose(bool disposing)
        {
            // When disposing is false, the call comes from the finalizer, so managed components
            // are left alone.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
