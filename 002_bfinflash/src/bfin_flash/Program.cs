/*
 * Provides a command-line front end for a board's JTAG adapter: flashing, dumping and erasing
 * flash, running u-boot from RAM, resetting the adapter's USB drivers, reading and editing u-boot
 * environment files, and serving one file over TFTP. Main passes the arguments to one command
 * method, chosen by the first argument. The JTAG commands follow one path: check through WMI that
 * a supported adapter is present, write a gdb script into the temp folder, start bfin-gdbproxy and
 * wait until it accepts TCP connections on localhost port 2000, run bfin-elf-gdb in batch mode on
 * the script, and then kill both processes in Cleanup. The two process references are static
 * fields shared by the command methods, ClearRunningLeftOvers, the Ctrl+C handler and Cleanup. A
 * JTAG command succeeds only when gdb prints the script's closing marker line, which the gdb
 * output handler records in the volatile m_script_completed flag.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using HardwareHelperLib;
using System.Management;
using System.Security.Principal;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace bfin_flash
{
    class Program
    {
        // GDB command server running in the background, controlling the flowing of gdb commands
        private static Process m_gdbproxy_process = null;
        // client for sending commands to gdb process
        private static Process m_gdb_process = null;
        // for protecting access to the above reference
        private static object m_close_lock = new object();
        // can be used to ignore messages from gdbproxy
        private static bool m_print_gdbproxy = true;
        // used to signal that the gdb script is done
        private static volatile bool m_script_completed = false;

        #region Devices
        // jtag for the bf518 board, won't work if the jumper labeled "JP2" isn't shorted
        // or if you have a "pre-2.0.5" jtag ... then you need to firmware it
        const string ICE100B_PREFIX = "USB\\VID_064b&PID_1225\\";
        // gnICE jtag at v2.0.6 and above
        const string GNICE_PREFIX = "USB\\VID_0456&PID_f000\\";
        // gnICE+
        const string GNICEPLUS_PREFIX = "USB\\VID_0456&PID_f001\\";
        // if the device is from analog devices
        const string VDSP_ICE100B_PREFIX = "USB\\VID_064b&PID_0225\\";
        // FTDI usb devices
        const string FTDI_PREFIX = "USB\\VID_0403&PID_60";
        #endregion

        #region Event-handlers
        /// <summary>
        /// Proxy stderr is echoed with a prefix only while m_print_gdbproxy is true. The flash,
        /// dump and erase commands clear the flag before gdb starts, so proxy lines do not mix with
        /// gdb output there; the run-u-boot paths leave it set.
        /// </summary>
        private static void gdbproxy_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            // Data is null once the stream closes, so this check drops that end-of-stream call as
            // well as blank lines.
            if (string.IsNullOrWhiteSpace(e.Data)) return;
            if (m_print_gdbproxy) Console.WriteLine("gdbproxy: " + e.Data);
        }

        private static void gdbproxy_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(e.Data)) return;
            if (m_print_gdbproxy) Console.WriteLine("gdbproxy: " + e.Data);
        }
        /// <summary>
        /// gdb's stderr is always echoed; only stdout is checked for the completion marker.
        /// </summary>
        private static void gdb_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(e.Data)) return;
            Console.WriteLine("gdb: " + e.Data);
        }
        /// <summary>
        /// Besides echoing, this watches for the marker line that every script run here prints just
        /// before it quits or detaches. The flag is volatile because this handler runs on a reader
        /// thread, while execute_gdb reads the flag on the calling thread.
        /// </summary>
        private static void gdb_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(e.Data)) return;

            // TrimEnd tolerates trailing whitespace or a carriage return, but any prefix on the
            // line means the marker is missed. The flag is never cleared, and Main runs one
            // command per process.
            if (e.Data.TrimEnd() == "Script completed!")
                m_script_completed = true;

            Console.WriteLine("gdb: " + e.Data);
        }
        /// <summary>
        /// Used for tools whose output is echoed without a prefix: bfin-jtag in reset and bfin-ldr
        /// through RunConsoleProgram. The same handler serves both stdout and stderr.
        /// </summary>
        private static void generic_OutputReceived(object sender, DataReceivedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(e.Data)) return;
            Console.WriteLine(e.Data);
        }
        #endregion
        #region Helpers
        /// <summary>
        /// starts the gdbproxy inside a background process connected to the local instance
        /// </summary>
        /// <exception cref="Exception"></exception>
        static void start_gdbproxy()
        {
            // The path is resolved from the assembly's location rather than the working directory,
            // so the bundled 2011R1 tools are found from any current folder.
            string gdbproxy_path = Path.Combine(Path.GetDirectoryName((typeof(Program).Assembly).Location), @"2011R1\bin\bfin-gdbproxy.exe");

            // Both output streams are redirected, which needs UseShellExecute set to false. Below
            // they are read asynchronously, so the proxy cannot block on a full pipe while it runs
            // in the background.
            ProcessStartInfo s = new ProcessStartInfo();
            {
                s.FileName = gdbproxy_path;
                s.Arguments = "bfin --reset";
                s.CreateNoWindow = true;
                s.RedirectStandardError = true;
                s.RedirectStandardOutput = true;
                s.UseShellExecute = false;
            }

            // Any failure in this block, from Process.Start to the readiness probe, lands in the
            // catch below. The catch kills a proxy it can see running and then rethrows the
            // exception.
            try
            {
                m_gdbproxy_process = Process.Start(s);

                // output interceptors
                m_gdbproxy_process.OutputDataReceived += gdbproxy_OutputDataReceived;
                m_gdbproxy_process.ErrorDataReceived += gdbproxy_ErrorDataReceived;

                // The proxy keeps running after this method returns. Its output keeps flowing
                // through the two handlers until Cleanup kills it.
                m_gdbproxy_process.BeginOutputReadLine();
                m_gdbproxy_process.BeginErrorReadLine();

                // testing
                var c = new TcpClient();
                // The proxy gives no ready signal of its own. Readiness is probed by connecting to
                // the address that the generated gdb scripts target, localhost:2000.
                var iar = c.BeginConnect("localhost", 2000, null, null);
                // A refused connect (the proxy isn't listening yet) signals at once, so it is
                // retried until the 10 seconds are used up.
                for (var sw = Stopwatch.StartNew(); iar.AsyncWaitHandle.WaitOne(10000) && !c.Connected && sw.ElapsedMilliseconds < 10000; Thread.Sleep(100))
                    iar = (c = new TcpClient()).BeginConnect("localhost", 2000, null, null);
                // Only the last attempt is checked after the loop. It fails either because that
                // attempt did not complete within 10 s, or because it completed without connecting
                // after the 10 s budget ran out. For example, a proxy that starts listening after
                // about 1.3 s is reached on roughly the thirteenth retry, since each refused
                // attempt is followed by a 100 ms sleep.
                if (!iar.AsyncWaitHandle.WaitOne(10000))
                    throw new Exception("gdbproxy hasn't been created");
                if (!c.Connected)
                    throw new Exception("gdbproxy hasn't been created");
                // The probe connection is closed at once, and gdb opens its own connection later
                // through its script.
                c.Close();
            }
            catch (Exception)
            {
                // On failure the half-started proxy is killed and the field is nulled before
                // rethrowing. This leaves nothing stale for Cleanup, and callers only see the
                // exception, which they report as a -2 exit.
                if (m_gdbproxy_process != null && !m_gdbproxy_process.HasExited)
                {
                    try
                    {
                        m_gdbproxy_process.Kill();
                    }
                    catch (Exception)
                    {

                    }
                }
                m_gdbproxy_process = null;
                throw;
            }
        }
        /// <summary>
        /// creates a script that can be passed to the gdb binary
        /// </summary>
        /// <exception cref="Exception"></exception>
        /// <param name="flash_driver_path"></param>
        /// <param name="file_path"></param>
        /// <param name="flash_offset"></param>
        /// <returns></returns>
        static string create_flash_script(string flash_driver_path, string file_path, int flash_offset)
        {
            // tmp path
            string tmp_path = Path.GetTempPath();

            // create a useful name for the script
            string script_name = "flash_script";

            // script path
            string script_path = Path.Combine(tmp_path, script_name);

            // if the tmp file exist, delete it
            if (File.Exists(script_path))
                File.Delete(script_path);

            // copy the files inside the bin-folder to the tmp folder
            string temp_data_file_name = Path.Combine(Path.GetDirectoryName(script_path), Path.GetFileName(file_path).Replace(" ", "_"));
            // gdb later opens the data file by bare name, relative to the temp folder that
            // execute_gdb makes its working directory. So the file is copied there, with spaces in
            // its name turned into underscores, which keeps the script's space-separated command
            // arguments intact. The copy is skipped when the file already is that temp copy,
            // because a file cannot be copied onto itself; the comparison ignores case, as Windows
            // paths do.
            if (temp_data_file_name.ToLower() != file_path.ToLower())
                File.Copy(file_path, temp_data_file_name, true);

            // create driver temp file
            string temp_driver_file_name = Path.Combine(Path.GetDirectoryName(script_path), Path.GetFileName(flash_driver_path).Replace(" ", "_"));
            // The driver copy is refreshed on every run: an old copy is deleted first, because
            // File.Copy without the overwrite flag throws when the target exists.
            if (File.Exists(temp_driver_file_name))
                File.Delete(temp_driver_file_name);
            File.Copy(flash_driver_path, temp_driver_file_name);

            // script libs
            string lib_path = Path.Combine(Path.GetDirectoryName((typeof(Program).Assembly).Location), @"2011R1");

            // create file
            StreamWriter w = new StreamWriter(script_path);
            {
                // Without these two settings, batch gdb could stop at a paging prompt or at a
                // yes/no confirmation, for example for 'delete breakpoints'.
                w.WriteLine("set pagination off");
                w.WriteLine("set confirm off");

                // connect to gdbproxy
                w.WriteLine("target extended-remote localhost:2000");

                // sets up the flash device
                w.WriteLine("source " + Path.Combine(lib_path, "vdsp-flash-programmer"));
                w.WriteLine("sanity_check_hwerr");

                // upload the driver
                w.WriteLine("file " + Path.GetFileName(temp_driver_file_name));
                // 'file' selects the driver ELF by its temp-folder name, and 'load' writes its
                // loadable sections into target memory through the proxy.
                w.WriteLine("load");

                // enable u-boot functions
                w.WriteLine("source " + Path.Combine(lib_path, "u-boot"));
                // This line sits after load and before continue. load writes only the bytes stored
                // in the file, so the driver's zero-initialised region must be cleared here before
                // the driver starts running. When the driver has no such region, the returned
                // string is empty and an empty line is written.
                w.WriteLine(get_bss_zero_command(flash_driver_path));
                w.WriteLine("sanity_check_hwerr");

                // continue execution until uboot is ready
                w.WriteLine("delete breakpoints");
                // This sets a hardware breakpoint on the address of AFP_BreakReady. 'continue'
                // then runs the driver until it reaches that point, and the silent command list
                // keeps the stop from printing a frame. The flash command is issued only after
                // this stop.
                w.WriteLine("hbreak *(int *)&AFP_BreakReady");
                w.WriteLine("commands");
                w.WriteLine("\tsilent");
                w.WriteLine("end");
                w.WriteLine("continue");
                w.WriteLine("sanity_check_hwerr");

                // issue flash commands
                w.WriteLine("flrestore " + Path.GetFileName(temp_data_file_name) + " " + flash_offset + " " + new FileInfo(file_path).Length);
                
                // signal that we are done
                w.WriteLine("printf \"Script completed!\"");

                // close session
                w.WriteLine("quit");
            }
            // Closing the writer flushes the script to disk before gdb reads it; all three script
            // builders write the same fixed temp file. The flrestore line above passes the offset
            // in decimal and the length of the original file. For example, offset 0x40000 and a
            // 1000-byte file give 'flrestore <name> 262144 1000'.
            w.Close();

            // return path to script
            return script_path;
        }

        /// <summary>
        /// creates a script that can be passed to the gdb binary
        /// </summary>
        /// <param name="flash_driver_path"></param>
        /// <param name="flash_offset"></param>
        /// <param name="flash_size"></param>
        /// <returns></returns>
        static string create_erase_script(string flash_driver_path, uint flash_offset, int flash_size)
        {
            // tmp path
            string tmp_path = Path.GetTempPath();

            // create a useful name for the script
            string script_name = "flash_script";

            // script path
            string script_path = Path.Combine(tmp_path, script_name);

            // if the tmp file exist, delete it
            if (File.Exists(script_path))
                File.Delete(script_path);

            // create driver temp file
            string temp_driver_file_name = Path.Combine(Path.GetDirectoryName(script_path), Path.GetFileName(flash_driver_path).Replace(" ", "_"));
            if (File.Exists(temp_driver_file_name))
                File.Delete(temp_driver_file_name);
            File.Copy(flash_driver_path, temp_driver_file_name);

            // script libs
            string lib_path = Path.Combine(Path.GetDirectoryName((typeof(Program).Assembly).Location), @"2011R1");

            // create file
            StreamWriter w = new StreamWriter(script_path);
            {
                w.WriteLine("set pagination off");
                w.WriteLine("set confirm off");

                // connect to gdbproxy
                w.WriteLine("target extended-remote localhost:2000");

                // sets up the flash device
                w.WriteLine("source " + Path.Combine(lib_path, "vdsp-flash-programmer"));
                w.WriteLine("sanity_check_hwerr");

                // upload the driver
                w.WriteLine("file " + Path.GetFileName(temp_driver_file_name));
                w.WriteLine("load");

                // enable u-boot functions
                w.WriteLine("source " + Path.Combine(lib_path, "u-boot"));
                w.WriteLine(get_bss_zero_command(flash_driver_path));
                w.WriteLine("sanity_check_hwerr");

                // continue execution until uboot is ready
                w.WriteLine("delete breakpoints");
                w.WriteLine("hbreak *(int *)&AFP_BreakReady");
                w.WriteLine("commands");
                w.WriteLine("\tsilent");
                w.WriteLine("end");
                w.WriteLine("continue");
                w.WriteLine("sanity_check_hwerr");

                // issue flash commands
                for (uint erase_offset = flash_offset; erase_offset < flash_offset + flash_size; erase_offset+=0x10000)
                {
                    // erase one 64kbyte block
                    w.WriteLine("flerase 0x" + erase_offset.ToString("X8"));
                }

                // signal that we are done
                w.WriteLine("printf \"Script completed!\"");

                // close session
                w.WriteLine("quit");
            }
            // The erase loop above writes one flerase per 0x10000 step, starting at the offset and
            // stopping once the step reaches offset + size. For example, offset 0x20000 with size
            // 0x18000 gives flerase 0x00020000 and flerase 0x00030000, so a size that ends inside
            // a step still covers that whole step, and size 0 writes no flerase at all. The loop
            // bound adds a uint to an int, which C# widens to long, so the sum cannot wrap.
            w.Close();

            // return path to script
            return script_path;
        }
        /// <summary>
        /// creates a script that can be passed to the gdb binary
        /// </summary>
        /// <exception cref="Exception"></exception>
        /// <param name="flash_driver_path"></param>
        /// <param name="flash_offset"></param>
        /// <param name="flash_size"></param>
        /// <param name="target_file_path"></param>
        /// <returns></returns>
        static string create_dump_script(string flash_driver_path, uint flash_offset, int flash_size, out string target_file_path)
        {
            // tmp path
            string tmp_path = Path.GetTempPath();

            // create a useful name for the script
            string script_name = "flash_script";

            // script path
            string script_path = Path.Combine(tmp_path, script_name);

            // if the tmp file exist, delete it
            if (File.Exists(script_path))
                File.Delete(script_path);

            // create target file name
            target_file_path = Path.Combine(Path.GetDirectoryName(script_path), "flash_dump");

            // create driver temp file
            string temp_driver_file_name = Path.Combine(Path.GetDirectoryName(script_path), Path.GetFileName(flash_driver_path).Replace(" ","_"));
            if (File.Exists(temp_driver_file_name))
                File.Delete(temp_driver_file_name);
            File.Copy(flash_driver_path, temp_driver_file_name);

            // script libs
            string lib_path = Path.Combine(Path.GetDirectoryName((typeof(Program).Assembly).Location), @"2011R1");

            // create file
            StreamWriter w = new StreamWriter(script_path);
            {
                w.WriteLine("set pagination off");
                w.WriteLine("set confirm off");

                // connect to gdbproxy
                w.WriteLine("target extended-remote localhost:2000");

                // sets up the flash device
                w.WriteLine("source " + Path.Combine(lib_path, "vdsp-flash-programmer"));
                w.WriteLine("sanity_check_hwerr");

                // upload the driver
                w.WriteLine("file " + Path.GetFileName(temp_driver_file_name));
                w.WriteLine("load");

                // enable u-boot functions
                w.WriteLine("source " + Path.Combine(lib_path, "u-boot"));
                w.WriteLine(get_bss_zero_command(flash_driver_path));
                w.WriteLine("sanity_check_hwerr");

                // continue execution until uboot is ready
                w.WriteLine("delete breakpoints");
                w.WriteLine("hbreak *(int *)&AFP_BreakReady");
                w.WriteLine("commands");
                w.WriteLine("\tsilent");
                w.WriteLine("end");
                w.WriteLine("continue");
                w.WriteLine("sanity_check_hwerr");

                // issue flash commands
                w.WriteLine("fldump " + Path.GetFileName(target_file_path) + " 0x" + flash_offset.ToString("X8") + " " + flash_size);

                // signal that we are done
                w.WriteLine("printf \"Script completed!\"");

                // close session
                w.WriteLine("quit");
            }
            // The fldump line gives the offset as eight hex digits and the size in decimal, and
            // names the output 'flash_dump'. For example, offset 0x10000 and size 4096 give
            // 'fldump flash_dump 0x00010000 4096'. The out parameter points at that name in the
            // temp folder, which is gdb's working directory, and dump_file copies the dump from
            // there.
            w.Close();

            // return path to script
            return script_path;
        }

        /// <summary>
        /// executes the gdb binary with the given script that has been generated earlier
        /// </summary>
        /// <exception cref="Exception"></exception>
        /// <param name="script_path"></param>
        /// <returns></returns>
        static bool execute_gdb(string script_path)
        {
            // The script path is quoted because the temp folder can contain spaces.
            string gdb_path = Path.Combine(Path.GetDirectoryName((typeof(Program).Assembly).Location), @"2011R1\bin\bfin-elf-gdb.exe");
            // With --batch, gdb exits after the command file has run. Setting the working
            // directory to the script's folder is what lets the scripts use bare names for the
            // driver, data and dump files.
            m_gdb_process = System.Diagnostics.Process.Start(new ProcessStartInfo()
            {
                FileName = gdb_path,
                Arguments = "--command=\"" + script_path + "\" --batch",
                CreateNoWindow = true,
                RedirectStandardError = true,
                RedirectStandardOutput = true,
                RedirectStandardInput = true,
                UseShellExecute = false,
                WorkingDirectory = Path.GetDirectoryName(script_path)
            }
            );
            
            // The handlers are attached before BeginOutputReadLine, so every line, including the
            // completion marker, reaches a handler.
            m_gdb_process.OutputDataReceived += gdb_OutputDataReceived;
            m_gdb_process.ErrorDataReceived += gdb_ErrorDataReceived;
            

            m_gdb_process.BeginOutputReadLine();
            m_gdb_process.BeginErrorReadLine();

            // There is no timeout: a target that never reaches the breakpoint halts the program
            // here until Ctrl+C. The parameterless wait also waits for the redirected output to be
            // handled, so the flag read below reflects every line gdb printed.
            m_gdb_process.WaitForExit();

            // gdb's exit code is ignored, and success means only that the marker line was seen.
            // The process object stays in m_gdb_process for Cleanup.
            return m_script_completed;
        }

        /// <summary>
        /// finds out whether any of the supported device types are present
        /// </summary>
        /// <exception cref="Exception"></exception>
        /// <returns></returns>
        static bool check_usb_present()
        {
            // This matches PnP devices whose DeviceID begins with one of the three supported
            // adapter prefixes; '%' is the WQL wildcard, and a single match is enough.
            ManagementObjectSearcher mos = new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity WHERE DeviceID LIKE '" + ICE100B_PREFIX + "%' OR DeviceID LIKE '" + GNICE_PREFIX + "%' OR DeviceID LIKE '" + GNICEPLUS_PREFIX + "%'");
            foreach (ManagementObject mo in mos.Get())
            {
                return true;
            }
            // see if the analog version is there
            mos = new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity WHERE DeviceID LIKE '" + VDSP_ICE100B_PREFIX + "%'");
            // The VDSP prefix is checked only to print a hint. Finding it still returns false, so
            // such an adapter counts as absent for every JTAG command.
            foreach (ManagementObject mo in mos.Get())
            {
                Console.WriteLine("Found VisualDSP ICE-100B driver instead ... perhaps the jtag needs to be upgraded");
                break;
            }
            return false;
        }
        /// <summary>
        /// runs an executable ucac elevated
        /// </summary>
        /// <exception cref="Exception"></exception>
        /// <param name="fileName"></param>
        /// <param name="arguments"></param>
        /// <returns></returns>
        static int RunElevated(string fileName, string arguments, bool create_no_window = true)
        {
            ProcessStartInfo pi = new ProcessStartInfo();
            // The runas verb asks Windows to start the process elevated, which shows the elevation
            // prompt. Nothing is redirected, and with the default hidden window the child's
            // console output is not visible here.
            pi.Verb = "runas";
            pi.FileName = fileName;
            pi.Arguments = arguments;
            pi.CreateNoWindow = create_no_window;
            if (create_no_window)
                pi.WindowStyle = ProcessWindowStyle.Hidden;
            try
            {
                // This blocks until the elevated child exits, then passes its exit code on
                // unchanged.
                Process p = Process.Start(pi);
                p.WaitForExit();
                return p.ExitCode;
            }
            catch (Exception)
            {
            
            }
            // This is reached when the start fails, for example when the user declines the
            // elevation prompt. A child that fails on its own also returns -1, so callers see the
            // same code in both cases.
            return -1;
        }
        #endregion

        #region USB-Driver reset
        /// <summary>
        /// resets the USB driver for the device
        /// </summary>
        /// <exception cref="Exception"></exception>
        /// <param name="args"></param>
        /// <returns></returns>
        static int reset_driver(string [] args)
        {
            // args[1], when given, chooses disable or enable (case-insensitive). Any other value,
            // or none, means a reset.
            string action = "";
            if (args.Length >= 2)
                action = args[1].ToLower();

            // Administrator membership is tested on the current token. Under UAC, a non-elevated
            // run is not in the role even for an administrator account, and that triggers the
            // relaunch below.
            var identity = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            bool isRunningAsAdmin = identity.IsInRole(WindowsBuiltInRole.Administrator);

            // Changing device state needs administrator rights. A non-admin run therefore
            // relaunches this same executable elevated with the same action and reports only the
            // child's exit code.
            if (!isRunningAsAdmin)
            {
                Console.WriteLine("Resetting driver... (non-elevated-mode, try manuel elevate to get more output)");
                int result = RunElevated(typeof(Program).Assembly.Location, "--reset_driver " + action);
                if (result == 0)
                {
                    Console.WriteLine("OK");
                    return 0;
                }
                else
                {
                    Console.WriteLine("Couldn't reset driver");
                    return result;
                }
            }
            else
            {
                Console.WriteLine("Resetting driver...");
                try
                {
                    // Each known adapter prefix is handled on its own: SetDeviceState with Exist
                    // serves as a presence test, and a present device gets the chosen action.
                    // Absent devices are skipped, so with none connected the method still prints
                    // OK and returns 0. The first action that fails returns -1 at once and leaves
                    // later devices untouched.
                    if (HH_Lib.SetDeviceState(null, ICE100B_PREFIX, HH_Lib.HardwareActions.Exist))
                    {
                        Console.WriteLine("Found ICE100B...");
                        if (action == "disable")
                        {
                            if (!HH_Lib.SetDeviceState(null, ICE100B_PREFIX, HH_Lib.HardwareActions.Disable))
                            {
                                Console.WriteLine("Couldn't disable driver");
                                return -1;
                            }
                        }
                        else if (action == "enable")
                        {
                            if (!HH_Lib.SetDeviceState(null, ICE100B_PREFIX, HH_Lib.HardwareActions.Enable))
                            {
                                Console.WriteLine("Couldn't enable driver");
                                return -1;
                            }
                        }
                        else
                        {
                            if (!HH_Lib.SetDeviceState(null, ICE100B_PREFIX, HH_Lib.HardwareActions.Reset))
                            {
                                Console.WriteLine("Couldn't reset driver");
                                return -1;
                            }
                        }
                    }
                    if (HH_Lib.SetDeviceState(null, GNICE_PREFIX, HH_Lib.HardwareActions.Exist))
                    {
                        Console.WriteLine("Found GNICE...");
                        if (action == "disable")
                        {
                            if (!HH_Lib.SetDeviceState(null, GNICE_PREFIX, HH_Lib.HardwareActions.Disable))
                            {
                                Console.WriteLine("Couldn't reset driver");
                                return -1;
                            }
                        }
                        else if (action == "enable")
                        {
                            if (!HH_Lib.SetDeviceState(null, GNICE_PREFIX, HH_Lib.HardwareActions.Enable))
                            {
                                Console.WriteLine("Couldn't reset driver");
                                return -1;
                            }
                        }
                        else
                        {
                            if (!HH_Lib.SetDeviceState(null, GNICE_PREFIX, HH_Lib.HardwareActions.Reset))
                            {
                                Console.WriteLine("Couldn't reset driver");
                                return -1;
                            }
                        }
                    }
                    if (HH_Lib.SetDeviceState(null, GNICEPLUS_PREFIX, HH_Lib.HardwareActions.Exist))
                    {
                        Console.WriteLine("Found GNICEPLUS...");
                        if (action == "disable")
                        {
                            if (!HH_Lib.SetDeviceState(null, GNICEPLUS_PREFIX, HH_Lib.HardwareActions.Disable))
                            {
                                Console.WriteLine("Couldn't reset driver");
                                return -1;
                            }
                        }
                        else if (action == "enable")
                        {
                            if (!HH_Lib.SetDeviceState(null, GNICEPLUS_PREFIX, HH_Lib.HardwareActions.Enable))
                            {
                                Console.WriteLine("Couldn't reset driver");
                                return -1;
                            }
                        }
                        else
                        {
                            if (!HH_Lib.SetDeviceState(null, GNICEPLUS_PREFIX, HH_Lib.HardwareActions.Reset))
                            {
                                Console.WriteLine("Couldn't reset driver");
                                return -1;
                            }
                        }
                    }

                    // The VDSP-enumerated adapter gets the same action, even though
                    // check_usb_present does not accept it as a usable adapter.
                    if (HH_Lib.SetDeviceState(null, VDSP_ICE100B_PREFIX, HH_Lib.HardwareActions.Exist))
                    {
                        Console.WriteLine("Found VisualDSP ICE100B...");
                        if (action == "disable")
                        {
                            if (!HH_Lib.SetDeviceState(null, VDSP_ICE100B_PREFIX, HH_Lib.HardwareActions.Disable))
                            {
                                Console.WriteLine("Couldn't reset driver");
                                return -1;
                            }
                        }
                        else if (action == "enable")
                        {
                            if (!HH_Lib.SetDeviceState(null, VDSP_ICE100B_PREFIX, HH_Lib.HardwareActions.Enable))
                            {
                                Console.WriteLine("Couldn't reset driver");
                                return -1;
                            }
                        }
                        else
                        {
                            if (!HH_Lib.SetDeviceState(null, VDSP_ICE100B_PREFIX, HH_Lib.HardwareActions.Reset))
                            {
                                Console.WriteLine("Couldn't reset driver");
                                return -1;
                            }
                        }
                        
                    }
                    Console.WriteLine("OK");
                    return 0;
                }
                catch (Exception e)
                {
                    // Exceptions from HH_Lib end here and give -1, whichever device was being
                    // handled.
                    Console.WriteLine("Error during reset: " + e.Message);
                }
                return -1;
            }
        }

        /// <summary>
        /// gets last error message
        /// </summary>
        /// <returns></returns>
        static string getLastErrorMsg()
        {
            // This reads the error code that the last platform call left for this thread, so it is
            // only meaningful straight after the failing SetDeviceState call. For example, code 87
            // gives the system text followed by ' (code: 0x57)'.
            int errode = Marshal.GetLastWin32Error();

            Win32Exception exp = new Win32Exception(errode);
            string errorDecription = exp.Message;
            return errorDecription + " (code: 0x" + errode.ToString("X") + ")";
        }

        /// <summary>
        /// resets the ftdi driver for the device
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        static int reset_ftdi(string[] args)
        {
            // This follows the same elevate-or-act flow as reset_driver, relaunching with
            // --reset_ftdi. It handles only the FTDI_PREFIX device and adds the system error text
            // to failure messages.
            string action = "";
            if (args.Length >= 2)
                action = args[1].ToLower();

            var identity = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            bool isRunningAsAdmin = identity.IsInRole(WindowsBuiltInRole.Administrator);

            if (!isRunningAsAdmin)
            {
                Console.WriteLine("Resetting driver... (non-elevated-mode, try manuel elevate to get more output)");
                int result = RunElevated(typeof(Program).Assembly.Location, "--reset_ftdi " + action);
                if (result == 0)
                {
                    Console.WriteLine("OK");
                    return 0;
                }
                else
                {
                    Console.WriteLine("Couldn't reset driver");
                    return result;
                }
            }
            else
            {
                Console.WriteLine("Resetting FTDI...");
                try
                {
                    if (HH_Lib.SetDeviceState(null, FTDI_PREFIX, HH_Lib.HardwareActions.Exist))
                    {
                        Console.WriteLine("Found FTDI...");
                        if (action == "disable")
                        {
                            if (!HH_Lib.SetDeviceState(null, FTDI_PREFIX, HH_Lib.HardwareActions.Disable))
                            {
                                Console.WriteLine("Couldn't disable driver: {0}", getLastErrorMsg());
                                return -1;
                            }
                        }
                        else if (action == "enable")
                        {
                            if (!HH_Lib.SetDeviceState(null, FTDI_PREFIX, HH_Lib.HardwareActions.Enable))
                            {
                                Console.WriteLine("Couldn't enable driver: {0}", getLastErrorMsg());
                                return -1;
                            }
                        }
                        else
                        {
                            if (!HH_Lib.SetDeviceState(null, FTDI_PREFIX, HH_Lib.HardwareActions.Reset))
                            {
                                Console.WriteLine("Couldn't reset driver: {0}", getLastErrorMsg());
                                return -1;
                            }
                        }
                    }
                    Console.WriteLine("OK");
                    return 0;
                }
                catch (Exception e)
                {
                    Console.WriteLine("Error during reset: " + e.Message);
                }
                return -1;
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// command for flashing a file inside the flash memory
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        static int flash_file(string[] args)
        {
            // first argument is flash driver
            string flash_driver = args[1];
            // second is file name
            string file_path = args[2];
            // third is flash offset
            int flash_offset;
            // Arguments: args[1] is the driver, args[2] the data file, args[3] the offset, and
            // args[4] an optional --reset. A missing required argument throws
            // IndexOutOfRangeException, which Main catches and reports.
            bool do_reset = false;
            if (args.Length >= 5)
                if (args[4].ToLower() == "--reset")
                    do_reset = true;
            try
            {
                // Only a lowercase 0x prefix selects hex; anything else is read as decimal. So
                // '0x40000' and '262144' give the same offset, while '0X40000' fails to parse and
                // returns -1 here.
                if (args[3].StartsWith("0x"))
                    flash_offset = Convert.ToInt32(args[3], 16);
                else
                    flash_offset = Convert.ToInt32(args[3]);
            }
            catch (Exception)
            {
                Console.WriteLine("Couldn't parse offset");
                return -1;
            }
            try
            {
                // verify that the gnICE is connected
                Console.WriteLine("Validating ADI ICE-100B JTAG (or other gnICE) ...");
                try
                {

                    // The adapter check comes first, so a missing adapter costs no temp files and
                    // no processes.
                    if (!check_usb_present())
                    {
                        Console.WriteLine("Couldn't see JTAG.");
                        Console.WriteLine("\tIf the jtag *is* connected to the computer, try to replug it.");
                        Console.WriteLine("\tIf it doesn't help to replug it, verify that jumper JP2 (on ICE-100B) is shorted and firmware is >2.0.6");
                        Console.WriteLine("\tAlso remember to *install* this program. (The gnICE driver is installed with it.)");
                        return -1;
                    }
                    Console.WriteLine("Present");
                }
                catch (Exception e)
                {
                    Console.WriteLine("Couldn't probe jtag: " + e.Message);
                    return -1;
                }

                // build script file
                string gdb_script = null;
                Console.WriteLine("Creating script, driver " + Path.GetFileName(flash_driver) + ", file " + Path.GetFileName(file_path) + " ...");
                try
                {
                    // The script is written before the proxy starts, since writing it needs no
                    // connection; a failure here leaves nothing running.
                    gdb_script = create_flash_script(flash_driver, file_path, flash_offset);
                }
                catch (Exception e)
                {
                    Console.WriteLine("Couldn't create script: " + e.Message);
                    return -1;
                }
                
                // start gdbproxy
                try
                {
                    // Proxy start failures return -2 rather than -1, which keeps them apart from
                    // the other failures in the exit code.
                    start_gdbproxy();
                }
                catch (Exception e)
                {
                    Console.WriteLine("Couldn't start gdbproxy: " + e.Message);
                    Console.WriteLine("Try to run \"--reset_driver\" to fix it");
                    return -2;
                }

                // execute script in gdb
                Console.WriteLine("Executing script ...");
                try
                {
                    // Proxy output is muted from here on, and the flag is not restored afterwards.
                    m_print_gdbproxy = false;
                    if (!execute_gdb(gdb_script))
                    {
                        Console.WriteLine("Script did not complete");
                        return -1;
                    }

                }
                catch (Exception e)
                {
                    Console.WriteLine("Couldn't execute script: " + e.Message);
                    return -1;
                }
                Console.WriteLine("Done!");
            }
            finally
            {
                // Cleanup runs on every way out of the try, including early returns and
                // exceptions, and kills gdb and the proxy. This happens before the optional board
                // reset below, which drives bfin-jtag directly.
                Cleanup();
            }

            // The reset is reached only when flashing succeeded, because every failure returns
            // inside the try. The reset's exit code then becomes the command's result.
            if (do_reset)
            {
                return reset();
            }
            else
                return 0;
        }

        /// <summary>
        /// reads a specific environment parameter from the uboot environment storage file
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        static int u_boot_getenv(string[] args)
        {
            // first arg is uboot env file
            string env_file_path = args[1];
            // second is name of parameter
            string name = args[2];

            try
            {
                u_boot_env env = new u_boot_env();

                env.Load(env_file_path, false);

                string value;
                // A missing name returns -1 without any message. A found empty value prints an
                // empty line and returns 0.
                if (!env.TryGetValue(name, out value))
                    return -1;

                Console.WriteLine(value);
                return 0;
            }
            catch (Exception e)
            {
                Console.WriteLine("Error during u-boot-getenv: " + e.Message);
            }
            return -1;
        }

        /// <summary>
        /// updates / adds a single parameter in a uboot environment storage file
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        static int u_boot_setenv(string[] args)
        {
            // first arg is uboot env file
            string env_file_path = args[1];
            // second is name of parameter
            string name = args[2];
            // third is the value
            string value = args[3];

            try
            {
                u_boot_env env = new u_boot_env();

                env.Load(env_file_path, false);

                // Load, Set and Save run in this order, and any exception stops the sequence at
                // that step and returns -1.
                env.Set(name, value, true);

                env.Save();
                Console.WriteLine("OK");
                return 0;
            }
            catch (Exception e)
            {
                Console.WriteLine("Error during u-boot-setenv: " + e.Message);
            }
            return -1;
        }

        /// <summary>
        /// writes the contents of a uboot environment storage file in a human readable format
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        static int u_boot_printenv(string[] args)
        {
            // first arg is uboot env file
            string env_file_path = args[1];
            
            try
            {
                u_boot_env env = new u_boot_env();

                env.Load(env_file_path, false);

                // write every entry to the screen
                foreach (var item in env.Env)
                {
                    // Each entry is printed as name=value, in the order env.Env enumerates them.
                    Console.WriteLine(item.Key + "=" + item.Value);
                }

                return 0;
            }
            catch (Exception e)
            {
                Console.WriteLine("Error during u-boot-printenv: " + e.Message);
            }
            return -1;
        }

        /// <summary>
        /// These are shared between tftp_serve and the request callback, because the callback's
        /// parameters carry only the server, the requested name, the mode and the block number. The
        /// stream is opened once and read at a computed offset for each block.
        /// </summary>
        private static FileStream m_tftp_fs = null;
        private static string m_tftp_filename = null;

        /// <summary>
        /// serves a file using the tftp protocol
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        static int tftp_serve(string[] args)
        {
            try
            {
                m_tftp_filename = args[1];

                // The file is opened before the server object is created, so a missing file fails
                // before any server exists.
                m_tftp_fs = File.Open(m_tftp_filename, FileMode.Open);

                TFTPServer server = new TFTPServer();
                server.OnReadFromFileRequest += tftp_OnReadFromFileRequest;

                Console.WriteLine("Tftp serving file: " + m_tftp_filename + " ...");

                // The main thread only polls here; transfers run through the callback. The
                // callback sets IsOpen to false once a block starting beyond the end of the file
                // is requested, and the command then returns 0.
                while (server.IsOpen)
                {
                    Thread.Sleep(500);
                }
                return 0;
            }
            catch (Exception e)
            {
                Console.WriteLine("Error in tftp serve: " + e.Message);
            }
            return -1;
        }

        /// <summary>
        /// sends a reset command to the BF518 board
        /// </summary>
        /// <returns></returns>
        static int reset()
        {
            try
            {
                Console.WriteLine("Resetting device ...");
                string jtag_path = Path.Combine(Path.GetDirectoryName((typeof(Program).Assembly).Location), @"2011R1\bin\bfin-jtag.exe");
                // The reset file is passed by bare name, with its folder as the working directory,
                // so bfin-jtag finds it there.
                string reset_path = Path.Combine(Path.GetDirectoryName((typeof(Program).Assembly).Location), @"2011R1\reset");
                Process p = System.Diagnostics.Process.Start(new ProcessStartInfo()
                {
                    FileName = jtag_path,
                    Arguments = "-q " + Path.GetFileName(reset_path),
                    CreateNoWindow = true,
                    RedirectStandardError = true,
                    RedirectStandardOutput = true,
                    RedirectStandardInput = true,
                    UseShellExecute = false,
                    WorkingDirectory = Path.GetDirectoryName(reset_path)
                }
                );

                p.OutputDataReceived += generic_OutputReceived;
                p.ErrorDataReceived += generic_OutputReceived;
               
                p.BeginOutputReadLine();
                p.BeginErrorReadLine();

                p.WaitForExit();

                // Only exit code 0 prints OK; any other code is returned as is. Failures to start
                // the tool land in the catch and give -1.
                if (p.ExitCode == 0)
                    Console.WriteLine("OK");

                return p.ExitCode;
            }
            catch (Exception e)
            {
                Console.WriteLine("Error in reset: " + e.Message);
            }
            return -1;
        }


        /// <summary>
        /// runs a command inside the four tools folder (do not use this for gdb!)
        /// </summary>
        /// <param name="path"></param>
        /// <param name="arguments"></param>
        /// <param name="work_dir"></param>
        /// <returns></returns>
        static int RunConsoleProgram(string path, string arguments, string work_dir = null)
        {
            ProcessStartInfo pi = new ProcessStartInfo();
            pi.FileName = path;
            pi.Arguments = arguments;
            pi.CreateNoWindow = true;
            pi.RedirectStandardError = true;
            pi.RedirectStandardOutput = true;
            pi.UseShellExecute = false;
            // work_dir lets a caller run a tool where its relative names resolve, as run_uboot_ldr
            // does for bfin-ldr in the temp folder.
            if (work_dir != null)
                pi.WorkingDirectory = work_dir;
            var process = System.Diagnostics.Process.Start(pi);

            process.OutputDataReceived += generic_OutputReceived;
            process.ErrorDataReceived += generic_OutputReceived;

            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            
            // This blocks until the tool exits. The output has already been echoed through
            // generic_OutputReceived, so the exit code is the only result.
            process.WaitForExit();
            return process.ExitCode;
        }

        /// <summary>
        /// runs a console program and parses the returned result
        /// </summary>
        /// <param name="app"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        static string RunConsoleProgramGetOutput(string app, string args)
        {
            ProcessStartInfo pi = new ProcessStartInfo();
            pi.FileName = app;
            pi.Arguments = args;
            pi.CreateNoWindow = true;
            pi.RedirectStandardError = true;
            pi.RedirectStandardOutput = true;
            pi.UseShellExecute = false;

            using (Process p = Process.Start(pi))
            {
                // Only stdout is returned, read to its end, which also waits for the tool to close
                // it. The exit code is not checked, so a failing tool just yields whatever it
                // printed.
                return p.StandardOutput.ReadToEnd();
            }
        }

        /// <summary>
        /// launches bfin-elf-readelf to parse the flash loader elf data file for this command
        /// </summary>
        /// <param name="flash_driver_path"></param>
        /// <returns></returns>
        static string get_bss_zero_command(string flash_driver_path)
        {
            string readelf_path = Path.Combine(Path.GetDirectoryName((typeof(Program).Assembly).Location), @"2011R1\bin\bfin-elf-readelf.exe");
            // readelf -l runs on the driver's original path, not the temp copy, and its program
            // header table is scanned line by line.
            string result = RunConsoleProgramGetOutput(readelf_path, "-l \"" + flash_driver_path + "\"");

            // go through command output
            var out_con = result.Split('\n');
            foreach (var line in out_con)
            {
                string line_trim = line.Trim();

                // is this the load instruction?
                if (line_trim.StartsWith("LOAD"))
                {
                    // normalize whitespace
                    int old_len;
                    // Replacing double spaces with single ones until the length stops changing
                    // collapses every run of spaces, so the argument-less Split() below gives one
                    // entry per column instead of empty entries.
                    do
                    {
                        old_len = line_trim.Length;
                        line_trim = line_trim.Replace("  ", " ");

                    }
                    while (line_trim.Length != old_len);

                    // parse as whitespace separated and convert
                    var sep = line_trim.Split();

                    // A LOAD row reads Type, Offset, VirtAddr, PhysAddr, FileSiz, MemSiz, Flags,
                    // Align. Rows whose flags contain a space, such as 'R E', split into nine
                    // fields and are skipped. The first row whose FileSiz and MemSiz texts differ
                    // builds the command. For example, VirtAddr 0x00001000, FileSiz 0x00200 and
                    // MemSiz 0x00280 give 'mwl 0x00001200 0 0x0020': the start lies just past the
                    // file bytes, and the count is (0x280 − 0x200) / 4 = 0x20.
                    if (sep.Length != 8)
                        continue;

                    // do we have a bss?
                    if (sep[4] == sep[5])
                        continue;

                    // build the string (assumes that the bss is -after- the data section 
                    // since thats the safest alternative)
                    return "mwl 0x" + (Convert.ToInt32(sep[2],16) + Convert.ToInt32(sep[4],16)).ToString("x8") + " 0 0x" + ((Convert.ToInt32(sep[5],16) - Convert.ToInt32(sep[4],16))/4).ToString("x4");
                }
            }
            // The result is empty when no eight-field LOAD row has a MemSiz different from its
            // FileSiz.
            return "";
        }

        /// <summary>
        /// gets the elf section addresses from a .ldr file
        /// </summary>
        /// <param name="ldr_file"></param>
        /// <returns></returns>
        static Dictionary<int, uint> get_ldr_block_addresses(string ldr_file)
        {
            // This runs bfin-ldr -s on the LDR file and builds a map from block numbers to load
            // addresses out of its listing.
            string dexr_path = Path.Combine(Path.GetDirectoryName((typeof(Program).Assembly).Location), @"2011R1\bin\bfin-ldr.exe");
            string result = RunConsoleProgramGetOutput(dexr_path, "-s \"" + ldr_file + "\"");

            Dictionary<int, uint> ldr_dict = new Dictionary<int, uint>();

            // parse ldr
            int current_feed_block = 0;
            uint target_address = 0;
            var out_con = result.Split('\n');
            foreach (var line in out_con)
            {
                string line_trim = line.Trim();

                // A 'Block ' line sets the current block from the three characters after the
                // label; int.Parse accepts padding, so ' 12' reads as 12. Each 'Addr: ' line
                // parses the ten characters after its label as hex, with or without a 0x prefix,
                // and files that address under the current block.
                if (line_trim.StartsWith("Block "))
                {
                    current_feed_block = int.Parse(line_trim.Substring(6, 3));
                }
                if (line_trim.StartsWith("Addr: "))
                {
                    target_address = Convert.ToUInt32(line_trim.Substring(6, 10), 16);
                    // Dictionary.Add throws on a repeated block number. An Addr line that comes
                    // before any Block line is filed under block 0.
                    ldr_dict.Add(current_feed_block, target_address);
                }
            }
            return ldr_dict;
        }

        /// <summary>
        /// just launches the u-boot .ldr file
        /// </summary>
        /// <param name="init_file"></param>
        /// <param name="u_boot_file"></param>
        /// <param name="linux_file"></param>
        /// <returns></returns>
        static int run_uboot_ldr(string init_file, string u_boot_file, string linux_file = "")
        {
            // extract block addresses
            var block_addresses = get_ldr_block_addresses(u_boot_file);

            // copy init file to tmp dir
            string dest_init_file = Path.Combine(Path.GetTempPath(), Path.GetFileName(init_file));
            // The block map is read from the caller's LDR path before anything is copied. An empty
            // linux_file leaves dest_linux_file empty too, so the two match and the linux copy
            // below is skipped.
            string dest_linux_file = "";
            if (!string.IsNullOrEmpty(linux_file))
                dest_linux_file = Path.Combine(Path.GetTempPath(), Path.GetFileName(linux_file));

            // ldr
            string dexr_path = Path.Combine(Path.GetDirectoryName((typeof(Program).Assembly).Location), @"2011R1\bin\bfin-ldr.exe");

            // tmp path
            string tmp_path = Path.GetTempPath();

            // create gdbinit file
            string gdbinit_file_path = Path.Combine(Path.GetTempPath(),"run_uboot_ldr");

            // delete remains of old extractions
            var old_files = Directory.GetFiles(tmp_path, Path.GetFileName(u_boot_file) + "-0.dxe*");
            // Images left from an earlier extraction are deleted, so the later file search sees
            // only what this run's bfin-ldr produces.
            if (old_files != null)
                foreach (var item in old_files)
                {
                    File.Delete(item);
                }




            // extract ldr with dxer

            // copy .ldr file to tmp dir
            var dest_u_boot_file = Path.Combine(Path.GetTempPath(), Path.GetFileName(u_boot_file));
            // All inputs are copied into the temp folder, where bfin-ldr runs and where gdb looks
            // up the bare names; a file already in that folder is not copied onto itself.
            if (u_boot_file.ToLower() != dest_u_boot_file.ToLower())
                File.Copy(u_boot_file, dest_u_boot_file, true);
            if (init_file.ToLower() != dest_init_file.ToLower())
                File.Copy(init_file, dest_init_file, true);
            if (linux_file.ToLower() != dest_linux_file.ToLower())
                File.Copy(linux_file, dest_linux_file, true);

            // bfin-ldr -d runs with the temp folder as its working directory, which is where the
            // image search below looks. A non-zero exit stops the command before any script is
            // written or any process is started.
            if (RunConsoleProgram(dexr_path, "-d " + Path.GetFileName(dest_u_boot_file), tmp_path) != 0)
                return -1;

            // create gdb script for gntest
            StreamWriter gdbinit = new StreamWriter(gdbinit_file_path);

            // The script connects to the proxy, loads init.elf by that fixed name from the temp
            // folder and continues the target. The restore lines that follow write the u-boot
            // blocks into memory after that.
            gdbinit.WriteLine("set pagination off");
            gdbinit.WriteLine("set confirm off");
            gdbinit.WriteLine("target extended-remote localhost:2000");
            gdbinit.WriteLine("load init.elf");
            gdbinit.WriteLine("continue");

            // find elf images
            var elf_files = Directory.GetFiles(tmp_path, Path.GetFileName(u_boot_file) + "-0.dxe-*");

            // Each extracted image gets a restore line at the load address that the LDR listing
            // gave for its block. A block missing from the map throws KeyNotFoundException, which
            // Main reports.
            foreach (var item in elf_files)
            {
                uint target_addr = 0;

                // get block number
                int block = 0;

                int minus_index = item.LastIndexOf("-");
                int point_index = item.LastIndexOf(".");
                // The block number is the text between the last '-' and the last '.' of the path;
                // for example, a name ending in '-0.dxe-5.bin' gives block 5.
                block = int.Parse(item.Substring(minus_index + 1, point_index - minus_index - 1));

                // lookup target address for block
                target_addr = block_addresses[block];

                // write restore line
                long file_size = new FileInfo(item).Length;
                // Zero-length images get no restore line.
                if (file_size > 0)
                    gdbinit.WriteLine("restore " + Path.GetFileName(item) + " binary 0x" + target_addr.ToString("X8") + " 0 " + file_size);
            }

            // if we also have a linux, upload it
            if (!string.IsNullOrEmpty(linux_file))
            {
                // parse env data
                var env = new u_boot_env();
                // The linux load address is the 'loadaddr' entry, read as hex from the environment
                // that u_boot_env finds in the u-boot LDR file itself.
                env.Load(u_boot_file, false);
                uint target_addr = Convert.ToUInt32(env.Env["loadaddr"], 16);
                // write restore line
                gdbinit.WriteLine("restore " + Path.GetFileName(dest_linux_file) + " binary 0x" + target_addr.ToString("X8") + " 0 " + new FileInfo(dest_linux_file).Length);
            }

            // set PC and detach
            gdbinit.WriteLine("set $pc = 0x1f40000");
            // Detaching rather than quitting leaves the target running from the PC set just above.
            // The marker is printed afterwards, so execute_gdb reports success only once the
            // detach line has run.
            gdbinit.WriteLine("detach");
            gdbinit.WriteLine("printf \"Script completed!\"");
            gdbinit.Close();


            // verify that the gnICE is connected
            Console.WriteLine("Validating ADI ICE-100B JTAG (or other gnICE) ...");
            // The adapter check runs only after extraction and script writing. A missing adapter
            // leaves those temp files behind but starts no process.
            try
            {
                if (!check_usb_present())
                {
                    Console.WriteLine("Couldn't see JTAG.");
                    Console.WriteLine("\tIf the jtag *is* connected to the computer, try to replug it.");
                    Console.WriteLine("\tIf it doesn't help to replug it, verify that jumper JP2 (on ICE-100B) is shorted and firmware is >2.0.6");
                    Console.WriteLine("\tAlso remember to *install* this program. (The gnICE driver is installed with it.)");
                    return -1;
                }
                Console.WriteLine("Present");
            }
            catch (Exception e)
            {
                Console.WriteLine("Couldn't probe jtag: " + e.Message);
                return -1;
            }

            // opening elf blocks and continue
            try
            {

                // start gdbproxy
                try
                {
                    start_gdbproxy();
                }
                catch (Exception e)
                {
                    Console.WriteLine("Couldn't start gdbproxy: " + e.Message);
                    Console.WriteLine("Try to run \"--reset_driver\" to fix it");
                    return -2;
                }

                Console.WriteLine("Running u-boot (LDR) from ram ... ");

                // Proxy output is not muted on this path, so its lines appear next to gdb's.
                if (execute_gdb(gdbinit_file_path))
                    return 0;
                else
                    return -1;
            }
            finally
            {
                Cleanup();
            }
        }
        /// <summary>
        /// command for sending u-boot + AFP essentials to ram and launching them
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        static int run_uboot(string[] args)
        {
            // first argument is flash driver (null if not binary)
            string init_file = args[1];
            // second is uboot file
            string u_boot_file = args[2];
            // args[1] is the init ELF, args[2] the u-boot image, and args[3] an optional linux
            // image. The u-boot image's extension, compared case-insensitively, picks the LDR path
            // or the ELF path.
            string linux_file = "";
            // third is linux file
            if (args.Length >= 4) linux_file = args[3];
            // path to run_uboot gdb-script
            string run_uboot_path = Path.Combine(Path.GetDirectoryName((typeof(Program).Assembly).Location), @"2011R1\run_uboot");
            // tmp path
            string tmp_path = Path.GetTempPath();
            // create file names
            string temp_u_boot_file_name = Path.Combine(tmp_path, Path.GetFileName(init_file));
            // On the ELF path the init file keeps its name, the u-boot image is always copied as
            // u-boot.elf, and the run_uboot gdb script from the 2011R1 folder is copied next to
            // them. The script therefore runs from the temp folder against these names.
            string temp_elf_file_name = Path.Combine(tmp_path, "u-boot.elf");
            string temp_script_file_name = Path.Combine(tmp_path, Path.GetFileName(run_uboot_path));

            // check if this is an .ldr file
            if (Path.GetExtension(u_boot_file).ToLower() == ".ldr")
            {
                return run_uboot_ldr(init_file, u_boot_file, linux_file);
            }
            else if (!string.IsNullOrEmpty(linux_file))
            {
                // Linux upload exists only on the LDR path; an ELF image with a linux argument
                // returns -1 before anything is copied.
                Console.WriteLine("Elf load doesn't support linux upload (yet)");
                return -1;
            }
            else
            {
                // copy the necessary files for this script to work the tmp dir
                if (init_file.ToLower() != temp_u_boot_file_name.ToLower())
                    File.Copy(init_file, temp_u_boot_file_name, true);
                if (u_boot_file.ToLower() != temp_elf_file_name.ToLower())
                    File.Copy(u_boot_file, temp_elf_file_name, true);
                if (run_uboot_path.ToLower() != temp_script_file_name.ToLower())
                    File.Copy(run_uboot_path, temp_script_file_name, true);

                // verify that the gnICE is connected
                Console.WriteLine("Validating ADI ICE-100B JTAG (or other gnICE) ...");
                try
                {
                    if (!check_usb_present())
                    {
                        Console.WriteLine("Couldn't see JTAG.");
                        Console.WriteLine("\tIf the jtag *is* connected to the computer, try to replug it.");
                        Console.WriteLine("\tIf it doesn't help to replug it, verify that jumper JP2 (on ICE-100B) is shorted and firmware is >2.0.6");
                        Console.WriteLine("\tAlso remember to *install* this program. (The gnICE driver is installed with it.)");
                        return -1;
                    }
                    Console.WriteLine("Present");
                }
                catch (Exception e)
                {
                    Console.WriteLine("Couldn't probe jtag: " + e.Message);
                    return -1;
                }

                // start gdbproxy and execute gdb script
                try
                {
                    // start gdbproxy
                    try
                    {
                        start_gdbproxy();
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("Couldn't start gdbproxy: " + e.Message);
                        Console.WriteLine("Try to run \"--reset_driver\" to fix it");
                        return -2;
                    }

                    Console.WriteLine("Running u-boot (ELF) from ram ... ");

                    // Success again means only that gdb printed the marker line. The run_uboot
                    // script is a file shipped next to the program, and it has to print that exact
                    // line for this path to return 0.
                    if (execute_gdb(temp_script_file_name))
                        return 0;
                    else
                        return -1;
                }
                finally
                {
                    Cleanup();
                }
            }
        }

        /// <summary>
        /// command for dumping a file from flash memory
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        static int dump_file(string[] args)
        {
            // first argument is flash driver
            string flash_driver = args[1];
            // second is file name
            string file_path = Path.GetFullPath(args[2]);
            // third is flash offset
            uint flash_offset = args[3].StartsWith("0x") ? Convert.ToUInt32(args[3], 16) : Convert.ToUInt32(args[3]);
            // The output path is made absolute against the caller's current folder up front,
            // because gdb runs in the temp folder. Offset and size accept 0x-prefixed hex or
            // decimal. A parse failure throws out to Main, whereas flash_file reports a bad offset
            // itself.
            uint flash_size = args[4].StartsWith("0x") ? Convert.ToUInt32(args[4], 16) : Convert.ToUInt32(args[4]);

            try
            {

                // verify that the gnICE is connected
                Console.WriteLine("Validating ADI ICE-100B JTAG (or other gnICE) ...");
                try
                {
                    if (!check_usb_present())
                    {
                        Console.WriteLine("Couldn't see JTAG.");
                        Console.WriteLine("\tIf the jtag *is* connected to the computer, try to replug it.");
                        Console.WriteLine("\tIf it doesn't help to replug it, verify that jumper JP2 (on ICE-100B) is shorted and firmware is >2.0.6");
                        Console.WriteLine("\tAlso remember to *install* this program. (The gnICE driver is installed with it.)");
                        return -1;
                    }
                    Console.WriteLine("Present");
                }
                catch (Exception e)
                {
                    Console.WriteLine("Couldn't probe jtag: " + e.Message);
                    return -1;
                }

                // build script file
                string gdb_script = null;
                string target_file_path = null;
                Console.WriteLine("Creating script, driver " + Path.GetFileName(flash_driver) + ", file " + Path.GetFileName(file_path) + " ...");
                try
                {
                    // flash_size is narrowed to int for the script, and the out parameter receives
                    // the temp path that gdb dumps into.
                    gdb_script = create_dump_script(flash_driver, flash_offset, (int)flash_size, out target_file_path);
                }
                catch (Exception e)
                {
                    Console.WriteLine("Couldn't create script: " + e.Message);
                    return -1;
                }

                // start gdbproxy
                try
                {
                    start_gdbproxy();
                }
                catch (Exception e)
                {
                    Console.WriteLine("Couldn't start gdbproxy: " + e.Message);
                    Console.WriteLine("Try to run \"--reset_driver\" to fix it");
                    return -2;
                }

                // execute script in gdb
                Console.WriteLine("Executing script ...");
                try
                {
                    m_print_gdbproxy = false;
                    if (!execute_gdb(gdb_script))
                    {
                        Console.WriteLine("Script did not complete");
                        return -1;
                    }

                }
                catch (Exception e)
                {
                    Console.WriteLine("Couldn't execute script: " + e.Message);
                    return -1;
                }

                // The dump is copied to the requested path only after gdb reported completion,
                // overwriting any existing file; the temp copy stays where it is.
                File.Copy(target_file_path, file_path, true);

                Console.WriteLine("Done!");
            }
            finally
            {
                Cleanup();
            }
            return 0;
        }

        /// <summary>
        /// command for erasing memory in flash memory
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        static int erase(string[] args)
        {
            // first argument is flash driver
            string flash_driver = args[1];
            // second is flash offset
            uint flash_offset = args[2].StartsWith("0x") ? Convert.ToUInt32(args[2], 16) : Convert.ToUInt32(args[2]);
            // args[1] is the driver, args[2] the start and args[3] the size, each given as
            // 0x-prefixed hex or decimal. create_erase_script turns them into 0x10000 steps from
            // the start.
            uint flash_size = args[3].StartsWith("0x") ? Convert.ToUInt32(args[3], 16) : Convert.ToUInt32(args[3]);

            try
            {
                // verify that the gnICE is connected
                Console.WriteLine("Validating ADI ICE-100B JTAG (or other gnICE) ...");
                try
                {
                    if (!check_usb_present())
                    {
                        Console.WriteLine("Couldn't see JTAG.");
                        Console.WriteLine("\tIf the jtag *is* connected to the computer, try to replug it.");
                        Console.WriteLine("\tIf it doesn't help to replug it, verify that jumper JP2 (on ICE-100B) is shorted and firmware is >2.0.6");
                        Console.WriteLine("\tAlso remember to *install* this program. (The gnICE driver is installed with it.)");
                        return -1;
                    }
                    Console.WriteLine("Present");
                }
                catch (Exception e)
                {
                    Console.WriteLine("Couldn't probe jtag: " + e.Message);
                    return -1;
                }

                // build script file
                string gdb_script = null;
                Console.WriteLine("Creating script, driver " + Path.GetFileName(flash_driver) + " ...");
                try
                {
                    gdb_script = create_erase_script(flash_driver, flash_offset, (int)flash_size);
                }
                catch (Exception e)
                {
                    Console.WriteLine("Couldn't create script: " + e.Message);
                    return -1;
                }

                // start gdbproxy
                try
                {
                    start_gdbproxy();
                }
                catch (Exception e)
                {
                    Console.WriteLine("Couldn't start gdbproxy: " + e.Message);
                    Console.WriteLine("Try to run \"--reset_driver\" to fix it");
                    return -2;
                }

                // execute script in gdb
                Console.WriteLine("Executing script ...");
                try
                {
                    m_print_gdbproxy = false;
                    if (!execute_gdb(gdb_script))
                    {
                        Console.WriteLine("Script did not complete");
                        return -1;
                    }

                }
                catch (Exception e)
                {
                    Console.WriteLine("Couldn't execute script: " + e.Message);
                    return -1;
                }

                Console.WriteLine("Done!");
            }
            finally
            {
                Cleanup();
            }
            return 0;
        }

        /// <summary>
        /// Supplies one data block per call. Block numbers start at 1, and block n is read from
        /// offset (n − 1) × FILE_BLOCK_SIZE of the open file.
        /// </summary>
        static bool tftp_OnReadFromFileRequest(TFTPServer server, string filename, TFTPServer.Modes tftp_mode, int block_no, out byte[] block)
        {
            block = null;

            // The requested name is checked only for block 1, against the name exactly as given on
            // the command line and ignoring case. A client asking for a bare name when a path was
            // given is refused with FileNotFoundException.
            if (block_no == 1 && filename.ToLower() != m_tftp_filename.ToLower())
                throw new FileNotFoundException();

            if (block_no == 1)
                Console.WriteLine("Sending file ...");

            // Example with block size S and a file of 2·S bytes: block 3 starts at 2·S, which is
            // not past the end, so an empty block is returned, and a data block shorter than the
            // block size ends a TFTP transfer. Only a request that starts past the end closes the
            // server and returns false.
            if ((block_no - 1) * TFTPServer.FILE_BLOCK_SIZE > m_tftp_fs.Length)
            {
                Console.WriteLine("File done");
                server.IsOpen = false;
                return false;
            }

            m_tftp_fs.Seek((block_no - 1) * TFTPServer.FILE_BLOCK_SIZE, SeekOrigin.Begin);
            // read a block
            block = new byte[TFTPServer.FILE_BLOCK_SIZE];
            // A short read marks the final block, and the array is trimmed to the bytes read. For
            // example, a file of 1.5·S bytes sends S bytes in block 1 and 0.5·S bytes in block 2.
            int blocksize = m_tftp_fs.Read(block, 0, TFTPServer.FILE_BLOCK_SIZE);
            if (blocksize < TFTPServer.FILE_BLOCK_SIZE)
            {
                Console.WriteLine("Last block");
                Array.Resize(ref block, blocksize);
            }

            return true;
        }
        #endregion
        /// <summary>
        /// find any processes from a previous run and put them in the cleanup references
        /// </summary>
        static void ClearRunningLeftOvers()
        {
            Process[] all_processes = Process.GetProcesses();
            foreach (Process p in all_processes)
            {
                // Any bfin-gdbproxy or bfin-elf-gdb process on the machine is picked up and then
                // killed by Cleanup, so that a leftover proxy from an earlier run does not keep
                // port 2000 or the adapter.
                // Mono reads a process's name only when asked, and one that has exited since the
                // list was taken throws; such a process is no leftover.
                try
                {
                // Each match overwrites the field, so one call hands Cleanup only the last
                // matching proxy and the last matching gdb in the process list.
                if (p.ProcessName.StartsWith("bfin-gdbproxy"))
                    m_gdbproxy_process = p;
                else if (p.ProcessName.StartsWith("bfin-elf-gdb"))
                    m_gdb_process = p;
                }
                catch (InvalidOperationException)
                {
                }
            }
            // Cleanup then kills whatever was found. This runs before every command in Main,
            // including --help.
            Cleanup();
        }
        /// <summary>
        /// prints program version and usage info
        /// </summary>
        static void print_usage()
        {
            // The printed version comes from the assembly's metadata.
            Console.WriteLine("bfin_flash - By Jonas Eskildsen 2013, version " + typeof(Program).Assembly.GetName().Version);
            Console.WriteLine("Usage:");
            Console.WriteLine("\tbfin_flash --help");
            Console.WriteLine("\tbfin_flash --flash <flash_driver.dxe> <file> <flash offset> [--reset]");
            Console.WriteLine("\tbfin_flash --reset_driver [enable/disable]");
            Console.WriteLine("\tbfin_flash --reset_ftdi [enable/disable]");
            Console.WriteLine("\tbfin_flash --u-boot-printenv <file>");
            Console.WriteLine("\tbfin_flash --u-boot-getenv <file> <name>");
            Console.WriteLine("\tbfin_flash --u-boot-setenv <file> <name> <value>");
            Console.WriteLine("\tbfin_flash --tftp-serve <file>");
            Console.WriteLine("\tbfin_flash --reset");
            Console.WriteLine("\tbfin_flash --run-u-boot <init.elf> <u-boot.elf or u-boot.ldr> [linux]");
            Console.WriteLine("\tbfin_flash --dump <flash_driver.dxe> <file> <flash_offset> <size>");
            Console.WriteLine("\tbfin_flash --erase <flash_driver.dxe> <address> <size>");
            Console.WriteLine("");
        }

        /// <summary>
        /// Returns the command's result as the process exit code: 0 on success, -1 for usage errors
        /// and most failures, -2 when gdbproxy could not be started, or a child's own code from the
        /// elevated and board-reset paths.
        /// </summary>
        static int Main(string[] args)
        {
            // register cancelation method and cleanup function
            Console.CancelKeyPress += Console_CancelKeyPress;


            // no arguments, just print usage and quit
            if (args == null || args.Length == 0)
            {
                print_usage();
                return -1;
            }

            // This runs before the switch for every command, so even --help or the u-boot
            // environment commands kill any running bfin-gdbproxy and bfin-elf-gdb.
            ClearRunningLeftOvers();
            
            // let the arguments choose what to do
            try
            {
                // The first argument is matched case-insensitively, and each command reads its own
                // positional arguments from args. Exceptions that escape a command, such as a
                // missing argument or a number that fails to parse, are printed below and give -1.
                switch (args[0].ToLower())
                {
                    case "--flash":
                        return flash_file(args);
                    case "--help":
                        print_usage();
                        return 0;
                    case "--reset_driver":
                        return reset_driver(args);
                    case "--reset_ftdi":
                        return reset_ftdi(args);
                    case "--u-boot-printenv":
                        return u_boot_printenv(args);    
                    case "--u-boot-getenv":
                        return u_boot_getenv(args);       
                    case "--u-boot-setenv":
                        return u_boot_setenv(args);       
                    case "--tftp-serve":
                        return tftp_serve(args);  
                    case "--reset":
                        return reset();  
                    case "--run-u-boot":
                        return run_uboot(args);
                    case "--dump":
                        return dump_file(args);
                    case "--erase":
                        return erase(args);
                    default:
                        print_usage();
                        return -1;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Error during action: " + e.Message);
            }
            return -1;
        }

        /// <summary>
        /// Kills the tracked gdb first and then the proxy, waits up to five 500 ms sleeps (about
        /// 2.5 s) for each to exit, and nulls both fields. The lock keeps the Ctrl+C handler and a
        /// command's finally block from tearing down the same processes at the same time.
        /// </summary>
        static void Cleanup()
        {
            lock (m_close_lock)
            {
                int counter;
                // close gdb first (might use gdbproxy)
                if (m_gdb_process != null)
                {
                    if (!m_gdb_process.HasExited)
                    {
                        try
                        {
                            // Kill can throw when the process has exited in the meantime or cannot
                            // be accessed. That is ignored, and the wait still runs.
                            m_gdb_process.Kill();
                        }
                        catch (Exception)
                        {
                        }

                        counter = 0;
                        while (!m_gdb_process.HasExited && counter++ < 5)
                            Thread.Sleep(500);
                    }
                    // The field is nulled even if the process is still alive after the wait, so a
                    // later call does not retry it.
                    m_gdb_process = null;
                }

                // kill gdbproxy
                if (m_gdbproxy_process != null)
                {
                    if (!m_gdbproxy_process.HasExited)
                    {
                        try
                        {
                            m_gdbproxy_process.Kill();
                        }
                        catch (Exception)
                        {

                        }

                        counter = 0;
                        while (!m_gdbproxy_process.HasExited && counter++ < 5)
                            Thread.Sleep(500);
                    }
                    m_gdbproxy_process = null;
                }

                // make sure everything is released
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
        }

        /// <summary>
        /// Ctrl+C or Ctrl+Break kills the helper processes first and then ends the program with
        /// exit code -1, so this handler never returns to the default termination.
        /// </summary>
        private static void Console_CancelKeyPress(object sender, ConsoleCancelEventArgs e)
        {
            // cleanup
            Cleanup();

            // quit immediately
            Environment.Exit(-1);
        }
    }
}
