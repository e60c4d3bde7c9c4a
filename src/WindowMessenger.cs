using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using MTCommon.Extensions;
using VelleNix;

/// <summary>
///     Contains methods for communicating with the Instrument Status window.
/// </summary>
internal sealed partial class WindowMessenger : NativeWindow, IDisposable
{
    private static volatile WindowMessenger instance;

    [StructLayout(LayoutKind.Sequential)]
    private struct CopyDataPayload
    {
        public UInt32 Kind;
        public Int32 Length;
        public IntPtr Buffer;
    }

    private IntPtr statusWindowHandle = IntPtr.Zero;

    private string statusWindowTitle = ResourceStrings.LookupString(843927226);
    private string windowCaption = ResourceStrings.LookupString(843927122);

    private bool disposed = false;

    private bool workerRunning = false;
    private List<Byte[]> pendingBuffers = new List<byte[]>();
    private object queueLock = new object();

    private DateTime lastSendTime = DateTime.Now; // When we sent the last message
    private TimeSpan sendDelay = new TimeSpan(0); // What our delay between sends is

    [DllImport("user32.dll", EntryPoint = "FindWindowA", SetLastError = true)]
    private static extern IntPtr FindWindow(string className, string windowName);
    [DllImport("user32.dll", SetLastError = true)]
    static extern Int32 SendMessage(IntPtr hWnd, UInt32 Msg, IntPtr wParam, IntPtr lParam);
    [DllImport("user32.dll", SetLastError = true)]
    static extern IntPtr SendMessageTimeout(IntPtr hWnd, UInt32 Msg, IntPtr wParam, IntPtr lParam, SendMessageTimeoutFlags fuFlags, UInt32 uTimeout, out IntPtr lpdwResult);
    [DllImport("kernel32.dll", SetLastError = true)]
    static extern UInt32 FormatMessage(UInt32 dwFlags, IntPtr lpSource, UInt32 dwMessageId, UInt32 dwLanguageId,
       ref IntPtr lpBuffer, UInt32 nSize, IntPtr Arguments);
    [DllImport("user32.dll")]
    private static extern uint GetWindowThreadProcessId(IntPtr hWnd, IntPtr processId);
    /// <summary>
    /// Import the GetWindowText method from the User32 DLL.
    /// </summary>
    [DllImport("user32.dll")]
    static extern Int32 GetWindowText(IntPtr hWnd, System.Text.StringBuilder text, Int32 maxCount);
    [DllImport("user32.dll")]
    static extern IntPtr GetWindow(IntPtr hWnd, [MarshalAs(UnmanagedType.U4)]Int32 command);

    /// <summary>
    /// Initializes a new instance of the <see cref="WindowMessenger"/> class.
    /// </summary>
    private WindowMessenger()
    {
        // A hidden native window is created so it can receive WM_COPYDATA from the status window.
        CreateParams createParams = new CreateParams();
        createParams.Caption = windowCaption;
        CreateHandle(createParams);
    }

    private static Object instanceLock = new object();
    /// <summary>
    /// Gets the global public instance of this class
    /// </summary>
    /// <returns></returns>
    internal static WindowMessenger GetInstance()
    {
        if (instance == null)
        {
            lock (instanceLock)
            {
                // The second null check under the lock keeps two threads from both creating the
                // instance. The volatile field makes the finished object visible to other threads.
                if (instance == null)
                    instance = new WindowMessenger();
            }
        }

        return instance;
    }

    /// <summary>
    /// Gets the handle for the Instrument Status window.
    /// </summary>
    /// <returns>Pointer to the Instrument Status window.</returns>
    IntPtr FindStatusWindow()
    {
        return FindWindow(null, statusWindowTitle);
    }

    /// <summary>
    /// Gets the handle to the Instrument status window.
    /// </summary>
    /// <returns>IntPtr to the Instrument Status window. IntPtr.Zero if not found.</returns>
    private IntPtr GetStatusWindowHandle()
    {
        // A cached handle whose window no longer has an owning thread is stale, so the window is
        // looked up again by title. A status window that restarts is found again.
        if (statusWindowHandle == IntPtr.Zero || GetWindowThreadProcessId(statusWindowHandle, IntPtr.Zero) == 0)
            statusWindowHandle = FindStatusWindow();

        return statusWindowHandle;
    }

    /// <summary>
    /// Determines whether the status window exists.
    /// </summary>
    /// <returns>
    ///      True if it exists, false if it doesn't</returns>
    public bool IsConnected()
    {
        if (GetStatusWindowHandle() != IntPtr.Zero)
        {
            // This second check repeats the staleness test on the refreshed handle, so true means
            // the window was alive at that moment.
            if (GetWindowThreadProcessId(GetStatusWindowHandle(), IntPtr.Zero) != 0)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Invoked when a windows message is sent to this window.
    /// </summary>
    /// <param name="m">The message.</param>
    protected override void WndProc(ref Message m)
    {
        if (m.Msg == 0x4A) // WM_COPYDATA
        {
            CopyDataPayload payload = (CopyDataPayload)Marshal.PtrToStructure(m.LParam, typeof(CopyDataPayload));
            // if we need to grab data send back to status window we can do that check here
        }
        base.WndProc(ref m);
    }

    /// <summary>
    ///     Send data to the status window.
    /// </summary>
    /// <param name="cmd">The command.</param>
    /// <param name="dataToSend">The data to send.</param>
    public void Send(WindowMessenger.MessageKind cmd, byte[] dataToSend)
    {
        if (GetStatusWindowHandle() == IntPtr.Zero)
            return;
        if (GetWindowThreadProcessId(GetStatusWindowHandle(), IntPtr.Zero) == 0)
            return;

        this.SendToWindow(GetStatusWindowHandle(), cmd, dataToSend);
    }
    public void SendToWindow(IntPtr hWnd, WindowMessenger.MessageKind cmd, byte[] dataToSend)
    {
        CopyDataPayload payload;
        IntPtr payloadPointer;

        if (IntPtr.Zero != hWnd)
        {
            payload.Kind = (UInt32)cmd; // Command field to send
            // Length is the byte count the receiver reads from Buffer. dataToSend must not be
            // null.
            payload.Length = dataToSend.Length;
            payload.Buffer = Marshal.AllocCoTaskMem(dataToSend.Length);
            Marshal.Copy(dataToSend, 0, payload.Buffer, dataToSend.Length);
            payloadPointer = Marshal.AllocCoTaskMem(Marshal.SizeOf(payload));
            Marshal.StructureToPtr(payload, payloadPointer, true);
            // SendMessage blocks until the status window has handled WM_COPYDATA, so both native
            // buffers can be freed right after it returns.
            SendMessage(hWnd, 0x4A, IntPtr.Zero, payloadPointer);

            Marshal.FreeCoTaskMem(payloadPointer);
            Marshal.FreeCoTaskMem(payload.Buffer);
        }
    }

    private static void DumpBytesToFile(string path, byte[] data)
    {
        String line = String.Empty;
        System.IO.TextWriter writer = null;
        try
        {
            writer = new System.IO.StreamWriter(path, true);

            // The output grows by string concatenation, so the cost rises with the square of the
            // data length.
            for (Int32 i = 0; i < data.Length; ++i)
            {
                line += ResourceStrings.LookupString(843927149) + i + ResourceStrings.LookupString(843927162) + data[i].ToString() + ResourceStrings.LookupString(843913369);
            }
            line += ResourceStrings.LookupString(843927041);

            writer.WriteLine(line);
        }
        catch (System.Exception)
        {
            // swallowing file exceptions is rarely good, but in this case we don't really want exceptions to break our program
        }
        finally
        {
            if (writer != null)
            {
                writer.Close();
                writer.Dispose();
                writer = null;
            }
        }
    }

    private String GetLastErrorMessage()
    {
        String message = ResourceStrings.LookupString(843927060);
        Int32 errorCode = Marshal.GetLastWin32Error();
        IntPtr buffer = IntPtr.Zero; 
        // The flags ask the system to allocate the text buffer and to ignore inserts. Error 0
        // gives text from the system too. FreeHGlobal releases the buffer with LocalFree.
        UInt32 length = FormatMessage(0x00001300, IntPtr.Zero, (uint)errorCode, 0, ref buffer, 0, IntPtr.Zero);
        if (length > 0)
        { 
            String systemMessage = Marshal.PtrToStringAnsi(buffer);
            Marshal.FreeHGlobal(buffer);
            message += systemMessage;
        }

        message += ResourceStrings.LookupString(843926977) +
            errorCode.ToString() + ResourceStrings.LookupString(843922992);
        return message;
    }
    /// <summary>
    ///     Sends a hello message to the status window.
    /// </summary>
    public void SendTestMessage()
    {
        Send(MessageKind.CmdHello, new byte[] { 12, 34, 56 });
    }

    /// <summary>
    /// Disposes this instance.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    void Dispose(Boolean disposing)
    {
        if (disposed == false)
        {
            // The hidden window created in the constructor is destroyed.
            if (!(this.Handle.Equals(IntPtr.Zero)))
            {
                DestroyHandle();
            }
        }
        disposed = true;
    }

    /// <summary>
    ///     Gets the delay between sends.  This is the minimum amount of time to wait between sending data.  When the object sends data it will always schedule the next send for the time specified
    /// </summary>
    /// <value>
    /// The delay.  Never less than 2 seconds once set.
    /// </value>
    private TimeSpan GetSendDelay()
    {
        return sendDelay;
    }
    private void SetSendDelay(TimeSpan delay)
    {
        if (delay.TotalMilliseconds < 2000.0)
            sendDelay = new TimeSpan(0, 0, 0, 0, 2000);
        else
            sendDelay = delay;
    }

    /// <summary>
    /// Sends the specified buffer. It is added to a queue to be later processed.
    /// </summary>
    /// <param name="buffer">The buffer.</param>
    /// <returns>If completed successfully.</returns>
    public bool Enqueue(Byte[] buffer)
    {
        if (!IsConnected())
            return false;

        lock (queueLock)
        {
            pendingBuffers.Add(buffer);

            // While a worker is running it will pick up this buffer, so only the first enqueue
            // after the queue drains starts a new worker.
            if (workerRunning)
                return true;

            workerRunning = true;
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(this.WorkerLoop));
        }
        return true;
    }

    /// <summary>
    /// Updates the instrument status window with this list of buffers. They are added to a queue to be later processed.
    /// </summary>
    /// <param name="list">The list.</param>
    /// <returns>If completed successfully.</returns>
    public bool EnqueueRange(List<Byte[]> list)
    {
        if (!IsConnected())
            return false;

        lock (queueLock)
        {
            // The list is copied into the queue as it stands now. Later changes to the caller's
            // list are not seen.
            pendingBuffers.AddRange(list.ToArray());

            if (workerRunning)
                return true;

            workerRunning = true;
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(this.WorkerLoop));
        }
        return true;
    }

    /// <summary>
    /// Sends the queued buffers to the status window until the queue is empty.
    /// </summary>
    /// <param name="state">The state.</param>
    public void WorkerLoop(Object state)
    {
        while (true)
        {
            // The count is read outside the lock. The loop ends only when the queue looks empty,
            // and workerRunning is cleared after that under the lock only if it still is empty.
            if (pendingBuffers.Count == 0)
                break;

            // this thread will sleep until its time to send.  Its a way of throttling back.  Can prevent the status window from locking up.
            System.TimeSpan wait = lastSendTime + GetSendDelay() - DateTime.Now;
            if (wait.TotalMilliseconds > 0)
                System.Threading.Thread.Sleep((Int32)wait.TotalMilliseconds);

            SendPending();
        }
        lock (queueLock)
        {
            // A buffer enqueued between the check above and this lock saw this worker still
            // running and started none, so a worker is started for it here.
            workerRunning = pendingBuffers.Count > 0;
            if (workerRunning)
                System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(this.WorkerLoop));
        }
    }

    private void SendPending()
    {
        DateTime started;
        TimeSpan elapsed;

        List<Byte> message = new List<byte>();

        lock (queueLock)
        {
            // The leading count byte holds at most 255, so a batch takes at most 255 buffers and
            // the rest wait for the next batch. The buffers are joined with no separators, so the
            // receiver must know each one's length.
            int count = Math.Min(pendingBuffers.Count, 255);
            message.Add((byte)count); //  send count out
            foreach (Byte[] temp in pendingBuffers.GetRange(0, count))
                message.AddRange(temp);
            // Two zero bytes always end the batch, even when the count byte reads zero.
            message.Add((byte)0);
            message.Add((byte)0);
            // The sent buffers are removed while the lock is still held, so a buffer enqueued
            // during the send is kept for the next batch and not lost.
            pendingBuffers.RemoveRange(0, count);
        }

        started = DateTime.Now;
        WindowMessenger.GetInstance().Send(WindowMessenger.MessageKind.CmdUpdateAll, message.ToArray());
        elapsed = DateTime.Now - started;

        VelleNix.DebugOut.WriteLine(ResourceStrings.LookupString(843927004),
            ResourceStrings.LookupString(843927010) + elapsed.TotalMilliseconds.ToString() +
            ResourceStrings.LookupString(843927026) + message[0] + ResourceStrings.LookupString(843926916));
        // The next send is timed from the end of this send, so the wait in the worker loop comes
        // on top of the time the send itself took.
        lastSendTime = DateTime.Now;

        // The measured send time becomes the next spacing, so a slow status window throttles later
        // batches.
        this.SetSendDelay(elapsed);
    }

    private void SendAccessoryAttach(string[] serialNumbers, String accessory)
    {
        List<Byte> message = new List<Byte>();

        // The count goes out as a single byte, so more than 255 names send nothing. An empty
        // array sends nothing.
        if (serialNumbers.Length < 1 || serialNumbers.Length > 255)
            return;

        message.Add((Byte)serialNumbers.Length);
        foreach (String temp in serialNumbers)
        {
            // Each entry holds a one-byte name length, then the accessory length as two bytes with
            // the low byte first, then the name bytes, then the accessory bytes. A name longer
            // than 255 characters wraps its length byte.
            message.Add((Byte)temp.Length);
            message.Add((Byte)accessory.Length);
            message.Add((Byte)(accessory.Length >> 8));
            message.AddRange(temp.ToBytes());
            message.AddRange(accessory.ToBytes());
        }
        WindowMessenger.GetInstance().Send(WindowMessenger.MessageKind.CmdAttachAccessoryAll, message.ToArray());
    }
}
