/*
 * Tests a HID keyboard: it reads encoded input reports on a background thread, shows per-key
 * sensor values and press state, and records samples to .xls files. MyThreadMethod queues
 * overlapped reads, XOR-decodes each report into GlobalItputBuffer and posts message 0x465 to
 * MainHandle. WndProc hands that message to OnMyCUSTOM on the UI thread, which runs GetSensor or
 * fills the parameter controls and then clears reportPending so the reader may go on. Commands go
 * out through WriteData, which builds hidOutputReport, encodes it with the same key and waits for
 * the write. Samples are gathered by SaveSensortoList at the pace of timer3 or timer4 and written
 * by SaveDataToExcel, and savecount is kept between runs in CurrentFile.txt.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;

using System.Threading;

namespace GenericHid
{
public partial class FrmMain : Form
{
    /// <summary>
    /// Runs on the reader thread until endthread is set. It reuses one event, one overlapped block
    /// and one unmanaged input buffer for every read.
    /// </summary>
    public void MyThreadMethod(object FormHandle)
    {
        // Local Variables
        // Auto-reset event with no initial signal, so each ReadFile completion wakes exactly one
        // wait. It is reused across every iteration of the loop.
        IntPtr hEventObject = IntPtr.Zero; // Created by CreateEvent.

        // Filled once and copied to unmanaged memory below. The native calls then use only that
        // copy, so later changes to this struct would not reach them.
        System.Threading.NativeOverlapped HidOverlapped = new System.Threading.NativeOverlapped();

        // Set by GetOverlappedResult and used as the length of both copies out of the unmanaged
        // buffer.
        int numberOfBytesRead = 0; // Number of bytes returned by ReadFile 
        IntPtr ptrHIDOverlapped = IntPtr.Zero; // Points to an instance of HIDOverlapped format.
        // Compared against Hid.WAIT_OBJECT_0 and Hid.WAIT_TIMEOUT; any other value goes to the
        // default branch.
        int WaitResult = 0;
        int ctr;

        // Local declarations 
        byte[] InputReport = null;

        // If setup or the loop throws, control goes to the empty catch at the end and the thread
        // simply exits.
        try
        {

            // Set up the structures, objects for file access calls.
            InputReport = new byte[MyHid.Capabilities.InputReportByteLength];

            // Create the event object that will be used to signal
            // that ReadFile has completed result.
            // The ReadFile will be done asynchronously i.e. in overlapped mode.
            hEventObject = FileIO.CreateEvent(IntPtr.Zero, false, false, "");

            // Assign members of the Overlapped structure.
            HidOverlapped.OffsetLow = 0;
            // Zero offsets; the event handle set next is what WaitForSingleObject watches for
            // completion.
            HidOverlapped.OffsetHigh = 0;
            HidOverlapped.EventHandle = hEventObject;

            // allocate unmanaged memory for the Input buffer and the Overlapped structure.
            IntPtr ptrHIDInputReport = Marshal.AllocHGlobal(InputReport.Length);
            ptrHIDOverlapped = Marshal.AllocHGlobal(Marshal.SizeOf(HidOverlapped));
            // The last argument is false because the block was just allocated and holds no earlier
            // structure to release.
            Marshal.StructureToPtr(HidOverlapped, ptrHIDOverlapped, false);

            // Shutdown and txtProductID_TextChanged set endthread to stop the loop, and the loop
            // sets it itself when the handle is gone.
            while (!endthread) 
            {
                // ReferenceEquals tests for null without going through any overloaded equality
                // operator on the handle type.
                if (!object.ReferenceEquals(hidHandle, null) && !hidHandle.IsInvalid)
                {
                    // The return value is not used. Completion is found only through the event
                    // signalled via the overlapped block.
                    FileIO.ReadFile(hidHandle, ptrHIDInputReport, InputReport.Length, ref numberOfBytesRead, ptrHIDOverlapped);

                    // The 200 ms limit means endthread is checked again at least that often while
                    // no report arrives.
                    WaitResult = FileIO.WaitForSingleObject(hEventObject, 200);
                    switch (WaitResult)
                    {
                        // The event fired, so the read is finished. GetOverlappedResult is called
                        // with wait=false only to get the byte count.
                        case Hid.WAIT_OBJECT_0:

                            FileIO.GetOverlappedResult(hidHandle, ptrHIDOverlapped, ref numberOfBytesRead, false);
                            // The local copy is filled as well as the shared buffer, but only
                            // GlobalItputBuffer is read by the other methods.
                            Marshal.Copy(ptrHIDInputReport, InputReport, 0, numberOfBytesRead);

                            Marshal.Copy(ptrHIDInputReport, GlobalItputBuffer, 0, numberOfBytesRead);
                            // Decodes bytes 1 to 63 of GlobalItputBuffer in place, so every check
                            // below sees the decoded command and data.
                            unencrypt_packet();

                            // Byte 1 is the command echoed by the device. 1 is the identity reply,
                            // 3 the sensor reply and 5 the parameters; these match the commands
                            // sent by WriteData.
                            if (GlobalItputBuffer[1] == 1)
                            {
                                // Takes the eight ID bytes at report offsets 2 to 9. WriteData
                                // later echoes them back at the same offsets through
                                // mfg_sign_fill.
                                for (ctr = 0; ctr <= 7; ctr++)
                                {
                                    Keyboard_ID[ctr] = GlobalItputBuffer[ctr + 2];
                                }

                                // The reply counts as valid when byte 10 equals the byte-wrapped
                                // sum of the eight ID bytes.
                                if (check_mfg_sign() == 1)
                                {//Manufacturer sign ok
                                    // Posted rather than sent, so this thread does not wait for
                                    // the UI thread. The 20 ms pause follows before the flag is
                                    // raised.
                                    FileIO.PostMessage(MainHandle, 0x465, 0x1, 0);
                                    Thread.Sleep(20);
                                    // From now on WriteData adds the ID bytes to every command
                                    // except the identity request.
                                    mfg_sign_flag = 1;

                                }
                                else//Manufacturer sign ng
                                {
                                    // A failed check clears the flag, so later commands go out
                                    // without the ID bytes.
                                    mfg_sign_flag = 0;
                                }
                            }
                            else if (GlobalItputBuffer[1] == 3 || GlobalItputBuffer[1] == 5)
                            {
                                // WParam 6 makes the UI thread run GetSensor, and WParam 5 fills the
                                // parameters. Both read GlobalItputBuffer at that later time, so
                                // the next report is read only once OnMyCUSTOM has run.
                                reportPending = true;
                                FileIO.PostMessage(MainHandle, 0x465, GlobalItputBuffer[1] == 3 ? 0x6 : 0x5, 0);
                                // The endthread test keeps this wait from blocking Shutdown's
                                // Join, because the UI thread may be inside Join and unable to run
                                // OnMyCUSTOM.
                                while (reportPending && !endthread)
                                {
                                    Thread.Sleep(1);
                                }
                            }
                            break;
                        // No report within 200 ms. The pending read is cancelled so the next pass
                        // can queue a fresh ReadFile on the same buffer and overlapped block.
                        case Hid.WAIT_TIMEOUT:

                            // CancelIo is skipped once the handle has been closed.
                            if (!hidHandle.IsClosed)
                            {
                                FileIO.CancelIo(hidHandle);
                            }

                            break;
                        // Any other wait result, such as a failed wait, is handled the same way as
                        // a timeout.
                        default:
                            if (!hidHandle.IsClosed)
                            {
                                FileIO.CancelIo(hidHandle);
                            }
                            break;
                    }
                }
                else
                {
                    // With no usable handle the loop ends. Other code such as WriteData and
                    // timer2_Tick reads endthread as "no device".
                    endthread = true;
                }
            }



        }

        catch (Exception)
        {
        }

    }
    /// <summary>
    /// Handler for the custom 0x465 message. It dispatches on WParam: 6 (sensor report ready) and
    /// 5 (parameters ready). Exceptions are swallowed so that WndProc keeps running.
    /// </summary>
    internal void OnMyCUSTOM(Message m)
    {

        // Swallowing the exception here still lets reportPending be cleared below, so the reader
        // thread is released even if the update fails.
        try
        {
            // The LParam codes 100 and 101 are handled in WndProc before this call; only the
            // WParam is looked at here.
            switch (m.WParam.ToInt32())
            {
                case 6:
                    GetSensor();
                    break;
                case 5:
                    // NumericUpDown.Value throws when a byte lies outside the control's Minimum to
                    // Maximum; the catch below absorbs that and the value stays unchanged.
                    UpNum.Value = GlobalItputBuffer[2];
                    DownNum.Value = GlobalItputBuffer[3];
                    break;
            }
        }
        catch(Exception )
        {

        }
        // Runs for every 0x465 message, whatever the WParam, and releases the reader's wait loop.
        reportPending = false;

    }
    /// <summary>
    /// Puts a into the upper 16 bits and b into the lower 16. For example, a=1 and b=2 give
    /// 0x00010002 = 65538. Convert.ToUInt16 throws for values outside 0 to 65535.
    /// </summary>
    private int MAKELONG(int a, int b)
    {
        ushort high = System.Convert.ToUInt16(a);
        ushort low = System.Convert.ToUInt16(b);
        return high << 16 | low;

    }
    private void frmMain_Load(System.Object eventSender, System.EventArgs eventArgs)
    {
        try
        {
            // FrmMy is set before Startup so it already refers to this form while Startup runs.
            FrmMy = this; 

            Startup();

            groupTest.Location = new System.Drawing.Point(200, 33);
            labResult.Location = new System.Drawing.Point(360, 33);

            preIndex = 0;
            preValue = 0;
            Common.InitXlsKeyname();

            // Keeps each key's button and label positions as "text:x,y" strings. For example, a
            // button "Esc" at (10,20) gives "Esc:10,20", and its label's position is stored under
            // the same button text.
            for (int ctr = 0; ctr < KeysNum; ctr++)
            {
                KeyLocation.Add(keybtn[ctr].Text + ":" + keybtn[ctr].Location.X + "," + keybtn[ctr].Location.Y);
                LabLocation.Add(keybtn[ctr].Text + ":" + keylab[ctr].Location.X + "," + keylab[ctr].Location.Y);
            }

            // Clears the per-key okkey state before any report is handled.
            for (int ctr = 0; ctr < KeysNum; ctr++)
            {
                okkey[ctr] = 0;

            }
        }
        catch (Exception )
        {
            // The rethrow keeps the original stack trace.
            throw;
        }

    }

    //Initializes the form.
    //***
    private void Startup()
    {
        try
        {
            // The key data, buttons and labels must exist before the KeysNum loops below and in
            // frmMain_Load index keybtn and keylab.
            InitKeyData();
            InitKeysbtn();
            InitKeyslab();

            // The handle is taken here on the UI thread. The reader thread only ever posts to this
            // stored value.
            MainHandle = Handle;
            //Fill in initial values for VID and PID
            //***
            txtVendorID.Text ="24ae";
            txtProductID.Text = "4021";

            for (int i = 0; i < KeysNum; i++)
            {
                sensor[i] = 0;
            }

            // The XML is created from the text-box values and then read back, so the IDs below
            // come from the file.
            Date_BootTriger_Dir = _common.BootTrigerini + "BootTriger.xml";
            _xml.CreateDataBaseXML(Date_BootTriger_Dir, "1", "1", txtVendorID.Text, txtProductID.Text, "PRODUCT");
            _xml.ReadDataBase(Date_BootTriger_Dir);

            // Parsed as hex without a prefix. For example, "1a2b" becomes 0x1A2B = 6699. A bad
            // value throws, and the empty catch then skips FindTheHid and LoadFileName.
            VID_Data = int.Parse(_xml.VID_XData,System.Globalization.NumberStyles.AllowHexSpecifier);
            PID_Data = int.Parse(_xml.PID_XData,System.Globalization.NumberStyles.AllowHexSpecifier);
            MI_Data = _xml.MI_XData;
            COL_Data = _xml.COL_XData;
            // Convert.ToInt16 throws on text that is not a number or lies outside -32768 to 32767.
            CurMinData = Convert.ToInt16(_xml.Curmindata);
            CurMaxData = Convert.ToInt16(_xml.Curmaxdata);
            CurMyData = Convert.ToInt16(_xml.Curmydata);

            // With no keyboard, timer2 waits for it, triggers it and closes the window.
            if (!FindTheHid())
            {
                timer2.Enabled = true;
            }
            // Restores savecount so file numbering goes on from the last run.
            LoadFileName();
        }
        catch (Exception )
        {

        }

    }

    //Intercepts the Windows WM_DEVICECHANGE message to determine when a device is attached or removed,
    //then calls OnDeviceChange to take action.
    //***
    protected override void WndProc(ref Message m)
    {
        try
        {
            // Device arrival and removal go to OnDeviceChange. The message still reaches
            // base.WndProc below.
            if(m.Msg==Hid.WM_DEVICECHANGE)
            {
                OnDeviceChange(m);  
            }

            // 0x465 carries two kinds of codes: LParam 100 and 101 are handled here, and WParam
            // codes go to OnMyCUSTOM.
            if (m.Msg == 0x465)
            { 
                // LParam 100 stops the reader thread and closes handles through Shutdown, closes
                // the form, then ends the process at once with Kill.
                if (m.LParam.ToInt32() == 100)
                {
                    Shutdown();
                    Close();
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                }
                // LParam 101 restores the window, shows it in the taskbar and activates it.
                if (m.LParam.ToInt32() == 101)
                {
                    ShowInTaskbar = true;
                    WindowState = FormWindowState.Normal;
                    Visible = true;
                    BringToFront();

                    Activate();
                }


                OnMyCUSTOM(m);
            }

            // Let the base form do what it needs to do. This will call OnDeviceChanged
            base.WndProc(ref m);    
        }
        catch(Exception )
        {

        }
    }

    /// <summary>
    /// Shutdown runs before SaveFileName so the reader has stopped before the counter file is
    /// written.
    /// </summary>
    private void frmMain_Closed(System.Object eventSender, System.EventArgs eventArgs)
    {
        try
        {
            Shutdown();
            SaveFileName();
        }
        catch (Exception )
        {
            throw;
        }
    }

    //Does a 'soft' shutdown on closing the application. Closes device HANDLEs.
    //***
    private void Shutdown()
    {
        try
        {
            try
            {

                // endthread is raised before Join. The reader notices it within one 200 ms wait,
                // or at once in its reportPending loop, so the Join ends.
                if (!object.ReferenceEquals(myThread, null))
                {
                    if (myThread.IsAlive)
                    {
                        endthread = true;
                        myThread.Join(); // Wait for the thread to terminate.
                    }
                }
            }

            catch (Exception )
            { }

            // Handles are closed only after the reader has stopped, so no ReadFile is left running
            // on a closed handle.
            if (!object.ReferenceEquals(hidHandle, null))
            {
                if (!hidHandle.IsInvalid)
                {
                    hidHandle.Close();
                }
            }

            if (!object.ReferenceEquals(readHandle, null))
            {
                if (!readHandle.IsInvalid)
                {
                    readHandle.Close();
                }
            }

            if (!object.ReferenceEquals(writeHandle, null))
            {
                if (!writeHandle.IsInvalid)
                {
                    writeHandle.Close();
                }
            }

            //Stop receiving notifications about device changes.
            //***
            if (myDeviceDetected)
            {
                // Unregisters only when a device was detected, since deviceNotificationHandle is
                // tied to that.
                MyDeviceManagement.StopReceivingDeviceNotifications(deviceNotificationHandle);
            }
        }
        catch (Exception )
        { }

    }

    //Retrieves the number of input buffers.
    //***
    private void GetInputReportBufferSize()
    {
        int numberOfInputBuffers = 0;
        try
        {
            MyHid.GetNumberOfInputBuffers(hidHandle, ref numberOfInputBuffers);
        }
        catch (Exception )
        {
            throw;
        }
    }
    //Check the list for a particular pair of VID/PID values.
    //***
    //***
    private bool GetVendorAndProductIDCompare(int myVendorID, int myProductID)
    {
        try
        {
            // Linear search over IntVidPid; returns true at the first entry whose vid and pid both
            // match. A cast failure makes the result false.
            foreach (Object IntVidPidObject in IntVidPid)
            {
                intvp IntVidPidStructure = (intvp)IntVidPidObject;
                if ((IntVidPidStructure.vid == myVendorID) && (IntVidPidStructure.pid == myProductID))
                { return true; }
            }
            return false;
        }
        catch (Exception )
        { return false; }

    }
    //Gets VID/PID values from the text boxes where the user enters them and copies them to variables.
    //***
    //***
    private void GetVendorAndProductIDsFromTextBoxes(ref int myVendorID, ref int myProductID)
    {
        try
        {
            // Both boxes are read as hex. On a parse failure the ref values stay as passed in.
            myVendorID = int.Parse(txtVendorID.Text, System.Globalization.NumberStyles.AllowHexSpecifier);
            myProductID = int.Parse(txtProductID.Text, System.Globalization.NumberStyles.AllowHexSpecifier);
        }
        catch (Exception exceptionObject)
        {
            // The exception is reported only while isdisplay is 0, and isdisplay is then raised.
            // timer2_Tick sets it back to 0 once a device is detected.
            if (isdisplay == 0)
            {
                isdisplay++;
                DisplayException(Name, exceptionObject);
            }
        }
    }


    //Displays an exception's error message and the module and procedure that threw the exception.
    //***
    internal static void DisplayException(string moduleName, Exception e)
    {
        string Message = null;

        // The text goes only to the debugger output, so nothing is shown to the user.
        Message = "Exception: " + e.Message + "\r\n" + "Module: " + moduleName + "\r\n" + "Method: " + e.TargetSite.Name;
        System.Diagnostics.Debug.Write(Message);
    }

    /// <summary>
    /// Windows Forms needs a single-threaded apartment on the UI thread.
    /// </summary>
    [STAThread]
    internal static void Main()
    {
        // If another copy of this same exe is already running, its window is brought forward and
        // no new form is started.
        Process instance = RunningInstance();

        if (instance == null)
        {
            Application.Run(new FrmMain());
        }
        else
        {
            HandleRunningInstance(instance);
        }
    }


    public static Process RunningInstance()
    {
        try
        {
            // Processes with the same name are candidates; the current one is skipped by Id.
            Process current = Process.GetCurrentProcess();
            Process[] processes = Process.GetProcessesByName(current.ProcessName);

            //Loop through the running processes in with the same name
            foreach (Process process in processes)
            {
                //Ignore the current process
                if (process.Id != current.Id)
                {
                    //Make sure that the process is running from the exe file.
                    if (Assembly.GetExecutingAssembly().Location.Replace("/", "\\") == process.MainModule.FileName)
                    {
                        //Return the other process instance.
                        return process;
                    }
                }
            }

            //No other instance was found, return null.
            return null;
        }
        catch (Exception )
        {
            // A failure, for example when reading MainModule of a process that cannot be opened,
            // gives null, and a new instance then starts.
            return null;
        }
    }

    public static void HandleRunningInstance(Process instance)
    {
        // 1 is the Win32 ShowWindow code for showing a window normally, which also restores it
        // when minimized.
        FileIO.ShowWindowAsync(instance.MainWindowHandle, 1);
        FileIO.SetForegroundWindow(instance.MainWindowHandle);
    }


    /// <summary>
    /// Created on first access and the same form is returned after that.
    /// </summary>
    internal static FrmMain TransDefaultFormFrmMain
    {
        get
        {
            if (transDefaultFormFrmMain == null)
            {

                transDefaultFormFrmMain = new FrmMain();
            }
            return transDefaultFormFrmMain;
        }
    }

    /// <summary>
    /// Turns strings of the form "VVVV?PPPP" into intvp entries: chars 0 to 3 are the hex VID, char
    /// 4 is skipped and chars 5 to 8 are the hex PID. For example, "1a2b_3c4d" gives vid 6699 and
    /// pid 15437.
    /// </summary>
    private  ArrayList strToInt(ArrayList Data)
    {
        ArrayList myArrayList = new System.Collections.ArrayList();

        foreach (Object DataObject in Data)
        {
            intvp IntVidPidStructure = new intvp();
            try
            {
                string strData1 = (string)DataObject;
             
                string strData = strData1.Substring(0, 4);                   
                //vid 
                IntVidPidStructure.vid = Convert.ToInt32(strData, 16);

                strData = strData1.Substring(5, 4);
                //pid  
                IntVidPidStructure.pid = Convert.ToInt32(strData, 16);
                // Only entries that parsed in full are added. A short or non-hex string leaves no
                // entry.
                myArrayList.Add(IntVidPidStructure);

            }
            catch (Exception)
            {
                IntVidPidStructure.vid = 0;
                IntVidPidStructure.pid = 0;
            }
        }

        return myArrayList;
    }

    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
        return base.ProcessCmdKey(ref msg, keyData);
    }

    private bool REFind()
    {
        // Calls FindTheHid up to 30 times while endthread stays set. It returns true as soon as
        // endthread is false afterwards.
        int REdelaycount=30;
        while ((endthread)&&(REdelaycount!=0))
        {
            FindTheHid();
            REdelaycount--;

        }
        if (endthread)
        {
            return false;
        }
        else
        {
            return true;
        }
        
    }

    private bool BoolEndThread(int TimeCount)
    {
        // Below 72 it reports endthread. At 72 or more it always returns false. For example, 71
        // returns endthread and 72 returns false.
        if (TimeCount < 72)
        {
            return endthread;
        }
        else
            return false;
    }

    private void timer1_Tick(Object sender, EventArgs e)
    {
        // Counts down once per tick and stops the timer when the count reaches zero.
        TimeCount--;

        if (TimeCount == 0)
        {
            timer1.Enabled = false;
        }

    }

    private void timer2_Tick(Object sender, EventArgs e)
    {
        // While no device is open, each tick retries FindTheHid. After FindHidCount more ticks
        // without a device, the form closes.
        if (endthread)
        {
            FindTheHid();
            if((!myDeviceDetected))
            {
                
            }

            if (FindHidCount == 0)
            {
                Close();
            }
            else
            {
                FindHidCount--;
            }
        }
        else
        {
            // With a device open, it sends the identity request, waits 50 ms, sends the sensor
            // command, waits 40 ms and closes the form. Closing runs frmMain_Closed and so
            // Shutdown.
            WriteData(1);
            Thread.Sleep(50);
            WriteData(3);//sensor value
            Thread.Sleep(40);
            Close();

            if (myDeviceDetected)
            {
                // Lets GetVendorAndProductIDsFromTextBoxes report its next parse error again.
                isdisplay = 0;

            }
        }
    }

    private void txtProductID_TextChanged(System.Object sender, System.EventArgs e)
    {
        // Stops the reader loop at its next check, because the device chosen by the old ID no
        // longer applies.
        endthread = true;
        writeHandle = null;
    }



    public void mfg_sign_fill()
    {
        byte ctr;

        // Copies the eight ID bytes to output bytes 2 to 9, the same offsets they came from in the
        // identity reply.
        for (ctr = 0; ctr < 8; ctr++)
        {
            hidOutputReport[ctr + 2] = Keyboard_ID[ctr];
        }
    }



    public byte check_mfg_sign()
    {
        byte ctr;
        byte ckm = 0;

        // The byte sum wraps modulo 256 in the default unchecked context. For example, 200 + 100
        // with the rest zero gives 44.
        for (ctr = 0; ctr < 8; ctr++)
        {
            ckm += Keyboard_ID[ctr];
        }

        if (GlobalItputBuffer[10] == ckm)
        {
            return 1;
        }
        else return 0;

    }


    public void encrypt_packet(byte idx)
    {
        byte i;
        // The seed is the low 32 bits of the current tick count, so two calls within the same tick
        // produce the same padding.
        Random ran = new Random(unchecked((int)System.DateTime.Now.Ticks)); 

        // Byte 0 is never changed. Bytes 1 to 63 are XORed with key at the same index.
        for (i = 1; i < 64; i++)
        {
            // Bytes from idx on are replaced with random values 0 to 254 (the upper bound of Next
            // is exclusive) before the XOR. For example, idx 2 keeps byte 1, the command, and pads
            // from byte 2. With idx 0, byte 1 is padded too.
            if (i >= idx)
            {
                hidOutputReport[i] = System.Convert.ToByte(ran.Next(0, 255));
            }

            hidOutputReport[i] ^= key[i];                                  //Encrypt point to point
        }
    }


    public byte unencrypt_packet()
    {
        // XOR with the same key undoes encrypt_packet. Byte 0 stays as received. Every call
        // returns 1.
        for (byte i = 1; i < 64; i++)
        {
            GlobalItputBuffer[i] ^= key[i];                                  //unEncrypt point to point
        }
        return 1;

    }

    //Attempts to write an Output report to the device.
    //***
    public bool WriteData(int command)
    {
        // Local variables   

        hidOutputReport[0] = 0;

        // Stays false when no device is attached or the handle is invalid.
        bool WriteSuccess = false;
        byte bytenum = 0;

        // Auto-reset event for the overlapped write, closed at the end of the method.
        IntPtr hEventObject = IntPtr.Zero; // Created by CreateEvent.
        var HIDOverlapped = new System.Threading.NativeOverlapped();
        IntPtr ptrHIDOverlapped = IntPtr.Zero; // Points to an instance of HIDOverlapped format.

        // A second, manual-reset event that starts signalled; it is created and closed here but
        // never handed to WriteFile.
        var HidOverlapped = new Hid.OVERLAPPED() ;

        int numberOfBytesWritten = 0;

        //Make sure a device is attached
        if (!endthread )
        {
            // Local variables   
            byte[] OutputReport = null;
            // Buffer for reports sent over the control pipe.


            // Set up the structures and objects required for this routine.
            OutputReport = new byte[MyHid.Capabilities.OutputReportByteLength];


            // Create the event object that will be used 
            // to signal that OverlappedWrite has completed.
            hEventObject = FileIO.CreateEvent(IntPtr.Zero, false, false, "");

            // Assign members of the Overlapped structure.
            HIDOverlapped.OffsetLow = 0;
            HIDOverlapped.OffsetHigh = 0;
            HIDOverlapped.EventHandle = hEventObject;

            // Allocate memory pointed to by ptrHIDOverlapped.
            ptrHIDOverlapped = Marshal.AllocHGlobal(Marshal.SizeOf(HIDOverlapped));

            // Copy the contents of the OverLapped structure to unmanaged memory pointed to by ptrHIDOverlapped.
            Marshal.StructureToPtr(HIDOverlapped, ptrHIDOverlapped, false);


            HidOverlapped = new Hid.OVERLAPPED();

            HidOverlapped.hEvent = Hid.CreateEvent(IntPtr.Zero, true, true, "");

            hidOutputReport[0] = 0x04;

            // Byte 1 holds the command. A command not listed below keeps 1 with bytenum 0, so
            // encrypt_packet then pads every byte from 1 on.
            hidOutputReport[1] = 0x01;

            switch (command)
            {
                // bytenum is the first byte that encrypt_packet fills with random padding. Bytes
                // before it keep the command data.
                case 0x01:
                    hidOutputReport[1] = 0x01;
                    bytenum = 2;
                    break;
                case 3:
                    hidOutputReport[1] = 0x03;
                    bytenum = CAP_TEST_START;
                    break;
                case 4:
                    hidOutputReport[1] = 0x04;
                    bytenum = CAP_TEST_START;
                    break;
                case 5:
                    hidOutputReport[1] = 0x05;//setting
                    bytenum = CAP_TEST_SETTING_GET;
                    break;



            }



            // Once the signature check has passed, every command except the identity request
            // carries the ID bytes at 2 to 9.
            if ((hidOutputReport[1] != 0x01) && (mfg_sign_flag == 1))
            {
                mfg_sign_fill();
            }


            // Encoding comes last so it covers the command byte, the ID bytes and any data
            // SetOutData placed in bytes 10 to 12.
            encrypt_packet(bytenum);


            if (!(hidHandle.IsInvalid))
            {
                //Write a report to the device.
                WriteSuccess = FileIO.WriteFile(hidHandle, hidOutputReport, OutputReport.Length, ref numberOfBytesWritten, ptrHIDOverlapped);
                // The write must be over before its overlapped block is freed below.
                FileIO.GetOverlappedResult(hidHandle, ptrHIDOverlapped, ref numberOfBytesWritten, true);

                Hid.CloseHandle(HidOverlapped.hEvent);
            }
            // Freed only after the blocking GetOverlappedResult, so the native write has stopped
            // using the block.
            Marshal.FreeHGlobal(ptrHIDOverlapped);
            Hid.CloseHandle(hEventObject);

        }
        return WriteSuccess;
    }







    /// <summary>
    /// GetConfig goes as command 5. The others go as command 4, with the command in byte 10, after
    /// the keyboard ID, and its value in byte 11: mode for SetMode, UpNum for SetConfig, whose
    /// DownNum follows in byte 12.
    /// </summary>
    private bool SetOutData(string data)
    {
        if (data == GetConfig)
        {
            return WriteData(5);
        }
        // The command number is the one-based position of data in OutCommands. For example, the
        // second entry gives 2, and a string that is not found gives -1 + 1 = 0.
        hidOutputReport[10] = (byte)(Array.IndexOf(OutCommands, data) + 1);
        // The decimal to byte cast throws OverflowException when UpNum.Value or DownNum.Value is
        // outside 0 to 255.
        hidOutputReport[11] = (byte)(data == SetMode ? mode : UpNum.Value);
        hidOutputReport[12] = (byte)DownNum.Value;
        return WriteData(4);
    }

    private void FrmMain_MouseDown(System.Object sender, System.Windows.Forms.MouseEventArgs e)
    {
        // Starts dragging the window by its handle when the form is pressed.
        _common.MoveForm(MainHandle);
    }
    private void GetSensor()
    {
        byte temp = 0;
        // In a sensor reply, bytes 2 to 17 hold key indices and bytes 18 to 33 hold the matching
        // sensor values, so value i belongs to the key at i - 16. These 16 pairs make one report.
        if (GlobalItputBuffer[1] == 3)
        {
            for (int i = 18; i < 34; i++)
            {
                // Press states: 1 pressed, 2 between the thresholds, 3 released. For example, with
                // down 50 and up 100, a value of 30 sets 1, then 70 sets 2, then 120 sets 3.
                if (GlobalItputBuffer[i] < TH_SIGN_DOWN_Data)
                {
                    temp = GlobalItputBuffer[i - 16];
                    PressKeyState[temp] = 1;  
                      KeyStatusDisplay(temp, PressKeyState[temp]);
                      ShowPressKey(temp);                 
                }
                else if (GlobalItputBuffer[i] > TH_SIGN_UP_Data)
                {
                    // A release counts only after the key was pressed (1 or 2). A key that was
                    // never pressed stays as it is.
                    if ((PressKeyState[GlobalItputBuffer[i - 16]] == 1) || (PressKeyState[GlobalItputBuffer[i - 16]] == 2))
                    {
                        temp = GlobalItputBuffer[i - 16];
                        PressKeyState[temp] = 3;                   
                        KeyStatusDisplay(temp, 2);
                        // Clearing the last key lets ShowPressKey record the same key again on its
                        // next press.
                        TextKeyOld = string.Empty;
                    }
                }
                else if ((GlobalItputBuffer[i] < TH_SIGN_UP_Data) && (GlobalItputBuffer[i] > TH_SIGN_DOWN_Data))
                {
                    temp = GlobalItputBuffer[i - 16];
                    if ((PressKeyState[temp] == 1) || (PressKeyState[temp] == 3))
                    {
                        PressKeyState[temp] = 2;
                    }
                    KeyStatusDisplay(temp, 3);
                }
                // The key index from the report is used directly as an array index, so it must be
                // below the size of sensor, sensor_R and PressKeyState.
                sensor_R[GlobalItputBuffer[i - 16]] = GlobalItputBuffer[i];
                sensor[GlobalItputBuffer[i - 16]] = GlobalItputBuffer[i];
                // sensor_D and sensor_B take the value only while the matching mode's radio button
                // is checked, so each holds the latest sample from its own mode.
                if (rabtnTwo.Checked)
                {
                    sensor_D[GlobalItputBuffer[i - 16]] = GlobalItputBuffer[i];
                }
                else if (rabtnThree.Checked)
                {
                    sensor_B[GlobalItputBuffer[i - 16]] = GlobalItputBuffer[i];
                }
             
            }           
            // These run once per report, after all 16 pairs are stored.
            DisplaySensor();
            SaveSensortoList();
            ShowWrongKey();
            IsOKKey();
        }

    }
    private void ShowPressKey(byte temp)
    {
        byte tagidx = 0;
        //check current & previrous pressed key whether the same or not.
        string dispdata = string.Empty;
        // The history changes only when the pressed key differs from the last one recorded.
        // Holding a key does not repeat it.
        if (TextKeyOld != keybtn[temp].Text)
        {
            // Shifts the history right by one and drops the oldest. For example, with 3 slots,
            // [A,B,C] becomes [D,A,B] when D is pressed.
            for (tagidx = 0; tagidx < (MaxpressKeylength - 1); tagidx++)
            {
                TextShowKey[(MaxpressKeylength - 1) - tagidx] = TextShowKey[(MaxpressKeylength - 2) - tagidx];
            }
            TextShowKey[0] = keybtn[temp].Text + "     ";
            TextKeyOld = keybtn[temp].Text;

            for (tagidx = 0; tagidx < MaxpressKeylength; tagidx++)
            {
                dispdata += TextShowKey[tagidx];
            }
            textBoxShowKey.Text = dispdata;
        }
    }
   private void SaveSensortoList()
   {
       // A new list on every call, so each sample stored in CurrentValueList is a separate object
       // and not changed by later calls.
       List<int> singleSampleData = new List<int>();       

       DateTime t = System.DateTime.Now;
       List<int> rdSampleData = new List<int>();
       List<int> blSampleData = new List<int>();
       List<int> dcSampleData = new List<int>();
       int autoidx = 0;
       // In manual mode, sampling runs only while recording is on, and at most one sample is taken
       // per timer3 tick.
       if (!(chkAutoCircle.Checked))
       {
           if (isStartSave == true)
           {
               // After 60 samples the next call writes them instead of sampling. The file name
               // depends on the mode, and mode 0 keeps the previous name.
               if (inputcount < 60)
               {
                   if (timer3_ture)
                   {
                       timer3_ture = false;

                       inputcount++;

                       CurrentIndexList.Add(t.ToLongDateString() + t.ToLongTimeString());

                       for (int i = 0; i < sensorcount; i++)
                       {
                           singleSampleData.Add(sensor[i]);
                       }
                       CurrentValueList.Add(singleSampleData);
                   }
               }
               else
               {
                   savecount++;
                   inputcount = 0;
                   switch (mode)
                   {
                       case 1:
                           XlsFilename = "G10C_RAWDATA_" + savecount;
                           break;
                       case 2:
                           XlsFilename = "G10C_DIFFCOUNT_" + savecount;
                           break;
                       case 3:
                           XlsFilename = "G10C_BASELINE_" + savecount;
                           break;
                   }
                   SaveDataToExcel(CurrentIndexList, CurrentValueList);
                   CurrentIndexList.Clear();
                   CurrentValueList.Clear();
                   singleSampleData.Clear();
               }

           }

       }
       else if (chkAutoCircle.Checked)
       {
           // The auto cycle runs 180 steps, one per timer4 tick, so 60 for each of the three
           // modes.
           if (inputcircle < 180)
           {
               if (timer4_ture)
               {
                   timer4_ture = false;

                   inputcircle++;
                   ModeClick = true;
                   // Each step switches to the next mode and stores the array filled during the
                   // step before. For example, step 1 switches to baseline and stores sensor_D,
                   // which was filled while diff mode was on.
                   switch ((inputcircle - 1) % 3)
                   {

                       case 0:
                           rabtnThree.Checked = true;
                           BLIndexList.Add(t.ToLongDateString() + t.ToLongTimeString() + "_B");
                           for (int i = 0; i < sensorcount; i++)
                           {
                               dcSampleData.Add(sensor_D[i]);
                           }
                           DCValueList.Add(dcSampleData);

                           break;
                       case 1:
                           rabtnOne.Checked = true;
                           RDIndexList.Add(t.ToLongDateString() + t.ToLongTimeString() + "_R");
                           for (int i = 0; i < sensorcount; i++)
                           {
                               blSampleData.Add(sensor_B[i]);
                           }
                           BLValueList.Add(blSampleData);

                           break;
                       case 2:
                           rabtnTwo.Checked = true;
                           DCIndexList.Add(t.ToLongDateString() + t.ToLongTimeString() + "_D");
                           for (int i = 0; i < sensorcount; i++)
                           {
                               rdSampleData.Add(sensor_R[i]);
                           }
                           RDValueList.Add(rdSampleData);
                           break;
                   }
               }                             
               
           }
           else
           {
               // Stores the last diff sample, taken during the final step, before the three files
               // are written.
               for (int i = 0; i < sensorcount; i++)
               {
                   dcSampleData.Add(sensor_D[i]);
               }
               DCValueList.Add(dcSampleData); 

               savecount++;
               saveautocount++;

               inputcircle = 0;

               // Writes raw, diff and baseline files in that order, all numbered with the same
               // saveautocount.
               for (autoidx = 0; autoidx < 3; autoidx++)
               {
                  if (autoidx == 0)
                  {
                       XlsFilename = "G10C_Auto_RAWDATA_" + saveautocount;
                       SaveDataToExcel(RDIndexList, RDValueList);
                  }
                       
                   else if (autoidx == 1)
                   {
                       XlsFilename = "G10C_Auto_DIFFCOUNT_" + saveautocount;
                       SaveDataToExcel(DCIndexList, DCValueList);
                   }
                   else if (autoidx == 2)
                   {
                       XlsFilename = "G10C_Auto_BASELINE_" + saveautocount;
                       SaveDataToExcel(BLIndexList, BLValueList);
                   }
               }

               // The lists are cleared only after all three files are written, so a new cycle
               // starts empty.
               RDIndexList.Clear();
               DCIndexList.Clear();
               BLIndexList.Clear();
               RDValueList.Clear();
               DCValueList.Clear();
               BLValueList.Clear();

               rdSampleData.Clear();
               blSampleData.Clear();
               dcSampleData.Clear();
           }

       
       }
   }

   private void DisplaySensor()
   {
       // Raw values go to the key labels only when both flags are 1. Otherwise the labels are left
       // as they are.
       if ((PCBA_Data == 1) && (PasswordFlag == 1))
       {

           for (int ctr = 0; ctr < KeysNum; ctr++)
           {
               keylab[ctr].Text = sensor_R[ctr].ToString();
           }

       }

   }
 

    private void ChkBoxDevice_CheckedChanged(System.Object sender, System.EventArgs e)
    {
        // The display is cleared first, and the status label then shows one of two fixed texts
        // depending on the box.
        Clearall();

        if (ChkBoxDevice.Checked == true)
        {
            labDeviceDisp.Text = "连接";
        }
        else
        {
            labDeviceDisp.Text = "未连接";
        }
    }

   

    private void btnReSet_Click(object sender, System.EventArgs e)
    {
        ClearData();
        DisplaySensor();
    }

    private void ClearData()
    {
        chkSuccess.Checked = false;
        Clearall();
        IndexList.Clear();
        buttonTag = -1;
        preIndex = 0;
        preValue = 0;
        int ctr;
        //继续清除全局变量值
        for (ctr = 0; ctr < KeysNum; ctr++)
        {
            sensor[ctr] = 0;
        }

        for (ctr = 0; ctr < MaxpressKeylength; ctr++) TextShowKey[ctr] = string.Empty;
        textBoxShowKey.Text = "";
    }

    private void btnCommon_Click(object sender, System.EventArgs e)
    {
    }

    private void btnExit_Click(object eventSender, System.EventArgs eventArgs)
    {
        // The keyboard hook is removed after Close returns.
        Close();
        _common.UnInsertHook();
    }



    private void rabtnOne_CheckedChanged(System.Object sender, System.EventArgs e)
    {
        // Only this mode and mode 0 clear the data on change. Modes 2 and 3, which the auto cycle
        // switches between, keep it.
        ClearData();
        if (rabtnOne.Checked)
        {
            mode = 1;
        }
    }

    private void rabtnTwo_CheckedChanged(object sender, EventArgs e)
    {
        if (rabtnTwo.Checked)
        {
            // mode sets the file names in SaveSensortoList and btnStart_Click and the value sent
            // by SetOutData(SetMode).
            mode = 2;
        }
    }

    private void rabtnThree_CheckedChanged(object sender, EventArgs e)
    {
        if (rabtnThree.Checked)
        {
            mode = 3;
        }
    }

    private void rabtnZero_CheckedChanged(System.Object sender, System.EventArgs e)
    {
        if (rabtnZero.Checked)
        {
            mode = 0;
        }
        ClearData();
        Clearall();
    }

    public int KeyboardHookProc(int nCode, int wParam, System.IntPtr lParam)
    {
        // Every call returns 1, whatever the arguments.
        return 1;
    }

    private void rabtnCommon_MouseDown(Object sender, MouseEventArgs e)
    {
        // Marks the next mode change as coming from a click on a mode button.
        ModeClick = true;
    }

    private void btnSave_Click(Object sender, EventArgs e)
    {
        // Recording stops before the dialog opens, so no sample is added while the file is being
        // chosen.
        isStartSave = false;
        FileDialog myFileDialog = new SaveFileDialog();
        myFileDialog.Title = "保存";
        myFileDialog.Filter = "文件类型(*.xls)|*.xls|所有文件|*.*";
        myFileDialog.RestoreDirectory = false;

        if (myFileDialog.ShowDialog() == DialogResult.OK)
        {
            string fileName = myFileDialog.FileName;
            XlsFilename = System.IO.Path.GetFileNameWithoutExtension(fileName);
            // The samples so far are written to OutPut under the chosen name, then copied to the chosen folder.
            string outName = _common.OutPutFile + XlsFilename + ".xls";
            // The copy happens only when the save worked and the chosen path is not already the
            // output file itself.
            if (SaveDataToExcel(CurrentIndexList, CurrentValueList) && System.IO.Path.GetFullPath(fileName) != outName)
            {
                System.IO.File.Copy(outName, fileName, true);
            }
        } 
    }
    public bool SaveDataToExcel(ArrayList indexList, ArrayList valueList)
    {
        // The saved file is taken from SourceOutPutFile, copied over any file of the same name in
        // OutPutFile, and then deleted at the source.
        string SrcfName = Common.SourceOutPutFile + XlsFilename + ".xls";
        string fName = _common.OutPutFile + XlsFilename + ".xls";

        try
        {
            org.in2bits.MyXls.XlsDocument xls = new org.in2bits.MyXls.XlsDocument();
            xls.FileName = XlsFilename + ".xls";
            org.in2bits.MyXls.Worksheet sheet = xls.Workbook.Worksheets.AddNamed("Data1");


            // 1st Column  
            org.in2bits.MyXls.ColumnInfo colinfoA = new org.in2bits.MyXls.ColumnInfo(xls, sheet);
            colinfoA.ColumnIndexStart = 0;
            colinfoA.ColumnIndexEnd = 0;
            colinfoA.Width = 10800;
            sheet.AddColumnInfo(colinfoA);


            //2nd column
            org.in2bits.MyXls.ColumnInfo colinfoB = new org.in2bits.MyXls.ColumnInfo(xls, sheet);
            colinfoB.ColumnIndexStart = 1;
            colinfoB.ColumnIndexEnd = 129;
            // Columns 1 to 129 share one width, 32 * 150 = 4800.
            colinfoB.Width = 32 * 150;
            sheet.AddColumnInfo(colinfoB);
            org.in2bits.MyXls.XF xf1 = xls.NewXF();
            xf1.HorizontalAlignment = org.in2bits.MyXls.HorizontalAlignments.Centered;
            xf1.VerticalAlignment = org.in2bits.MyXls.VerticalAlignments.Centered;
            xf1.Pattern = 1;
            xf1.UseBorder = true;
            xf1.TopLineStyle = 1;
            xf1.BottomLineStyle = 1;
            xf1.LeftLineStyle = 1;
            xf1.RightLineStyle = 1;
            xf1.Font.Height = 225;
            xf1.Font.ColorIndex = 0;
            sheet.Cells.AddValueCellXF(1, 1, "记录时间", xf1);

            // One header per sensor, so Common.KeyName must have at least sensor.Length names.
            for (int i = 0; i < sensor.Length; i++)
            {
                sheet.Cells.AddValueCellXF(1, i + 2, Common.KeyName[i], xf1);
            }

            if (!isClose)
            {
                // A stop within the auto cycle can leave a time without its values; it is dropped.
                for (int i = 0; i < indexList.Count && i < valueList.Count; i++)
                {
                    sheet.Cells.AddValueCellXF(i + 2, 1, indexList[i], xf1);
                    for (int j = 0; j < sensor.Length; j++)
                    {
                        // Each stored sample must hold at least sensor.Length values.
                        int val = ((List<int>)valueList[i])[j];

                        sheet.Cells.AddValueCellXF(i + 2, j + 2, val, xf1);
                    }
                }
            }
            else
            {
                // When isClose is set, the value rows move up by one against the times. For
                // example, 3 times and 3 values give rows 2 and 3, holding times 0 and 1 with
                // values 1 and 2.
                for (int i = 0; i < indexList.Count - 1; i++)
                    sheet.Cells.AddValueCellXF(i + 2, 1, indexList[i], xf1);

                for (int i = 1; i < valueList.Count; i++)
                {
                    for (int j = 0; j < sensor.Length; j++)
                    {
                        int val = ((List<int>)valueList[i])[j];

                        sheet.Cells.AddValueCellXF(i + 1, j + 2, val, xf1);
                    }
                }
            }

            xls.Save();
            System.IO.File.Copy(SrcfName, fName, true);
            System.IO.File.Delete(SrcfName);
            return true;
        }
        catch (Exception)
        {
            // Any failure shows a message and returns false. Only btnSave_Click here checks the
            // result.
            MessageBox.Show("未能成功保存文件");
            return false;
        }
    }

    private void btnStart_Click(object sender, EventArgs e)
    {
        // The button text holds the recording state, and each click switches it.
        if (btnStart.Text == "开始记录")
        {
            btnStart.Text = "停止记录";
            isStartSave = true;
            timer3.Enabled = true;
            chkAutoCircle.Enabled = true;
        }
        else if (btnStart.Text == "停止记录")
        {
            btnStart.Text = "开始记录";
            isStartSave = false;
            timer3.Enabled = false;
            chkAutoCircle.Enabled = false;
            // Stopping always uses the next file number, even when nothing was collected.
            savecount++;
            // Manual data is written under the current mode's name. With mode 0 no new name is
            // set, so the previous name is used.
            if (!chkAutoCircle.Checked)
            {
                inputcount = 0;
                switch (mode)
                {
                    case 1:
                        XlsFilename = "G10C_RAWDATA_Stop_" + savecount;
                        break;
                    case 2:
                        XlsFilename = "G10C_DIFFCOUNT_Stop_" + savecount;
                        break;
                    case 3:
                        XlsFilename = "G10C_BASELINE_Stop_" + savecount;
                        break;
                }
                SaveDataToExcel(CurrentIndexList, CurrentValueList);
                CurrentIndexList.Clear();
                CurrentValueList.Clear();
            }
            else if (chkAutoCircle.Checked)
            {
                // An auto cycle stopped partway writes all three lists as they are. The counter
                // restarts at the next cycle.
                inputcircle = 0;
                XlsFilename = "G10C_RAWDATA_Stop_" + savecount;
                SaveDataToExcel(RDIndexList, RDValueList);
                XlsFilename = "G10C_DIFFCOUNT_Stop_" + savecount;
                SaveDataToExcel(DCIndexList, DCValueList);
                XlsFilename = "G10C_BASELINE_Stop_" + savecount;
                SaveDataToExcel(BLIndexList, BLValueList);
                RDIndexList.Clear();
                DCIndexList.Clear();
                BLIndexList.Clear();
                RDValueList.Clear();
                DCValueList.Clear();
                BLValueList.Clear();
            }
        }
    }

    private void timer3_Tick(Object sender, EventArgs e)
    {
        // The flag lets SaveSensortoList take one sample on the next report, which limits sampling
        // to the timer rate.
        timer3_ture = true;
    }

    private void timer4_Tick(Object sender, EventArgs e)
    {
        // Same role as timer3's flag, but for the auto cycle.
        timer4_ture = true;
    }

    private void chkAutoCircle_CheckedChanged(Object sender, EventArgs e)
    {
        if (chkAutoCircle.Checked)
        {
            // The auto cycle advances only while this timer runs, so unchecking the box stops it.
            timer4.Enabled = true;
        }
        else
        {
            timer4.Enabled = false;
        }
    }
    private void SaveFileName()
    {
        string SavePath = string.Empty;
        // The folder depends on the system version, and LoadFileName picks it the same way so both
        // use the same file.
        if (_common.IsHighSystemVersion())
        {
            SavePath = _common.UserOutPutFile + "CurrentFile.txt";
        }
        else
        {
            SavePath = _common.OutPutFile + "CurrentFile.txt";
        }
        // OpenOrCreate writes from the start of an existing file.
        System.IO.FileStream F = new System.IO.FileStream(SavePath, System.IO.FileMode.OpenOrCreate);
        System.IO.StreamWriter S = new System.IO.StreamWriter(F);
        string tempSavecount = savecount.ToString();
        S.Write(tempSavecount);
        S.Flush();
        S.Close();
        F.Close();
    }

    private void LoadFileName()
    {
        string SavePath = string.Empty;
        if (_common.IsHighSystemVersion())
        {
            SavePath = _common.UserOutPutFile + "CurrentFile.txt";
        }
        else
        {
            SavePath = _common.OutPutFile + "CurrentFile.txt";
        }

        // An empty file makes ReadLine return null, and Convert.ToInt32(null) returns 0. Text that
        // is not a number throws.
        if (System.IO.File.Exists(SavePath))
        {
            System.IO.StreamReader F = new System.IO.StreamReader(SavePath);
            string temp = F.ReadLine();
            F.Close();
            savecount = Convert.ToInt32(temp);
        }
        else
        {
            // With no file yet, one holding "0" is created and numbering starts from 0.
            System.IO.FileStream F = new System.IO.FileStream(SavePath, System.IO.FileMode.OpenOrCreate);
            System.IO.StreamWriter S = new System.IO.StreamWriter(F);
            string tempSavecount = "0";
            S.Write(tempSavecount);
            S.Flush();
            S.Close();
            F.Close();

            System.IO.StreamReader Fs = new System.IO.StreamReader(SavePath);
            string Temp = Fs.ReadLine();
            Fs.Close();
            savecount = 0;
        }
    }

    private void btnAutoCheck_Click(object sender, EventArgs e)
    {
        chkSuccess.Checked = false;
        AutoCheckMode();
    }
    /// <summary>
    /// Runs only when a device is shown as connected and no earlier check has succeeded.
    /// </summary>
    private void AutoCheckMode()
    {
        // Both checks must pass; otherwise the click does nothing.
        if (ChkBoxDevice.Checked)
        {
            if (!chkSuccess.Checked)
            {

                isautocheckclick = true;

                chkSuccess.Checked = false;

                // The 100 ms pause keeps the two commands apart. The mode is then set to 3, which
                // SetOutData sends in byte 11.
                SetOutData(AutoCheck);
                Thread.Sleep(100);

                mode = 3;
                SetOutData(SetMode);

                ischeckok = true;
                // ischeckok and timer5 are set only after both commands have been sent.
                timer5.Enabled = true;
            }
        }
    }
}

public partial class intvp  //vid pid
{
    /// <summary>
    /// A VID and PID pair, both 0 until set; strToInt fills them and GetVendorAndProductIDCompare
    /// matches against them.
    /// </summary>
    public int vid;
    public int pid;

    public intvp()
        : base()
    {
        vid = 0;
        pid = 0;
    }
}

}
