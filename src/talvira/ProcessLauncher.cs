/*
 * Runs an external rendering executable as a child process and collects its output over two
 * anonymous pipes. The parent writes the serialized conversion settings to the child's standard
 * input, then reads a fixed sequence of binary blocks from its standard output. Execute drives
 * this in order: StartProcess, the settings write, a response header, content chunks, then
 * resource entries and layout data when the settings call for them. Each pipe transfer runs on a
 * worker thread that the caller joins with a timeout. Errors set failed and failureMessage, and
 * callers read the results through the accessor methods after Execute returns.
 */
using System;
using System.Text;
using System.Reflection;
using System.Security.Principal;
using System.Collections;
using System.Drawing;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.IO;

namespace talvira
{
    internal class ProcessLauncher
    {
        /// <summary>
        /// Win32 startup flag that makes the child use the standard handles in the startup info,
        /// which here are the child's ends of the two pipes.
        /// </summary>
        private const uint STARTF_USESTDHANDLES = 256u;
        /// <summary>
        /// Win32 creation flag that starts the child without a console window.
        /// </summary>
        private const uint CREATE_NO_WINDOW = 134217728u;

        /// <summary>
        /// Set by whichever step fails first; Execute checks it after each stage and stops there.
        /// </summary>
        private bool failed;
        /// <summary>
        /// Stays empty unless a step fails.
        /// </summary>
        private string failureMessage;
        private System.Collections.ArrayList resources; //page images produced by the converter
        /// <summary>
        /// Filled by ReadResourceEntries and keyed by entry name. A later entry with the same name
        /// replaces the earlier one.
        /// </summary>
        private System.Collections.Hashtable entries; //resource entries, ordered by name
        /// <summary>
        /// Set once in the constructor, either from job.ᜅ() or from the directory of the executing
        /// assembly.
        /// </summary>
        private string executablePath;
        private ConversionJob job;
        /// <summary>
        /// Found by id after the child is created. It is set to null once killed or closed, so
        /// later steps and ReleaseResources skip it.
        /// </summary>
        private System.Diagnostics.Process process;
        /// <summary>
        /// Set to the nonzero value of header.ᜁ when Execute takes its error branch.
        /// </summary>
        private int errorCode;
        //pipe handles
        private System.IntPtr inputReadHandle, inputWriteHandle, outputReadHandle, outputWriteHandle;
        /// <summary>
        /// Shared by every stage. Each stage allocates it, frees it in a finally block and resets
        /// it to zero, so at most one unmanaged block is live at a time.
        /// </summary>
        private System.IntPtr nativeBuffer; //for buffers used to marshalling
        /// <summary>
        /// Set only for ConversionKind.Svg content; each SVG chunk read replaces the previous one.
        /// </summary>
        private byte[] outputBytes;
        /// <summary>
        /// Created by ReadLayoutData after its header read succeeds; stays null when that stage
        /// does not run.
        /// </summary>
        private DocumentAssembler assembler;
        //---------------------------
        private static Hashtable errorMessages; //hashtable with the error messages
        /// <summary>
        /// errorMessages is looked up with the code from the response header or a chunk header.
        /// stateMessages is looked up only when that code is 8, to add the reason.
        /// </summary>
        private static Hashtable stateMessages; //hashtable with the state messages
        /// <summary>
        /// Static lock shared by all instances, so only one StartProcess runs at a time.
        /// </summary>
        private static object syncRoot;

        static ProcessLauncher()
        {
            // Codes missing from a table give null on lookup; the error branch in Execute replaces
            // null with a generic text.
            syncRoot = new object();
            errorMessages = new Hashtable();
            errorMessages[0] = EvoPdf.ViewerPreferences.DecryptString("", 4);
            errorMessages[1] = "the HTML rendering engine could not read the conversion settings";
            errorMessages[2] = "the HTML rendering engine could not start the browser";
            errorMessages[3] = "the HTML rendering engine lost the connection to the browser";
            errorMessages[4] = EvoPdf.ViewerPreferences.DecryptString("", 4);
            errorMessages[5] = EvoPdf.ViewerPreferences.DecryptString("", 4);
            errorMessages[14] = EvoPdf.ViewerPreferences.DecryptString("", 4);
            errorMessages[6] = EvoPdf.ViewerPreferences.DecryptString("", 4);
            errorMessages[7] = EvoPdf.ViewerPreferences.DecryptString("", 4);
            errorMessages[8] = "the web page could not be loaded";
            errorMessages[9] = "the web page did not load within the navigation timeout";
            errorMessages[10] = "the web page could not be rendered";
            errorMessages[11] = EvoPdf.ViewerPreferences.DecryptString("", 4);
            errorMessages[12] = "no HTML element matches the RenderedHtmlElementSelector";
            errorMessages[13] = EvoPdf.ViewerPreferences.DecryptString("", 4);
            errorMessages[15] = EvoPdf.ViewerPreferences.DecryptString("", 4);
            stateMessages = new Hashtable();
            stateMessages[0] = EvoPdf.ViewerPreferences.DecryptString("", 4);
            stateMessages[1] = EvoPdf.ViewerPreferences.DecryptString("", 4);
            stateMessages[2] = EvoPdf.ViewerPreferences.DecryptString("", 4);
            stateMessages[3] = EvoPdf.ViewerPreferences.DecryptString("", 4);
            stateMessages[4] = EvoPdf.ViewerPreferences.DecryptString("", 4);
            stateMessages[5] = EvoPdf.ViewerPreferences.DecryptString("", 4);
            stateMessages[6] = EvoPdf.ViewerPreferences.DecryptString("", 4);
            stateMessages[7] = EvoPdf.ViewerPreferences.DecryptString("", 4);
            // The entries given as plain text describe network and file failures that can follow a
            // load failure.
            stateMessages[101] = "the host name could not be resolved";
            stateMessages[102] = "the server could not be reached";
            stateMessages[103] = "the connection to the server timed out";
            stateMessages[104] = "the server certificate is not valid";
            stateMessages[105] = "the file was not found";
            stateMessages[201] = EvoPdf.ViewerPreferences.DecryptString("", 4);
            stateMessages[202] = EvoPdf.ViewerPreferences.DecryptString("", 4);
            stateMessages[203] = EvoPdf.ViewerPreferences.DecryptString("", 4);
            stateMessages[204] = EvoPdf.ViewerPreferences.DecryptString("", 4);
            stateMessages[205] = EvoPdf.ViewerPreferences.DecryptString("", 4);
            stateMessages[301] = EvoPdf.ViewerPreferences.DecryptString("", 4);
            stateMessages[302] = EvoPdf.ViewerPreferences.DecryptString("", 4);
            stateMessages[99] = EvoPdf.ViewerPreferences.DecryptString("", 4);
            stateMessages[199] = "a network error occurred";
            stateMessages[299] = EvoPdf.ViewerPreferences.DecryptString("", 4);
            stateMessages[399] = EvoPdf.ViewerPreferences.DecryptString("", 4);
        }

        /// <summary>
        /// Apart from field defaults, the constructor only resolves executablePath. Unlike Execute,
        /// it throws when the assembly location cannot be found.
        /// </summary>
        public ProcessLauncher(ConversionJob conversionJob)
        {
            //initialize members
            failureMessage = string.Empty;
            executablePath = string.Empty;
            resources = new System.Collections.ArrayList();
            entries = new System.Collections.Hashtable();
            inputReadHandle = System.IntPtr.Zero;
            inputWriteHandle = System.IntPtr.Zero;
            outputReadHandle = System.IntPtr.Zero;
            outputWriteHandle = System.IntPtr.Zero;
            nativeBuffer = System.IntPtr.Zero;
            job = conversionJob;
            // A path from job.ᜅ() takes precedence over the assembly location.
            if (job.ᜅ() != null)
                executablePath = job.ᜅ();
            else{
                string directory = null;
                try
                {
                    string codeBase = Assembly.GetExecutingAssembly().CodeBase, assemblyPath = null;
                    if (codeBase != null)
                    {
                        if (codeBase.StartsWith("file:///"))
                        {
                            if (codeBase.Length > "file:///".Length)
                                assemblyPath = new Uri(codeBase).LocalPath;
                        }
                        else if (codeBase.StartsWith("file://"))
                        {
                            if (codeBase.Length > "file://".Length)
                                assemblyPath = codeBase.Substring("file:".Length).Replace('/', '\\');
                        }
                    }

                    //if not successful retrives the location in another mode
                    if (assemblyPath == null) assemblyPath = Assembly.GetExecutingAssembly().Location;

                    // Location is the fallback when CodeBase is null or has neither prefix. An
                    // empty path leaves directory null, which leads to the exception below.
                    if (assemblyPath != null && assemblyPath.Length > 0)
                    {
                        directory = Path.GetDirectoryName(assemblyPath);
                    }
                    // Path.GetDirectoryName gives null for a root path such as C:\, and the check
                    // below catches an empty result.
                    if (directory == null)
                        throw new Exception("Error getting the location of\nthe executing assembly");
                    if (directory == string.Empty)
                        throw new Exception("Error getting the location of\nthe executing assembly");
                }
                catch (Exception e)
                {
                    // Every failure in the try block, including the two thrown just above, is
                    // rethrown as one exception carrying the inner message.
                    throw new Exception(String.Format("Error getting the location of the executing assembly ({0})", e.Message));
                }
                // The child executable is expected in the same directory as this assembly, under a
                // fixed file name.
                executablePath = Path.Combine(directory, "nHtmlToPdf.exe");
            }
        }

        /// <summary>
        /// Cleanup after a failed or abandoned run. It closes each pipe handle that is still
        /// nonzero, frees a leftover unmanaged buffer and ends the child if it is still tracked.
        /// Execute calls it from its catch block.
        /// </summary>
        public void ReleaseResources()
        {
            //close the allocated resources
            if (inputReadHandle != System.IntPtr.Zero)
            {
                NativeMethods.CloseHandle(inputReadHandle);
            }
            if (inputWriteHandle != System.IntPtr.Zero)
            {
                NativeMethods.CloseHandle(inputWriteHandle);
            }
            if (outputReadHandle != System.IntPtr.Zero)
            {
                NativeMethods.CloseHandle(outputReadHandle);
            }
            if (outputWriteHandle != System.IntPtr.Zero)
            {
                NativeMethods.CloseHandle(outputWriteHandle);
            }
            if (nativeBuffer != System.IntPtr.Zero)
            {
                Marshal.FreeHGlobal(nativeBuffer);
                nativeBuffer = System.IntPtr.Zero;
            }
            if (process != null)
            {
                // Kill and Close each sit in their own try, so an error from Kill, for example
                // when the child has already exited, does not stop Close or the reset to null.
                try
                {
                    process.Kill();
                }
                catch { }
                try
                {
                    process.Close();
                }
                catch { }
                process = null;
            }
        }

        public void Execute()
        {
            // Reset at the start so a second call reports only its own failures.
            failed = false;
            try
            {
                //start the child process
                int processId = 0;
                // StartProcess reports failure through failed rather than throwing, so the flag is
                // checked right after it returns.
                StartProcess(ref processId);
                if (failed)
                {
                    NativeMethods.CloseHandle(inputWriteHandle);
                    NativeMethods.CloseHandle(outputReadHandle);
                    return;
                }

                process = null;
                try
                {
                    // GetProcessById throws when no running process has that id, for example when
                    // the child has already exited. The empty catch leaves process null, and the
                    // branch below reports it.
                    process = Process.GetProcessById(processId);
                }
                catch { }
                if (process == null)
                {
                    failureMessage = string.Format(EvoPdf.ViewerPreferences.DecryptString("", 10), new object[0]);
                    failed = true;
                    NativeMethods.CloseHandle(inputWriteHandle);
                    NativeMethods.CloseHandle(outputReadHandle);
                    return;
                }

                //send the conversion settings to the child process
                ConversionSettings settings = job.ᜄ();
                int length = 0;
                // ToNativeBuffer returns an unmanaged copy of the settings and sets length to its
                // size. A zero pointer means no settings can be sent.
                nativeBuffer = settings.ToNativeBuffer(out length);
                if (nativeBuffer == System.IntPtr.Zero)
                {
                    failureMessage = string.Format(EvoPdf.ViewerPreferences.DecryptString("", 10), new object[0]);
                    failed = true;
                    NativeMethods.CloseHandle(inputWriteHandle);
                    NativeMethods.CloseHandle(outputReadHandle);
                    // The child is already running here, so it is killed because it will not
                    // receive any settings.
                    if (process != null)
                    {
                        try
                        {
                            process.Kill();
                        }
                        catch { }
                        try
                        {
                            process.Close();
                        }
                        catch { }
                        process = null;
                    }
                    return;
                }
                try
                {
                    try
                    {
                        // The same job.ᜃ() value is passed as the timeout for every pipe transfer
                        // in this class.
                        WriteToPipe(inputWriteHandle, nativeBuffer, (uint)length, job.ᜃ());
                    }
                    catch (Exception exception)
                    {
                        // After a failed write the child's output is no longer read, so the read
                        // end is closed and the child is killed before returning.
                        failureMessage = string.Format(string.Format(EvoPdf.ViewerPreferences.DecryptString("", 10), exception.Message));
                        failed = true;
                        NativeMethods.CloseHandle(outputReadHandle);
                        outputReadHandle = System.IntPtr.Zero;

                        //force the exit of the child process
                        if (process != null)
                        {
                            try
                            {
                                process.Kill();
                            }
                            catch { }
                            try
                            {
                                process.Close();
                            }
                            catch { }
                            process = null;
                        }
                        return;
                    }
                }
                finally
                {
                    // Runs after both success and failure. The settings copy is no longer needed,
                    // and closing the parent's write end lets the child's reads on its standard
                    // input reach end of data once the settings are consumed.
                    Marshal.FreeHGlobal(nativeBuffer);
                    nativeBuffer = System.IntPtr.Zero;
                    NativeMethods.CloseHandle(inputWriteHandle);
                    inputWriteHandle = System.IntPtr.Zero;
                }

                //retrieve the header of the response
                DocumentInfoStruct header = new DocumentInfoStruct();
                // Marshal.SizeOf gives the unmanaged size of DocumentInfoStruct, which is exactly
                // the number of bytes read for the header.
                uint headerSize = (uint)Marshal.SizeOf(header);
                nativeBuffer = System.IntPtr.Zero;
                try
                {
                    try
                    {
                        nativeBuffer = Marshal.AllocHGlobal((int)headerSize);
                        //read from the child process
                        ReadFromPipe(outputReadHandle, nativeBuffer, headerSize, job.ᜃ());
                        header = ConversionSettings.ReadDocumentInfo(nativeBuffer);

                        // If header.ᜀ is not 305419896 and JavaScript is enabled, the code reads
                        // and discards 37 minus headerSize bytes, then reads a header of the same
                        // size again. If the second header fails the same check, the throw lands
                        // in the catch below and the child is killed.
                        if (header.ᜀ != 305419896 && job.ᜄ().GetJavaScriptEnabled())
                        {
                            MemoryStream discarded = new MemoryStream();
                            ReadFromPipe(outputReadHandle, discarded, 37u - headerSize, job.ᜃ());
                            discarded.Close();
                            ReadFromPipe(outputReadHandle, nativeBuffer, headerSize, job.ᜃ());
                            header = ConversionSettings.ReadDocumentInfo(nativeBuffer);
                            if (header.ᜀ != 305419896)
                            {
                                throw new Exception();
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        // Any failure while reading the header, including the bare exception
                        // above, is reported with its message and ends the run.
                        failureMessage = string.Format(EvoPdf.ViewerPreferences.DecryptString("", 10), exception.Message);
                        failed = true;
                        NativeMethods.CloseHandle(outputReadHandle);
                        outputReadHandle = System.IntPtr.Zero;

                        //force the exit of the child process
                        if (process != null)
                        {
                            try
                            {
                                process.Kill();
                            }
                            catch { }
                            try
                            {
                                process.Close();
                            }
                            catch { }
                            process = null;
                        }
                        return;
                    }
                }
                finally
                {
                    // The header buffer is freed whether the read succeeded, failed or returned
                    // early.
                    if (nativeBuffer != System.IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(nativeBuffer);
                        nativeBuffer = System.IntPtr.Zero;
                    }
                }

                //the child process reported an error
                if (header.ᜁ > 0)
                {
                    // A positive header.ᜁ means the run fails here without reading any content.
                    // Codes missing from errorMessages fall back to the generic text in the else
                    // branch.
                    string message = errorMessages[header.ᜁ] as string;
                    // Code 8 also takes a reason from stateMessages using header.ᜂ. For example,
                    // code 8 with 103 gives: The HTML conversion failed: the web page could not be
                    // loaded because the connection to the server timed out. A zero or unknown
                    // reason becomes of an unknown error.
                    if (header.ᜁ == 8)
                    {
                        string state = null;
                        if (header.ᜂ != 0)
                        {
                            state = stateMessages[header.ᜂ] as string;
                        }
                        failureMessage = string.Format(string.Format("The HTML conversion failed: {0} because {1}.", message, state != null ? state : "of an unknown error"));
                    }
                    else
                    {
                        failureMessage = string.Format(string.Format("The HTML conversion failed: {0}.", message != null ? message : "the HTML rendering engine reported an unknown error"));
                    }
                    // The numeric code is kept next to the message.
                    errorCode = header.ᜁ;
                    failed = true;
                    NativeMethods.CloseHandle(outputReadHandle);
                    outputReadHandle = System.IntPtr.Zero;
                    if (process != null)
                    {
                        try
                        {
                            process.Kill();
                        }
                        catch { }
                        try
                        {
                            process.Close();
                        }
                        catch { }
                        process = null;
                    }
                    return;
                }

                // All stages read one sequential pipe, so they run in this fixed order: content
                // first, then resource entries only when GetPageSetup() is zero, then layout data
                // only when links are enabled. The failed check after each stage stops the
                // sequence at the first failure.
                ReadPdfDocument(settings);
                if (failed)
                    return;

                if (settings.GetPageSetup() == 0)
                {
                    ReadResourceEntries();
                }
                if (failed)
                    return;

                if (settings.GetEnableLinks())
                {
                    ReadLayoutData();
                }
                if (failed)
                    return;

                // On success the parent's read end is closed. process.Close only releases the
                // Process object's resources and does not end the child.
                NativeMethods.CloseHandle(outputReadHandle);
                outputReadHandle = System.IntPtr.Zero;
                try
                {
                    process.Close();
                }
                catch { }
                process = null;
                return;
            }
            catch (Exception e)
            {
                // Reached for exceptions not handled inside a stage, for example from a settings
                // accessor or an allocation. Everything collected so far is disposed: the entries
                // table is emptied, and resources keeps its count but every slot becomes null.
                failureMessage = string.Format("The HTML conversion failed: {0}", e.Message);
                failed = true;

                System.Collections.IEnumerator enumerator = entries.Keys.GetEnumerator();
                string key;
                while (enumerator.MoveNext())
                {
                    key = (string)enumerator.Current;
                    if (entries[key] != null)
                    {
                        (entries[key] as ResourceEntry).Dispose();
                    }
                }
                entries.Clear();

                for (int i = 0; i < resources.Count; i++)
                {
                    if (resources[i] != null)
                    {
                        // ReadPdfDocument adds PageImage objects; any other item in the list is
                        // treated as an Image.
                        if (resources[i] is PageImage)
                        {
                            (resources[i] as PageImage).Dispose();
                        }
                        else (resources[i] as Image).Dispose();
                        resources[i] = null;
                    }
                }

                //exec clean-up code
                try
                {
                    // Closes whatever handles are still open and kills the child. Errors here are
                    // ignored so the failure message set above is kept.
                    ReleaseResources();
                }
                catch{ }
                return;
            }
        }

        //start the child process to render html
        private void StartProcess(ref int processId)
        {
            // The lock is held from pipe creation until the child's pipe ends are closed below.
            // During that window no other instance can start a child with handle inheritance that
            // might pick up these inheritable handles.
            object this_lock = syncRoot;
            System.Threading.Monitor.Enter(this_lock);
            try
            {
                //define the security attributes to have an inheritable output for client
                NativeMethods.SecurityAttributes securityAttributes = new NativeMethods.SecurityAttributes();
                securityAttributes.buy = (uint)Marshal.SizeOf(securityAttributes);
                securityAttributes.ᜂ = 1;
                securityAttributes.ᜁ = System.IntPtr.Zero;

                //create the pipes to communicate with the child process
                if (NativeMethods.CreatePipe(out inputReadHandle, out inputWriteHandle, ref securityAttributes, 8388608u) == 0)
                {
                    // GetLastError is read immediately after the failing call, before another call
                    // can overwrite it. The same pattern is used for each Win32 failure below.
                    uint dword = NativeMethods.GetLastError();
                    failureMessage = string.Format(EvoPdf.ViewerPreferences.DecryptString("", 17), dword);
                    failed = true;
                    return;
                }
                // The second pipe carries the child's output back. If it cannot be created, the
                // first pipe is closed and its fields reset to zero, so later cleanup does not
                // close them again.
                if (NativeMethods.CreatePipe(out outputReadHandle, out outputWriteHandle, ref securityAttributes, 8388608u) == 0)
                {
                    uint dword = NativeMethods.GetLastError();
                    failureMessage = string.Format(EvoPdf.ViewerPreferences.DecryptString("", 17), dword);
                    failed = true;
                    NativeMethods.CloseHandle(inputReadHandle);
                    inputReadHandle = System.IntPtr.Zero;
                    NativeMethods.CloseHandle(inputWriteHandle);
                    inputWriteHandle = System.IntPtr.Zero;
                    return;
                }
                // Flag 1 is the Win32 inherit flag. Clearing it on the parent's two ends means the
                // child inherits only its own ends. If the child also held a copy of
                // inputWriteHandle, its input would stay open after the parent closed its copy.
                if (NativeMethods.SetHandleInformation(inputWriteHandle, 1u, 0u) == 0 || NativeMethods.SetHandleInformation(outputReadHandle, 1u, 0u) == 0)
                {
                    uint dword = NativeMethods.GetLastError();
                    failureMessage = string.Format(EvoPdf.ViewerPreferences.DecryptString("", 17), dword);
                    failed = true;
                    NativeMethods.CloseHandle(inputReadHandle);
                    inputReadHandle = System.IntPtr.Zero;
                    NativeMethods.CloseHandle(inputWriteHandle);
                    inputWriteHandle = System.IntPtr.Zero;
                    NativeMethods.CloseHandle(outputReadHandle);
                    outputReadHandle = System.IntPtr.Zero;
                    NativeMethods.CloseHandle(outputWriteHandle);
                    outputWriteHandle = System.IntPtr.Zero;
                    return;
                }

                //use the startup info structure to specify the input and output handles to the child process
                NativeMethods.StartupInfo startupInfo = new NativeMethods.StartupInfo();
                startupInfo.ᜀ = (uint)Marshal.SizeOf(startupInfo);
                startupInfo.ᜐ = outputWriteHandle;
                startupInfo.ᜏ = inputReadHandle;
                // OR-ing keeps any other flag already in the freshly created structure.
                startupInfo.ᜋ |= STARTF_USESTDHANDLES;
                //construct the process information structure
                NativeMethods.ProcessInformation processInformation = new NativeMethods.ProcessInformation();
                bool created = false;
                uint lastError = 0;

                //for impersonation
                bool currentUserImpersonation = job.ᜄ().GetImpersonationOptions().CurrentUserImpersonation;
                // The impersonation options are all read before branching, so each launch path
                // below sees the same values.
                string username = job.ᜄ().GetImpersonationOptions().Username;
                string domain = job.ᜄ().GetImpersonationOptions().Domain;
                string password = job.ᜄ().GetImpersonationOptions().Password;
                bool automaticLogon = job.ᜄ().GetImpersonationOptions().LogonMode == EvoPdf.ImpersonationLogonMode.Automatic;

                // There are three launch paths. A named user is started through
                // CreateProcessWithLogonW in automatic logon mode, otherwise through LogonUser and
                // CreateProcessAsUser. Without a user name but with current-user impersonation, a
                // duplicate of the current Windows identity's token is used. Otherwise plain
                // CreateProcess runs the child as the calling process. An empty user name counts
                // as no user name.
                if (username != null && username.Length > 0)
                {
                    if (automaticLogon)
                    {
                        // Each branch only records lastError. The shared check after the branches
                        // reports the failure and closes all four pipe handles.
                        created = NativeMethods.CreateProcessWithLogonW(username, domain, password, 1u, executablePath, null, CREATE_NO_WINDOW, IntPtr.Zero, null, ref startupInfo, out processInformation) != 0;
                        if (!created)
                        {
                            lastError = NativeMethods.GetLastError();
                        }
                    }
                    else
                    {
                        IntPtr userToken = new IntPtr(0);
                        // A failed logon stops here, before any process is created, with all four
                        // pipe handles closed and reset.
                        if (NativeMethods.LogonUser(username, domain, password, 2u, 0u, out userToken) == 0)
                        {
                            uint dword = NativeMethods.GetLastError();
                            failureMessage = string.Format("Could not log on the user to impersonate (error code {0}).", dword);
                            failed = true;
                            NativeMethods.CloseHandle(inputReadHandle);
                            inputReadHandle = System.IntPtr.Zero;
                            NativeMethods.CloseHandle(inputWriteHandle);
                            inputWriteHandle = System.IntPtr.Zero;
                            NativeMethods.CloseHandle(outputReadHandle);
                            outputReadHandle = System.IntPtr.Zero;
                            NativeMethods.CloseHandle(outputWriteHandle);
                            outputWriteHandle = System.IntPtr.Zero;
                            return;
                        }
                        created = NativeMethods.CreateProcessAsUser(userToken, executablePath, null, IntPtr.Zero, IntPtr.Zero, 1, CREATE_NO_WINDOW, IntPtr.Zero, null, ref startupInfo, out processInformation) != 0;
                        if (!created)
                        {
                            lastError = NativeMethods.GetLastError();
                        }
                        // The user token from LogonUser is closed whether or not
                        // CreateProcessAsUser succeeded.
                        NativeMethods.CloseHandle(userToken);
                    }
                }
                else if (currentUserImpersonation)
                {
                    IntPtr duplicatedToken = new IntPtr(0);
                    IntPtr currentToken = System.Security.Principal.WindowsIdentity.GetCurrent().Token;
                    NativeMethods.SecurityAttributes tokenAttributes = new NativeMethods.SecurityAttributes();
                    tokenAttributes.buy = (uint)Marshal.SizeOf(tokenAttributes);
                    tokenAttributes.ᜂ = 1;
                    tokenAttributes.ᜁ = System.IntPtr.Zero;

                    // A failed duplication ends the start with all pipe handles closed, the same
                    // way as a failed logon.
                    if (NativeMethods.DuplicateTokenEx(currentToken, 268435456u, ref tokenAttributes, 2, 1, ref duplicatedToken) == 0)
                    {
                        uint dword = NativeMethods.GetLastError();
                        failureMessage = string.Format("Could not duplicate the current user token for impersonation (error code {0}).", dword);
                        failed = true;
                        NativeMethods.CloseHandle(inputReadHandle);
                        inputReadHandle = System.IntPtr.Zero;
                        NativeMethods.CloseHandle(inputWriteHandle);
                        inputWriteHandle = System.IntPtr.Zero;
                        NativeMethods.CloseHandle(outputReadHandle);
                        outputReadHandle = System.IntPtr.Zero;
                        NativeMethods.CloseHandle(outputWriteHandle);
                        outputWriteHandle = System.IntPtr.Zero;
                        return;
                    }
                    created = NativeMethods.CreateProcessAsUser(duplicatedToken, executablePath, null, IntPtr.Zero, IntPtr.Zero, 1, CREATE_NO_WINDOW, IntPtr.Zero, null, ref startupInfo, out processInformation) != 0;
                    if (!created)
                    {
                        lastError = NativeMethods.GetLastError();
                    }
                    // Only the duplicated token is closed here; the token taken from
                    // WindowsIdentity is not closed by this method.
                    NativeMethods.CloseHandle(duplicatedToken);
                }
                else
                {
                    // Every path passes executablePath as the application name with no command
                    // line and enables handle inheritance, so the child receives the pipe ends
                    // placed in startupInfo.
                    created = NativeMethods.CreateProcess(executablePath, null, IntPtr.Zero, IntPtr.Zero, 1, CREATE_NO_WINDOW, IntPtr.Zero, null, ref startupInfo, out processInformation) != 0;
                    if (!created)
                    {
                        lastError = NativeMethods.GetLastError();
                    }
                }

                if (!created)
                {
                    // The message includes the executable path so a missing or wrong path can be
                    // seen in the failure text.
                    failureMessage = string.Format("Could not start the HTML rendering engine {1} (error code {0}).", lastError, executablePath);
                    failed = true;
                    NativeMethods.CloseHandle(inputReadHandle);
                    inputReadHandle = System.IntPtr.Zero;
                    NativeMethods.CloseHandle(inputWriteHandle);
                    inputWriteHandle = System.IntPtr.Zero;
                    NativeMethods.CloseHandle(outputReadHandle);
                    outputReadHandle = System.IntPtr.Zero;
                    NativeMethods.CloseHandle(outputWriteHandle);
                    outputWriteHandle = System.IntPtr.Zero;
                    return;
                }
                // Execute uses this id to obtain its own Process object.
                processId = (int)processInformation.ᜂ;

                //close the pipe ends used by the child process
                if (NativeMethods.CloseHandle(inputReadHandle) == 0)
                {
                    failureMessage = string.Format(EvoPdf.ViewerPreferences.DecryptString("", 17), new object[0]);
                    failed = true;
                    NativeMethods.CloseHandle(inputWriteHandle);
                    inputWriteHandle = System.IntPtr.Zero;
                    NativeMethods.CloseHandle(outputReadHandle);
                    outputReadHandle = System.IntPtr.Zero;
                    NativeMethods.CloseHandle(outputWriteHandle);
                    outputWriteHandle = System.IntPtr.Zero;
                    NativeMethods.CloseHandle(processInformation.ᜀ);
                    NativeMethods.CloseHandle(processInformation.buz);
                    return;
                }
                // The parent drops its copies of the child's ends. While outputWriteHandle stayed
                // open in this process, reads from outputReadHandle could not reach end of data
                // after the child exited.
                inputReadHandle = System.IntPtr.Zero;
                if (NativeMethods.CloseHandle(outputWriteHandle) == 0)
                {
                    failureMessage = string.Format(EvoPdf.ViewerPreferences.DecryptString("", 17), new object[0]);
                    failed = true;
                    NativeMethods.CloseHandle(inputWriteHandle);
                    inputWriteHandle = System.IntPtr.Zero;
                    NativeMethods.CloseHandle(outputReadHandle);
                    outputReadHandle = System.IntPtr.Zero;
                    NativeMethods.CloseHandle(processInformation.ᜀ);
                    NativeMethods.CloseHandle(processInformation.buz);
                    return;
                }
                outputWriteHandle = System.IntPtr.Zero;
                // The two handles returned in processInformation are closed on success too;
                // Execute works through the Process object obtained by id.
                NativeMethods.CloseHandle(processInformation.ᜀ);
                NativeMethods.CloseHandle(processInformation.buz);
            }
            finally
            {
                // Monitor.Exit runs on every return path above, including the early failure
                // returns.
                System.Threading.Monitor.Exit(this_lock);
            }
        }

        /// <summary>
        /// Reads the layout block that comes after the content and resource stages when links are
        /// enabled. It first reads a fixed-size BorderInfoStruct header, then one block of header.ᜀ
        /// bytes. Each section in the block is passed to its ConversionSettings reader as basePtr
        /// plus one header field, together with a second header field, and all readers fill the
        /// same DocumentAssembler.
        /// </summary>
        private void ReadLayoutData()
        {
            //retrieve the header
            uint headerSize = (uint)Marshal.SizeOf(typeof(BorderInfoStruct));
            BorderInfoStruct header = new BorderInfoStruct();
            nativeBuffer = System.IntPtr.Zero;
            try
            {
                nativeBuffer = Marshal.AllocHGlobal((int)headerSize);
                //read from the child process
                ReadFromPipe(outputReadHandle, nativeBuffer, headerSize, job.ᜃ());
                header = ConversionSettings.ReadBorderInfo(nativeBuffer);
            }
            catch (Exception exception)
            {
                // A failed header read kills the child and leaves assembler null.
                failureMessage = string.Format(string.Format(EvoPdf.ViewerPreferences.DecryptString("", 19), exception.Message));
                failed = true;
                NativeMethods.CloseHandle(outputReadHandle);
                outputReadHandle = System.IntPtr.Zero;

                //force the exit of the child process
                if (process != null)
                {
                    try
                    {
                        process.Kill();
                    }
                    catch { }
                    try
                    {
                        process.Close();
                    }
                    catch { }
                    process = null;
                }
                return;
            }
            finally
            {
                if (nativeBuffer != System.IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(nativeBuffer);
                    nativeBuffer = System.IntPtr.Zero;
                }
            }

            // The assembler is created before the size check, so StructWriter returns an empty
            // assembler when no layout block follows.
            assembler = new DocumentAssembler();
            // A zero or negative size means nothing more is read from the pipe.
            if (header.ᜀ <= 0)
                return;

            //retrieve the full response
            uint responseSize = (uint)header.ᜀ;
            nativeBuffer = System.IntPtr.Zero;
            try
            {
                // One allocation holds the whole block. The section readers receive only pointers
                // into it, and the finally below frees it after all of them have returned.
                nativeBuffer = Marshal.AllocHGlobal((int)responseSize);
                //read from the child process
                ReadFromPipe(outputReadHandle, nativeBuffer, responseSize, job.ᜃ());
                IntPtr basePtr = nativeBuffer;
                ConversionSettings.ReadTextItems(new System.IntPtr(basePtr.ToInt64() + header.ᜁ), header.ᜂ, assembler);
                ConversionSettings.ReadTextRegions(new System.IntPtr(basePtr.ToInt64() + header.ᜃ), header.ᜄ, new System.IntPtr(basePtr.ToInt64() + header.ᜅ), header.ᜆ, assembler);
                ConversionSettings.ReadAlignedText(new System.IntPtr(basePtr.ToInt64() + header.ᜇ), header.ᜈ, assembler);
                ConversionSettings.ReadColoredTextItems(new System.IntPtr(basePtr.ToInt64() + header.ᜉ), header.ᜊ, assembler);
                ConversionSettings.ReadStyledTextItems(new System.IntPtr(basePtr.ToInt64() + header.ᜋ), header.ᜌ, assembler);
                ConversionSettings.ReadPageElements(new System.IntPtr(basePtr.ToInt64() + header.bfq), header.bfr, assembler);
                ConversionSettings.ReadShapes(new System.IntPtr(basePtr.ToInt64() + header.bfs), header.bft, assembler);
                // The two ReadFormData calls read separate sections of the block, the first with
                // false and the second with true as the last argument.
                ConversionSettings.ReadFormData(new System.IntPtr(basePtr.ToInt64() + header.ᜍ), header.ᜎ, assembler, false);
                ConversionSettings.ReadFormData(new System.IntPtr(basePtr.ToInt64() + header.ᜏ), header.ᜐ, assembler, true);
                ConversionSettings.ReadRectangles(new System.IntPtr(basePtr.ToInt64() + header.ᜑ), header.bfp, assembler);
                ConversionSettings.ReadStringTable(
                    new System.IntPtr(basePtr.ToInt64() + header.bfu), header.bfv,
                    new System.IntPtr(basePtr.ToInt64() + header.bfy), header.bfz,
                    new System.IntPtr(basePtr.ToInt64() + header.bfw), header.bfx,
                    new System.IntPtr(basePtr.ToInt64() + header.bga), header.bgb,
                    new System.IntPtr(basePtr.ToInt64() + header.ᜟ), header.ᜠ,
                    assembler);
                // Returning here still runs the finally that frees the block.
                return;
            }
            catch (Exception exception)
            {
                // A failure here can leave assembler partly filled, because the readers that
                // already ran have added their items.
                failureMessage = string.Format(string.Format(EvoPdf.ViewerPreferences.DecryptString("", 19), exception.Message));
                failed = true;
                NativeMethods.CloseHandle(outputReadHandle);
                outputReadHandle = System.IntPtr.Zero;

                //force the exit of the child process
                if (process != null)
                {
                    try
                    {
                        process.Kill();
                    }
                    catch { }
                    try
                    {
                        process.Close();
                    }
                    catch { }
                    process = null;
                }
                return;
            }
            finally
            {
                if (nativeBuffer != System.IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(nativeBuffer);
                    nativeBuffer = System.IntPtr.Zero;
                }
            }
        }

        /// <summary>
        /// Reads the resource entries that follow the content when GetPageSetup() is zero. First
        /// comes an int count. Each entry then has a PageLayoutStruct header, a UTF-8 name, the
        /// content bytes and a RecordSource structure, with the three sizes taken from header.ᜀ,
        /// header.ᜁ and header.ᜂ. Each entry becomes a ResourceEntry stored under its name.
        /// </summary>
        private void ReadResourceEntries()
        {
            //retrieve the number of entries
            int count = 0;
            try
            {
                uint countSize = (uint)Marshal.SizeOf(typeof(int));
                nativeBuffer = Marshal.AllocHGlobal((int)countSize);
                //read from the child process
                ReadFromPipe(outputReadHandle, nativeBuffer, countSize, job.ᜃ());

                // A zero or negative count skips the loop and leaves entries empty.
                count = Marshal.ReadInt32(nativeBuffer);
            }
            catch (Exception exception)
            {
                failureMessage = string.Format(EvoPdf.ViewerPreferences.DecryptString("", 15), exception.Message);
                failed = true;
                NativeMethods.CloseHandle(outputReadHandle);
                outputReadHandle = System.IntPtr.Zero;

                //force the exit of the child process
                if (process != null)
                {
                    try
                    {
                        process.Kill();
                    }
                    catch { }
                    try
                    {
                        process.Close();
                    }
                    catch { }
                    process = null;
                }
                return;
            }
            finally
            {
                if (nativeBuffer != System.IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(nativeBuffer);
                    nativeBuffer = System.IntPtr.Zero;
                }
            }

            for (int i = 0; i < count; i++)
            {
                //retrieve the header of the entry
                uint headerSize = (uint)Marshal.SizeOf(typeof(PageLayoutStruct));
                PageLayoutStruct header = new PageLayoutStruct();
                nativeBuffer = System.IntPtr.Zero;
                try
                {
                    nativeBuffer = Marshal.AllocHGlobal((int)headerSize);
                    //read from the child process
                    ReadFromPipe(outputReadHandle, nativeBuffer, headerSize, job.ᜃ());

                    // The header decides how many bytes the next three reads take, so a failed
                    // header read ends the stage; there is no way to find the next entry.
                    header = ConversionSettings.ReadPageLayout(nativeBuffer);
                }
                catch (Exception exception)
                {
                    failureMessage = string.Format(EvoPdf.ViewerPreferences.DecryptString("", 15), exception.Message);
                    failed = true;
                    NativeMethods.CloseHandle(outputReadHandle);
                    outputReadHandle = System.IntPtr.Zero;

                    //force the exit of the child process
                    if (process != null)
                    {
                        try
                        {
                            process.Kill();
                        }
                        catch { }
                        try
                        {
                            process.Close();
                        }
                        catch { }
                        process = null;
                    }
                    return;
                }
                finally
                {
                    if (nativeBuffer != System.IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(nativeBuffer);
                        nativeBuffer = System.IntPtr.Zero;
                    }
                }

                //retrieve the name of the entry
                uint nameSize = (uint)header.ᜀ;
                string name = null;
                nativeBuffer = System.IntPtr.Zero;
                try
                {
                    nativeBuffer = Marshal.AllocHGlobal((int)nameSize);
                    //read from the child process
                    ReadFromPipe(outputReadHandle, nativeBuffer, nameSize, job.ᜃ());
                    byte[] bytes = new byte[(int)nameSize];
                    Marshal.Copy(nativeBuffer, bytes, 0, (int)nameSize);
                    // The name is decoded from exactly nameSize bytes, with no terminator
                    // handling.
                    name = Encoding.UTF8.GetString(bytes);
                }
                catch (Exception exception)
                {
                    failureMessage = string.Format(EvoPdf.ViewerPreferences.DecryptString("", 15), exception.Message);
                    failed = true;
                    NativeMethods.CloseHandle(outputReadHandle);
                    outputReadHandle = System.IntPtr.Zero;

                    //force the exit of the child process
                    if (process != null)
                    {
                        try
                        {
                            process.Kill();
                        }
                        catch { }
                        try
                        {
                            process.Close();
                        }
                        catch { }
                        process = null;
                    }
                    return;
                }
                finally
                {
                    if (nativeBuffer != System.IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(nativeBuffer);
                        nativeBuffer = System.IntPtr.Zero;
                    }
                }

                //retrieve the content of the entry
                uint contentSize = (uint)header.ᜁ;
                MemoryStream memoryStream = null;
                try
                {
                    // The stream's capacity is set to the content size. The reader worker rewinds
                    // it after filling, so ResourceEntry sees the content from its start.
                    memoryStream = new MemoryStream((int)contentSize);
                    ReadFromPipe(outputReadHandle, memoryStream, contentSize, job.ᜃ());
                }
                catch (Exception exception)
                {
                    // On a failed content read the partly filled stream is disposed before the
                    // child is killed.
                    failureMessage = string.Format(EvoPdf.ViewerPreferences.DecryptString("", 15), exception.Message);
                    failed = true;
                    if (memoryStream != null)
                    {
                        memoryStream.Dispose();
                        memoryStream = null;
                    }
                    NativeMethods.CloseHandle(outputReadHandle);
                    outputReadHandle = System.IntPtr.Zero;
                    if (process != null)
                    {
                        try
                        {
                            process.Kill();
                        }
                        catch { }
                        try
                        {
                            process.Close();
                        }
                        catch { }
                        process = null;
                    }
                    return;
                }

                //retrieve the record of the entry
                RecordSource record = default(RecordSource);
                uint recordSize = (uint)header.ᜂ;
                nativeBuffer = System.IntPtr.Zero;
                try
                {
                    nativeBuffer = Marshal.AllocHGlobal((int)recordSize);
                    //read from the child process
                    ReadFromPipe(outputReadHandle, nativeBuffer, recordSize, job.ᜃ());
                    // recordSize decides how many bytes leave the pipe, while PtrToStructure reads
                    // only the size of RecordSource from the buffer.
                    record = (RecordSource)Marshal.PtrToStructure(nativeBuffer, typeof(RecordSource));
                }
                catch (Exception exception)
                {
                    failureMessage = string.Format(EvoPdf.ViewerPreferences.DecryptString("", 15), exception.Message);
                    failed = true;
                    NativeMethods.CloseHandle(outputReadHandle);
                    outputReadHandle = System.IntPtr.Zero;

                    //force the exit of the child process
                    if (process != null)
                    {
                        try
                        {
                            process.Kill();
                        }
                        catch { }
                        try
                        {
                            process.Close();
                        }
                        catch { }
                        process = null;
                    }
                    return;
                }
                finally
                {
                    if (nativeBuffer != System.IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(nativeBuffer);
                        nativeBuffer = System.IntPtr.Zero;
                    }
                }

                // The entry takes ownership of the content stream. Entries added before a later
                // failure stay in the table.
                ResourceEntry entry = new ResourceEntry(name, memoryStream, ResourceEntry.FromSource(record));
                entries[name] = entry;
            }
        }

        /// <summary>
        /// Reads content chunks until a chunk header has ᜃ nonzero. Each chunk begins with a
        /// TextInfoStruct header, from which the code takes width, height, contentLength and
        /// resultCode. Depending on GetPageSetup(), a kept chunk becomes a PageImage in resources
        /// or the content of outputBytes.
        /// </summary>
        private void ReadPdfDocument(ConversionSettings settings)
        {
            bool isLast = false;
            // pending counts chunks that were not dropped for a nonzero result code or zero
            // length, so it is zero until such a chunk has been seen, and only then is a bad chunk
            // fatal. Example: a good chunk leaves pending at 0; a following error chunk raises it
            // to 1 and drops it back to 0, so that chunk is skipped rather than fatal.
            int pending = -1;
            MemoryStream memoryStream = null;

            while (!isLast)
            {
                pending++;
                uint headerSize = (uint)Marshal.SizeOf(typeof(TextInfoStruct));
                TextInfoStruct header = new TextInfoStruct();
                nativeBuffer = System.IntPtr.Zero;
                try
                {
                    nativeBuffer = Marshal.AllocHGlobal((int)headerSize);
                    //read from the child process
                    ReadFromPipe(outputReadHandle, nativeBuffer, headerSize, job.ᜃ());

                    header = ConversionSettings.ReadTextInfo(nativeBuffer);
                }
                catch (Exception exception)
                {
                    failureMessage = string.Format(EvoPdf.ViewerPreferences.DecryptString("", 15), exception.Message);
                    failed = true;
                    NativeMethods.CloseHandle(outputReadHandle);
                    outputReadHandle = System.IntPtr.Zero;

                    //force the exit of the child process
                    if (process != null)
                    {
                        try
                        {
                            process.Kill();
                        }
                        catch { }
                        try
                        {
                            process.Close();
                        }
                        catch { }
                        process = null;
                    }
                    return;
                }
                finally
                {
                    if (nativeBuffer != System.IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(nativeBuffer);
                        nativeBuffer = System.IntPtr.Zero;
                    }
                }

                uint contentLength = header.ᜂ;
                int width = header.ᜀ;
                int height = header.ᜁ;
                // The chunk that has the flag set is still processed before the loop ends.
                isLast = header.ᜃ != 0;
                int resultCode = header.ᜄ;

                //the child process reported an error
                if (resultCode != 0)
                {
                    // An error on the first counted chunk fails the run with the text for that
                    // code. A later error only drops the chunk; no content is read from the pipe
                    // for it in either case.
                    if (pending == 0)
                    {
                        failureMessage = errorMessages[resultCode] as string;
                        failed = true;
                        return;
                    }
                    pending--;
                    continue;
                }

                // A zero-length chunk is dropped and not counted.
                if (contentLength == 0u)
                {
                    pending--;
                    continue;
                }

                //this is the case when it is an invalid response
                bool skip = false;
                // Zero width or height is fatal on the first counted chunk. Otherwise the chunk's
                // content is still read below, so the pipe stays in step, and is then discarded.
                if (width == 0 || height == 0)
                {
                    if (pending == 0)
                    {
                        failureMessage = errorMessages[11] as string;
                        failed = true;
                        NativeMethods.CloseHandle(outputReadHandle);
                        outputReadHandle = System.IntPtr.Zero;
                        if (process != null)
                        {
                            try
                            {
                                process.Kill();
                            }
                            catch { }
                            try
                            {
                                process.Close();
                            }
                            catch { }
                            process = null;
                        }
                        return;
                    }
                    skip = true;
                }

                memoryStream = null;
                try
                {
                    // MemoryStream capacity is an int, so a length above int.MaxValue is rejected
                    // before allocating.
                    if (header.ᜂ > 2147483647u)
                    {
                        throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 15));
                    }
                    memoryStream = new MemoryStream((int)header.ᜂ);
                    ReadFromPipe(outputReadHandle, memoryStream, contentLength, job.ᜃ());

                    if (skip)
                    {
                        memoryStream.Dispose();
                        memoryStream = null;
                        continue;
                    }

                    // For page setup 0 and ConversionKind.Image the content stays in the stream
                    // and becomes a PageImage; ConversionKind.Svg copies the bytes out instead.
                    if (settings.GetPageSetup() == 0 || settings.GetPageSetup() == ConversionKind.Image)
                    {
                        NumberCursor[] cursors = new NumberCursor[0];
                        // The number lists follow the content only when whitespace trimming is on
                        // and page setup is 0. Otherwise the page gets an empty cursor array.
                        if (job.ᜄ().GetTrimWhitespace() && settings.GetPageSetup() == 0)
                        {
                            //read the number of value lists
                            int listCount = 0;
                            try
                            {
                                try
                                {
                                    uint countSize = (uint)Marshal.SizeOf(typeof(int));
                                    nativeBuffer = Marshal.AllocHGlobal((int)countSize);
                                    //read from the child process
                                    ReadFromPipe(outputReadHandle, nativeBuffer, countSize, job.ᜃ());

                                    listCount = Marshal.ReadInt32(nativeBuffer);
                                }
                                catch
                                {
                                    throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 15));
                                }
                            }
                            finally
                            {
                                if (nativeBuffer != System.IntPtr.Zero)
                                {
                                    Marshal.FreeHGlobal(nativeBuffer);
                                    nativeBuffer = System.IntPtr.Zero;
                                }
                            }

                            // Every list starts with an empty cursor, so lists of length zero
                            // still have one.
                            cursors = new NumberCursor[listCount];
                            for (int i = 0; i < listCount; i++)
                            {
                                cursors[i] = new NumberCursor(new double[0]);
                            }

                            if (listCount > 0)
                            {
                                //read the lengths of the value lists
                                int[] lengths = new int[listCount];
                                try
                                {
                                    try
                                    {
                                        // The lengths arrive as listCount ints, followed by all
                                        // values as one run of doubles.
                                        uint lengthsSize = (uint)(listCount * Marshal.SizeOf(typeof(int)));
                                        nativeBuffer = Marshal.AllocHGlobal((int)lengthsSize);
                                        //read from the child process
                                        ReadFromPipe(outputReadHandle, nativeBuffer, lengthsSize, job.ᜃ());

                                        Marshal.Copy(nativeBuffer, lengths, 0, listCount);
                                    }
                                    catch
                                    {
                                        throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 15));
                                    }
                                }
                                finally
                                {
                                    if (nativeBuffer != System.IntPtr.Zero)
                                    {
                                        Marshal.FreeHGlobal(nativeBuffer);
                                        nativeBuffer = System.IntPtr.Zero;
                                    }
                                }

                                int total = 0;
                                for (int j = 0; j < listCount; j++)
                                {
                                    total += lengths[j];
                                }

                                if (total > 0)
                                {
                                    //read the values
                                    try
                                    {
                                        try
                                        {
                                            uint valuesSize = (uint)(total * Marshal.SizeOf(typeof(double)));
                                            nativeBuffer = Marshal.AllocHGlobal((int)valuesSize);
                                            //read from the child process
                                            ReadFromPipe(outputReadHandle, nativeBuffer, valuesSize, job.ᜃ());

                                            System.IntPtr ptr = nativeBuffer;
                                            // Example: lengths 3 and 1 give a total of 4 doubles,
                                            // 32 bytes. List 0 receives values 0 to 2, ptr moves
                                            // on by 24 bytes, and list 1 receives value 3.
                                            for (int j = 0; j < listCount; j++)
                                            {
                                                int valueCount = lengths[j];
                                                double[] values = new double[valueCount];
                                                if (valueCount > 0)
                                                {
                                                    Marshal.Copy(ptr, values, 0, valueCount);
                                                }
                                                cursors[j] = new NumberCursor(values);
                                                ptr = new System.IntPtr(ptr.ToInt64() + valueCount * Marshal.SizeOf(typeof(double)));
                                            }
                                        }
                                        catch
                                        {
                                            throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 15));
                                        }
                                    }
                                    finally
                                    {
                                        if (nativeBuffer != System.IntPtr.Zero)
                                        {
                                            Marshal.FreeHGlobal(nativeBuffer);
                                            nativeBuffer = System.IntPtr.Zero;
                                        }
                                    }
                                }
                            }
                        }
                        // The PageImage takes ownership of the stream; pages are added to
                        // resources in chunk order.
                        resources.Add(new PageImage(memoryStream, width, height, new ItemCursor(cursors)));
                    }
                    else if (settings.GetPageSetup() == ConversionKind.Svg)
                    {
                        // GetBuffer returns the stream's internal array, which the constructor
                        // sized to contentLength, so its first contentLength bytes are the chunk.
                        // A later SVG chunk replaces outputBytes.
                        outputBytes = new byte[(int)contentLength];
                        Array.Copy(memoryStream.GetBuffer(), outputBytes, (long)contentLength);
                        memoryStream.Dispose();
                        memoryStream = null;
                    }
                }
                catch (Exception exception)
                {
                    // Every failure in this chunk's processing, including those in the number list
                    // reads, ends up here. The stream is disposed and the child is killed.
                    failureMessage = string.Format(string.Format(EvoPdf.ViewerPreferences.DecryptString("", 15), exception.Message));
                    failed = true;
                    if (memoryStream != null)
                    {
                        memoryStream.Dispose();
                        memoryStream = null;
                    }
                    NativeMethods.CloseHandle(outputReadHandle);
                    outputReadHandle = System.IntPtr.Zero;

                    //force the exit of the child process
                    if (process != null)
                    {
                        try
                        {
                            process.Kill();
                        }
                        catch { }
                        try
                        {
                            process.Close();
                        }
                        catch { }
                        process = null;
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Runs PipeReader.Pump on a new thread and waits up to timeout milliseconds. The calling
        /// thread, not the worker, throws on a timeout or a failed read. Join takes an int, so a
        /// uint timeout of 4294967295 becomes -1, which Join treats as waiting forever.
        /// </summary>
        private void ReadFromPipe(IntPtr pipeHandle, IntPtr destination, uint length, uint timeout)
        {
            ProcessLauncher.PipeReader worker = new ProcessLauncher.PipeReader(pipeHandle, destination, length);
            Thread thread = new Thread(worker.Pump);
            thread.Start();

            //wait for the thread to exit
            if (!thread.Join((int)timeout))
            {
                //terminate the thread
                try
                {
                    // Abort is attempted on the timed-out worker, and any exception from Abort
                    // itself is ignored before the timeout error is thrown.
                    thread.Abort();
                }
                catch { }
                //throw the error
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 4));
            }

            // Finished returns the worker's failure flag, so true means the read failed and Error
            // holds the reason.
            if (worker.Finished())
            {
                throw new Exception(string.Format(EvoPdf.ViewerPreferences.DecryptString("", 4), worker.Error()));
            }
        }

        /// <summary>
        /// Works like the pointer overload but fills stream, which the worker rewinds to position 0
        /// after a complete read.
        /// </summary>
        private void ReadFromPipe(IntPtr pipeHandle, System.IO.MemoryStream stream, uint length, uint timeout)
        {
            ProcessLauncher.PipeReader worker = new ProcessLauncher.PipeReader(pipeHandle, stream, length);
            Thread thread = new Thread(worker.Pump);
            thread.Start();
            //wait for the thread to exit
            if (!thread.Join((int)timeout))
            {
                //terminate the thread
                try
                {
                    thread.Abort();
                }
                catch { }
                //throw the error
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 6));
            }

            if (worker.Finished())
            {
                throw new Exception(string.Format(EvoPdf.ViewerPreferences.DecryptString("", 6), worker.Error()));
            }
        }

        /// <summary>
        /// Uses the same thread-and-timeout pattern as ReadFromPipe, here for sending the settings.
        /// </summary>
        private void WriteToPipe(IntPtr pipeHandle, IntPtr source, uint length, uint timeout)
        {
            ProcessLauncher.PipeWriter worker = new ProcessLauncher.PipeWriter(pipeHandle, source, length);
            Thread thread = new Thread(worker.Pump);
            thread.Start();
            //wait for the thread to exit
            if (!thread.Join((int)timeout))
            {
                //terminate the thread
                try
                {
                    thread.Abort();
                }
                catch { }
                //throw the error
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 17));
            }

            if (worker.Finished())
            {
                throw new Exception(string.Format(EvoPdf.ViewerPreferences.DecryptString("", 17), worker.Error()));
            }
        }

        /// <summary>
        /// Valid after Execute returns; once true, the result accessors hold partial or no data.
        /// </summary>
        public bool HasFailed()
        {
            return failed;
        }

        public string FailureMessage()
        {
            return failureMessage;
        }

        /// <summary>
        /// Holds PageImage items in chunk order. After a failure caught in Execute, every slot is
        /// null.
        /// </summary>
        public ArrayList Resources()
        {
            return resources;
        }

        /// <summary>
        /// Emptied when Execute catches an exception; otherwise it holds whatever
        /// ReadResourceEntries stored.
        /// </summary>
        public Hashtable Entries()
        {
            return entries;
        }

        /// <summary>
        /// Null unless an SVG chunk was read.
        /// </summary>
        public byte[] OutputBytes()
        {
            return outputBytes;
        }

        /// <summary>
        /// Returns the assembler from ReadLayoutData, or null when that stage did not run or failed
        /// on its header.
        /// </summary>
        public DocumentAssembler StructWriter()
        {
            return assembler;
        }

        //used to read from the pipe on a worker thread
        private class PipeReader
        {
            /// <summary>
            /// Pointer mode: bytes go straight into an unmanaged buffer owned by the caller.
            /// </summary>
            public PipeReader(IntPtr pipeHandle, IntPtr destination, uint length)
            {
                this.pipeHandle = pipeHandle;
                this.destination = destination;
                this.length = length;
            }

            /// <summary>
            /// Stream mode: bytes are appended to stream through a temporary chunk buffer.
            /// </summary>
            public PipeReader(IntPtr pipeHandle, MemoryStream stream, uint length)
            {
                this.pipeHandle = pipeHandle;
                this.stream = stream;
                this.length = length;
            }

            /// <summary>
            /// Reads exactly length bytes, or records a failure in failed and error. The choice
            /// between the two modes depends only on whether stream was set by the constructor.
            /// </summary>
            public void Pump()
            {
                uint totalRead = 0u;
                uint bytesRead = 0u;
                uint chunkSize;

                if (stream == null)
                {
                    while (totalRead < length)
                    {
                        // Each ReadFile asks for at most 8,388,608 bytes. For a length of
                        // 20,000,000 with full reads, the requests are 8,388,608, 8,388,608 and
                        // 3,222,784 bytes.
                        if (length - totalRead >= 8388608u)
                        {
                            chunkSize = 8388608u;
                        }
                        else chunkSize = length - totalRead;

                        // Writes at the offset reached so far. A pipe read can return fewer bytes
                        // than asked, so the loop continues until totalRead reaches length.
                        if (NativeMethods.ReadFile(pipeHandle, new System.IntPtr(destination.ToInt64() + (int)totalRead), chunkSize, out bytesRead, System.IntPtr.Zero) == 0)
                        {
                            failed = true;
                            this.error = string.Format(EvoPdf.ViewerPreferences.DecryptString("", 0), NativeMethods.GetLastError());
                            return;
                        }
                        // A successful read of zero bytes counts as a failure, since the loop
                        // could not advance otherwise.
                        if (bytesRead == 0u)
                        {
                            failed = true;
                            this.error = EvoPdf.ViewerPreferences.DecryptString("", 0);
                            return;
                        }
                        totalRead = totalRead + bytesRead;
                    }
                    return;
                }

                byte[] array = null;
                IntPtr chunkBuffer = System.IntPtr.Zero;
                try
                {
                    // One unmanaged chunk buffer and one managed array of the same size are reused
                    // for every read, and each read is copied into the stream.
                    chunkBuffer = Marshal.AllocHGlobal(8388608);
                    array = new byte[8388608];
                    while (totalRead < length)
                    {
                        if (length - totalRead >= 8388608u)
                        {
                            chunkSize = 8388608u;
                        }
                        else chunkSize = length - totalRead;

                        if (NativeMethods.ReadFile(pipeHandle, chunkBuffer, chunkSize, out bytesRead, System.IntPtr.Zero) == 0)
                        {
                            failed = true;
                            this.error = string.Format(EvoPdf.ViewerPreferences.DecryptString("", 0), NativeMethods.GetLastError());
                            return;
                        }
                        if (bytesRead == 0u)
                        {
                            failed = true;
                            this.error = EvoPdf.ViewerPreferences.DecryptString("", 0);
                            return;
                        }
                        Marshal.Copy(chunkBuffer, array, 0, (int)bytesRead);
                        stream.Write(array, 0, (int)bytesRead);
                        totalRead = totalRead + bytesRead;
                    }
                    // Rewinding lets the consumer read the stream from its start.
                    stream.Position = 0L;
                }
                catch (Exception exception)
                {
                    // Exceptions, for example from the stream write, become the failure flag and
                    // message, which reach the joining thread through Finished and Error.
                    failed = true;
                    this.error = string.Format(EvoPdf.ViewerPreferences.DecryptString("", 0), exception.Message);
                    return;
                }
                finally
                {
                    if (chunkBuffer != System.IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(chunkBuffer);
                        chunkBuffer = System.IntPtr.Zero;
                    }
                    array = null;
                }
            }

            public bool Finished()
            {
                return failed;
            }
            public string Error()
            {
                return this.error;
            }
            private IntPtr pipeHandle = System.IntPtr.Zero;

            private MemoryStream stream;
            private uint length;
            private IntPtr destination = System.IntPtr.Zero;

            /// <summary>
            /// Written by the worker thread and read by the caller only after Join has returned.
            /// </summary>
            private bool failed;
            private string error;
        }

        //used to write to the pipe on a worker thread
        private class PipeWriter
        {
            public PipeWriter(IntPtr pipeHandle, IntPtr source, uint length)
            {
                this.pipeHandle = pipeHandle;
                this.source = source;
                this.length = length;
            }

            /// <summary>
            /// Writes length bytes from source in chunks of at most 8,388,608 bytes. It advances by
            /// the count WriteFile reports, so a partial write continues from where it stopped.
            /// </summary>
            public void Pump()
            {
                uint totalWritten = 0u;
                uint bytesWritten = 0u;
                while (totalWritten < length)
                {
                    uint chunkSize;
                    if (length - totalWritten >= 8388608u)
                    {
                        chunkSize = 8388608u;
                    }
                    else chunkSize = length - totalWritten;

                    //send bytes to pdf converter child
                    if (NativeMethods.WriteFile(this.pipeHandle, new System.IntPtr(source.ToInt64() + totalWritten), chunkSize, out bytesWritten, System.IntPtr.Zero) == 0)
                    {
                        // The failure flag is set before the error text; the caller reads both
                        // only after Join returns.
                        failed = true;
                        uint dword = NativeMethods.GetLastError();
                        error = string.Format(EvoPdf.ViewerPreferences.DecryptString("", 17), dword);
                        return;
                    }
                    totalWritten = totalWritten + bytesWritten;
                }
            }

            public bool Finished()
            {
                return failed;
            }
            public string Error()
            {
                return error;
            }

            private IntPtr pipeHandle = System.IntPtr.Zero;

            private uint length;
            private IntPtr source = System.IntPtr.Zero;
            private bool failed;
            private string error;
        }
    }
}
