// Stand-in for the maker's reader library microsensys.DevTools (cannot be had here): the connection to the reader.
// Here the reader is the simulated one of the field file (Simulation/SimulatedField.txt, or the file named by the
// environment variable IID_SIMULATED_FIELD). A worker thread identifies it, then runs the command lists.
using System;
using System.Collections.Generic;
using System.Threading;
using microsensys.DevTools.Simulation;

namespace microsensys.DevTools.Communication.InterfaceControl
{
    public class InterfaceControl
    {
        public delegate void CommandResultEventHandler(object sender, CommandResultEventArgs e);
        public delegate void ReaderInformationEventHandler(object sender, ReaderInformationEventArgs e);
        public delegate void PreCommandSendEventHandler(Command _cmd);

        /// <summary>Result of every command of a list (markers included), on the worker thread.</summary>
        public event CommandResultEventHandler CommandResultChanged;
        /// <summary>The reader has been identified (or not), on the worker thread.</summary>
        public event ReaderInformationEventHandler ReaderInformationChanged;
        /// <summary>Before a command is sent: handlers may rewrite its Bytes.</summary>
        public event PreCommandSendEventHandler PreCommandExecute;

        /// <summary>Result when a command list is cancelled (OperationName "STOPPED").</summary>
        public const int RESULT_STOPPED = 0xFF;
        /// <summary>Result after MaxFailCounter failed attempts and after a cancel: first 0xFF, then 0xFE.</summary>
        public const int RESULT_FAILED = 0xFE;

        private const int FRAME_DURATION_MS = 10;
        private const int IDENTIFY_RETRY_MS = 1000;

        public ReaderConnectionSettings ConnectionSettings;
        /// <summary>Send AutoOffValue to the reader before it is identified.</summary>
        public bool SetAutoOffBeforeStart;
        public byte AutoOffValue;
        /// <summary>Failed attempts of a repeated command before 0xFF/0xFE are reported.</summary>
        public int MaxFailCounter = 3;

        /// <summary>The simulated reader is reached over no Bluetooth link.</summary>
        public bool IsBTDevice { get { return false; } }

        private readonly object m_lock = new object();
        private SimulatedReader m_reader;
        private Thread m_worker;
        private List<Command> m_commands;
        private int m_pointer;
        private int m_listVersion;
        private bool m_cancelled;
        private bool m_disposed;

        public InterfaceControl(ReaderConnectionSettings _connectionSettings)
        {
            ConnectionSettings = _connectionSettings;
        }

        #region port and worker

        /// <summary>Loads the simulated reader and its field; false when the field file can't be read.</summary>
        public bool OpenPort()
        {
            string path = SimulatedField.DefaultPath;
            try
            {
                m_reader = new SimulatedReader(SimulatedField.Load(path), ConnectionSettings.InterfaceType, ConnectionSettings.ProtocolType);
                Tracer.WriteLine("Simulated reader opened from " + path);
                return true;
            }
            catch (Exception ex)
            {
                Tracer.WriteLine(string.Format("Simulated field {0} could not be read: {1}", path, ex.Message));
                return false;
            }
        }

        public void StartCommunicationThread(bool _isBackground)
        {
            if (m_reader == null)
                throw new InvalidOperationException("OpenPort must succeed before the communication thread starts");
            m_worker = new Thread(WorkerLoop);
            m_worker.IsBackground = _isBackground;
            m_worker.Name = "InterfaceControl worker";
            m_worker.Start();
        }

        /// <summary>Ends the worker (after the command it is running); no events follow.</summary>
        public void Dispose()
        {
            lock (m_lock)
            {
                m_disposed = true;
                m_commands = null;
                m_listVersion++;
                Monitor.PulseAll(m_lock);
            }
        }

        #endregion

        #region command lists

        /// <summary>Replaces the running command list; the worker runs the new one from its start.</summary>
        public void StartSendingCommands(List<Command> _commands)
        {
            lock (m_lock)
            {
                m_commands = new List<Command>(_commands);
                m_pointer = 0;
                m_listVersion++;
                m_cancelled = false;
                Monitor.PulseAll(m_lock);
            }
        }

        /// <summary>Stops the running list, if any; the worker reports 0xFF "STOPPED", then 0xFE.</summary>
        public void CancelOperation()
        {
            lock (m_lock)
            {
                m_commands = null;
                m_listVersion++;
                m_cancelled = true;
                Monitor.PulseAll(m_lock);
            }
        }

        /// <summary>Index of the command of the running list that the worker runs next.</summary>
        public void SetModifyCommandPointer(int _index)
        {
            lock (m_lock)
            {
                m_pointer = _index;
            }
        }

        #endregion

        #region frames

        /// <summary>3000 protocol frame: [x, cmd, len, data..., 2 check bytes]</summary>
        public byte[] get3000Command(byte _cmd, byte[] _data)
        {
            return Protocols.Frames.Build3000(_cmd, _data);
        }

        /// <summary>iIDv4 frame: 4 header bytes, interface, 2 command bytes, parameters, 2 CRC bytes</summary>
        public byte[] getv4Command(byte _interface, byte[] _cmd, byte[] _params)
        {
            return Protocols.Frames.BuildV4(_interface, _cmd, _params);
        }

        #endregion

        #region worker

        private void WorkerLoop()
        {
            if (SetAutoOffBeforeStart)
                SendAutoOff();

            bool reported = false;
            while (!Identify(ref reported))
            {
                if (WaitWhileCurrent(IDENTIFY_RETRY_MS, -1))
                    return;
            }

            while (true)
            {
                Command command = null;
                int version;
                bool stopped = false;
                lock (m_lock)
                {
                    while (!m_disposed && !m_cancelled && (m_commands == null || m_pointer >= m_commands.Count))
                    {
                        m_commands = null;
                        Monitor.Wait(m_lock);
                    }
                    if (m_disposed)
                        return;
                    if (m_cancelled)
                    {
                        m_cancelled = false;
                        stopped = true;
                    }
                    else
                        command = m_commands[m_pointer++];
                    version = m_listVersion;
                }

                if (stopped)
                {
                    RaiseResult(RESULT_STOPPED, "STOPPED", new List<byte>());
                    RaiseResult(RESULT_FAILED, "STOPPED", new List<byte>());
                }
                else
                    Run(command, version);
            }
        }

        /// <summary>Reads the reader ID and tells it; false while no reader answers.</summary>
        private bool Identify(ref bool _reported)
        {
            byte[] frame = ConnectionSettings.ProtocolType == 4
                ? Protocols.iIDv4.CMDs.Reader_ReadReaderID()
                : Protocols.iID3000Pro.CMDs.Reader_ReadReaderID(IsBTDevice);
            List<byte> data = new List<byte>();
            int result = m_reader.Answer(frame, data);

            ReaderInformationEventArgs args = new ReaderInformationEventArgs();
            if (result == 0 && data.Count >= 8)
            {
                args.readerState = ReaderState.ReadedReaderByCommand;
                args.readerIDAsInteger = (data[0] << 24) | (data[1] << 16) | (data[2] << 8) | data[3];
                args.hardwareConfig = data[4];
                args.hardwareIndex = data[5];
                args.firmwareConfig = data[6];
                args.firmwareIndex = data[7];
            }
            else
            {
                args.readerState = ReaderState.NoReader;
                if (_reported)
                    return false;
                _reported = true;
            }

            ReaderInformationEventHandler handler = ReaderInformationChanged;
            if (handler != null && !IsDisposed)
                handler(this, args);
            return args.readerState != ReaderState.NoReader;
        }

        /// <summary>Sends AutoOffValue: UHF by iIDv4, HF by the 3000 protocol.</summary>
        private void SendAutoOff()
        {
            byte[] frame = ConnectionSettings.InterfaceType == ReaderConnectionSettings.InterfaceTypeEnum.UHF
                ? getv4Command(0x10, Protocols.iIDv4.Reader_CMDs.AutoOffUhf, new byte[] { Protocols.iIDv4.StdParams.SET_byte, AutoOffValue })
                : get3000Command(Protocols.iID3000Pro.CMDs.SetAutoOff_CMD, new byte[] { AutoOffValue });
            int result = m_reader.Answer(frame, new List<byte>());
            Tracer.WriteLine(string.Format("AutoOff 0x{0:X2} sent before start, result 0x{1:X2}", AutoOffValue, result));
        }

        /// <summary>Runs one command of the list of the given version and reports it, unless its list is cancelled meanwhile.</summary>
        private void Run(Command _command, int _version)
        {
            switch (_command.Name)
            {
                case "DISPOSE":
                    RaiseResult(0, _command.Name, new List<byte>());
                    Dispose();
                    return;
                case "REPEAT_ALL":
                    lock (m_lock)
                    {
                        if (m_listVersion == _version)
                            m_pointer = 0;
                    }
                    RaiseResult(0, _command.Name, new List<byte>());
                    return;
            }

            PreCommandSendEventHandler pre = PreCommandExecute;
            if (pre != null && !IsDisposed && _command.Bytes.Count > 0)
                pre(_command);

            int attempts = 0;
            while (true)
            {
                List<byte> data = new List<byte>();
                int result = 0;
                if (_command.Bytes.Count > 0)
                {
                    Thread.Sleep(FRAME_DURATION_MS);
                    result = m_reader.Answer(_command.Bytes.ToArray(), data);
                }
                if (_command.FixedWait != null)
                    WaitWhileCurrent(_command.FixedWait.Milliseconds, _version);
                lock (m_lock)
                {
                    if (m_cancelled)
                        return;
                }

                CommandInfo.ErrorHandling errorHandling = _command.ErrorHandling;
                if (result == 0 || errorHandling == null || !errorHandling.RepeatOnError)
                {
                    RaiseResult(result, _command.Name, data);
                    return;
                }

                attempts++;
                if (attempts >= MaxFailCounter)
                {
                    if (errorHandling.ContinueOnError)
                    {
                        RaiseResult(result, _command.Name, data);
                        return;
                    }
                    lock (m_lock)
                    {
                        if (m_listVersion == _version)
                            m_commands = null;
                    }
                    if (errorHandling.ReportErrors)
                        RaiseResult(result, _command.Name, data);
                    RaiseResult(RESULT_STOPPED, _command.Name, new List<byte>());
                    RaiseResult(RESULT_FAILED, _command.Name, new List<byte>());
                    return;
                }

                if (errorHandling.ReportErrors)
                    RaiseResult(result, _command.Name, data);
                lock (m_lock)
                {
                    if (m_disposed || m_listVersion != _version)
                        return;
                }
            }
        }

        private void RaiseResult(int _result, string _operationName, List<byte> _data)
        {
            CommandResultEventHandler handler = CommandResultChanged;
            if (handler != null && !IsDisposed)
                handler(this, new CommandResultEventArgs(_result, _operationName, _data));
        }

        private bool IsDisposed
        {
            get { lock (m_lock) { return m_disposed; } }
        }

        /// <summary>Waits the time, or less when the list of that version is replaced/cancelled; true when disposed.</summary>
        private bool WaitWhileCurrent(int _milliseconds, int _version)
        {
            DateTime end = DateTime.Now.AddMilliseconds(_milliseconds);
            lock (m_lock)
            {
                while (!m_disposed && (_version < 0 || m_listVersion == _version))
                {
                    int remaining = (int)(end - DateTime.Now).TotalMilliseconds;
                    if (remaining <= 0)
                        break;
                    Monitor.Wait(m_lock, remaining);
                }
                return m_disposed;
            }
        }

        #endregion
    }
}
