using System;
using System.ServiceProcess;
using System.Windows.Forms;

namespace ServerConfiguration
{
    static class Program
    {
        const string ServiceName = "DRAVAVAN OPC Server";

        /// <summary>
        /// Without a switch the dialog. /serverrunning exits 1 when the server runs and 0 when not;
        /// /stopserver, /startserver and /restartserver exit 1 on success and 0 on failure.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length > 0)
            {
                switch (args[0].ToLower())
                {
                    case "/serverrunning":
                        return GetService().Status == ServiceControllerStatus.Running ? 1 : 0;
                    case "/stopserver":
                        return StopService() ? 1 : 0;
                    case "/startserver":
                        return StartService() ? 1 : 0;
                    case "/restartserver":
                        return StopService() && StartService() ? 1 : 0;
                }
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            ServerConfigurationDialog dialog;
            try
            {
                dialog = new ServerConfigurationDialog();
            }
            catch (Exception ex)
            {
                // AppSettings.Default throws when there is no settings file yet.
                MessageBox.Show("Couldn't load the server settings: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 0;
            }

            dialog.ShowDialog();
            return 0;
        }

        public static ServiceController GetService()
        {
            return new ServiceController(ServiceName);
        }

        /// <summary>
        /// True once the server runs, also when it already did.
        /// </summary>
        public static bool StartService()
        {
            return ChangeService(ServiceControllerStatus.Running);
        }

        /// <summary>
        /// True once the server is stopped, also when it already was.
        /// </summary>
        public static bool StopService()
        {
            return ChangeService(ServiceControllerStatus.Stopped);
        }

        static bool ChangeService(ServiceControllerStatus status)
        {
            try
            {
                ServiceController service = GetService();
                if (service.Status != status)
                {
                    if (status == ServiceControllerStatus.Running)
                        service.Start();
                    else
                        service.Stop();
                    service.WaitForStatus(status, TimeSpan.FromSeconds(30));
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
