// Stand-in for System.ServiceProcess.ServiceController and the Windows service manager behind it,
// which Mono does not implement (its ServiceController throws NotImplementedException). The
// "service" is the OPC server program OpcServer.exe, run under mono on this machine: the one named
// by the OPCSERVER_EXE environment variable, else the one beside this program. Start runs it and
// keeps its process id in OpcServer.pid beside it, Status reports whether that process still runs
// that program, and Stop ends it. Only the members ServerConfiguration calls.
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4
    }

    public class ServiceController
    {
        string m_name;
        string m_exe;

        public ServiceController(string name)
        {
            m_name = name;
            m_exe = Environment.GetEnvironmentVariable("OPCSERVER_EXE");
            if (string.IsNullOrEmpty(m_exe))
                m_exe = Path.Combine(Path.GetDirectoryName(typeof(ServiceController).Assembly.Location), "OpcServer.exe");
            m_exe = Path.GetFullPath(m_exe);
        }

        string PidFile
        {
            get { return Path.ChangeExtension(m_exe, ".pid"); }
        }

        /// <summary>
        /// The id of the server process started here, or 0 when it is gone. A pid that the system
        /// has since given to another program, or a finished (zombie) process, does not count.
        /// </summary>
        int ServerPid()
        {
            try
            {
                int pid = int.Parse(File.ReadAllText(PidFile).Trim());
                string cmdline = File.ReadAllText("/proc/" + pid + "/cmdline");
                if (cmdline.Contains(m_exe))
                    return pid;
            }
            catch
            {
                // No pid file or no such process.
            }
            return 0;
        }

        public ServiceControllerStatus Status
        {
            get { return ServerPid() != 0 ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped; }
        }

        public void Start()
        {
            if (ServerPid() != 0)
                throw new InvalidOperationException("Service " + m_name + " is already running");
            if (!File.Exists(m_exe))
                throw new InvalidOperationException("Cannot start service " + m_name + ": " + m_exe + " not found");

            // Through sh so that the server's output goes to OpcServer.log and it holds none of
            // this program's pipes; exec keeps the pid.
            ProcessStartInfo info = new ProcessStartInfo("/bin/sh",
                "-c \"exec mono \\\"$OPCSERVER_EXE\\\" >\\\"${OPCSERVER_EXE%.exe}.log\\\" 2>&1 </dev/null\"");
            info.UseShellExecute = false;
            info.WorkingDirectory = Path.GetDirectoryName(m_exe);
            info.EnvironmentVariables["OPCSERVER_EXE"] = m_exe;
            using (Process process = Process.Start(info))
                File.WriteAllText(PidFile, process.Id.ToString());
        }

        public void Stop()
        {
            int pid = ServerPid();
            if (pid == 0)
                throw new InvalidOperationException("Service " + m_name + " is not running");
            Process.GetProcessById(pid).Kill();
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            DateTime end = DateTime.Now + timeout;
            while (Status != desiredStatus)
            {
                if (DateTime.Now > end)
                    throw new TimeoutException("Service " + m_name + " did not reach " + desiredStatus);
                Thread.Sleep(100);
            }
        }
    }
}
