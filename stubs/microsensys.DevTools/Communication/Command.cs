// Stand-in for the maker's reader library microsensys.DevTools (cannot be had here): a command of a command list,
// its options and its result.
using System;
using System.Collections.Generic;

namespace microsensys.DevTools.Communication.InterfaceControl
{
    /// <summary>One entry of a command list: a name, the frame bytes (none for a marker) and options.</summary>
    public class Command
    {
        public string Name;
        /// <summary>Frame bytes; empty for a marker. PreCommandExecute handlers may rewrite them.</summary>
        public List<byte> Bytes = new List<byte>();
        public CommandInfo.FixedWaitTime FixedWait;
        public CommandInfo.ErrorHandling ErrorHandling;

        public Command(string _name)
        {
            Name = _name;
        }

        public Command(string _name, byte[] _bytes)
            : this(_name)
        {
            if (_bytes != null)
                Bytes.AddRange(_bytes);
        }

        public Command(string _name, CommandInfo.FixedWaitTime _fixedWait)
            : this(_name)
        {
            FixedWait = _fixedWait;
        }

        public Command(string _name, byte[] _bytes, CommandInfo.FixedWaitTime _fixedWait)
            : this(_name, _bytes)
        {
            FixedWait = _fixedWait;
        }

        public Command(string _name, byte[] _bytes, CommandInfo.MaxWaitTime _maxWait, CommandInfo.ErrorHandling _errorHandling)
            : this(_name, _bytes)
        {
            ErrorHandling = _errorHandling;
        }
    }

    public static class CommandInfo
    {
        /// <summary>
        /// RepeatOnError: a failed command is sent again until it succeeds; after MaxFailCounter failed attempts
        /// the worker reports 0xFF and then 0xFE and drops the list (unless ContinueOnError: then it goes on).
        /// ReportErrors: whether the failed attempts before that are reported too. A command that is not
        /// repeated always reports its failure and the list goes on.
        /// </summary>
        public class ErrorHandling
        {
            public bool RepeatOnError;
            public bool ReportErrors;
            public bool ContinueOnError;

            public ErrorHandling(bool _repeatOnError, bool _reportErrors)
                : this(_repeatOnError, _reportErrors, false)
            {
            }

            public ErrorHandling(bool _repeatOnError, bool _reportErrors, bool _continueOnError)
            {
                RepeatOnError = _repeatOnError;
                ReportErrors = _reportErrors;
                ContinueOnError = _continueOnError;
            }
        }

        /// <summary>Longest time the reader may take to answer (the simulated reader answers at once).</summary>
        public class MaxWaitTime
        {
            public MaxWaitTime(int _milliseconds)
            {
            }
        }

        /// <summary>Time the worker waits after the command before it reports it.</summary>
        public class FixedWaitTime
        {
            public int Milliseconds;

            public FixedWaitTime(int _milliseconds)
            {
                Milliseconds = _milliseconds;
            }
        }
    }

    /// <summary>Result of one command: Result 0 = success, OperationName = the command's name.</summary>
    public class CommandResultEventArgs : EventArgs
    {
        public int Result;
        public string OperationName;
        public List<byte> Data;

        public CommandResultEventArgs(int _result, string _operationName, List<byte> _data)
        {
            Result = _result;
            OperationName = _operationName;
            Data = _data;
        }
    }

    /// <summary>State of the reader. ReadedReaderByCommand, Ok and READER_ATTACHED all mean "reader identified".</summary>
    public enum ReaderState
    {
        NoReader = 0,
        ReadedReaderByCommand = 1,
        Ok = 1,
        READER_ATTACHED = 1,
    }
}
