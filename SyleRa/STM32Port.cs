using System;
using System.IO.Ports;
using System.Linq;

namespace SyleRa
{
    /// <summary>
    /// Represents the virtual, serial port that will exist after the Service Controller has been setup.
    /// </summary>
    public class STM32Port : IDisposable
    {
        /// <summary>
        /// Null until Create runs and again after Destroy, so members that use it directly throw
        /// NullReferenceException in those states.
        /// </summary>
        private SerialPort serialPort;
        private readonly string portName;

        /// <summary>
        /// Creates instance of the STM32Port class.
        /// </summary>
        /// <param name="portName">Serial port name E.g. COM1</param>
        public STM32Port(string portName)
        {
            this.portName = portName;
        }

        private bool IsCreated => serialPort != null;

        public string PortName => portName;

        public bool IsOpen => IsCreated && serialPort.IsOpen;

        /// <summary>
        /// Checks to see if a serial port with the specified name is currently open on
        /// the computer.
        /// </summary>
        /// <returns>Returns true if the specified serial port is currently available.</returns>
        public bool IsPortAvailable()
        {
            foreach (string comPortName in GetPorts())
            {
                if (comPortName == portName)
                    return true;
            }
            Log.Debug(this, $"{portName} NOT found");
            return false;
        }

        /// <summary>
        /// Returns an array of serial port names for the current computer.
        /// </summary>
        public static string[] GetPorts()
        {
            return SerialPort.GetPortNames().ToArray();
        }

        /// <summary>
        /// Creates an instance of the serial port.
        /// </summary>
        public void Create()
        {
            // Calling it again is a no-op, so an existing port's settings are kept.
            if (IsCreated)
            {
                return;
            }
            // Without a name no port is built and IsCreated stays false, so Open also does
            // nothing.
            if (string.IsNullOrEmpty(PortName))
            {
                return;
            }

            Log.Debug(this, $"Create new Port: {portName}");

            // 19200 baud with SerialPort defaults for parity, data bits and stop bits.
            serialPort = new SerialPort(portName, 19200);

            serialPort.RtsEnable = false;
            serialPort.DtrEnable = false;
            // Reads and writes throw TimeoutException after one second instead of blocking.
            serialPort.ReadTimeout = 1000;
            serialPort.WriteTimeout = 1000;
        }

        /// <summary>
        /// Closes the port and removes the instance from memory.
        /// </summary>
        public void Destroy()
        {
            if (!IsCreated)
            {
                return;
            }

            Log.Debug(this, $"Destroy Port: {portName}");

            // Each cleanup step has its own try so that a failure in one still lets Close, Dispose
            // and the null assignment run.
            try
            {
                serialPort.DiscardOutBuffer();
                serialPort.DiscardInBuffer();
            }
            catch
            {
                // ignored
            }

            try
            {
                serialPort.Close();
            }
            catch
            {
                // ignored
            }

            try
            {
                serialPort.Dispose();
            }
            catch
            {
                // ignored
            }

            // Clearing the field makes IsCreated false, so a later Create builds a new port.
            serialPort = null;
        }

        /// <summary>
        /// Opens a new serial port connection.  Tries a maximum of 2 times with first 
        /// a normal open and second an open with Destroy and Create before hand.
        /// </summary>
        public void Open()
        {
            if (!IsCreated)
            {
                return;
            }

            // If the name is not among the current system ports, the method returns without
            // opening and without an error.
            if (!IsPortAvailable())
            {
                return;
            }

            int retries = 2;
            // Two attempts at most; a failed Open calls Reset, so the second try uses a fresh port
            // object. If both fail, the method returns with the port closed and no exception.
            while (retries > 0 && serialPort.IsOpen == false)
            {
                retries--;
                try
                {
                    Log.Debug(this, $"Open Port: {portName} (retries left: {retries})");
                    serialPort.Open();
                    break;
                }
                catch
                {
                    // Reset replaces serialPort, so the IsOpen check in the loop condition reads
                    // the new instance.
                    Reset();
                }
            }
        }

        /// <summary>
        /// Close the serial port.
        /// </summary>
        public void Close()
        {
            // Throws if Create was never called or Destroy has run, since serialPort is null then.
            if (!serialPort.IsOpen)
                return;

            Log.Debug(this, $"Close Port: {portName}");
            serialPort.Close();
        }

        public void Reset()
        {
            Log.Debug(this, $"Reset {portName}");
            Destroy();
            Create();
        }

        /// <summary>
        /// Write a string value to the serial port.
        /// </summary>
        public void Write(string command)
        {
            Log.Debug(this, $"Write: {command}");
            // Throws InvalidOperationException if the port is not open.
            serialPort.Write(command);
        }

        public int BytesToRead => serialPort.BytesToRead;

        public int ReadByte()
        {
            // Blocks up to ReadTimeout and then throws TimeoutException if no byte arrives.
            return serialPort.ReadByte();
        }

        #region IDisposable Support

        private bool disposedValue;

        /// <summary>
        /// Only the first call does any work; later calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    Destroy();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        #endregion
    }
}
