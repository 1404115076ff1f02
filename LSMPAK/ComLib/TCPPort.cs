/*
 * Talks to the device over one TCP connection. Open connects, sends an identity query and parses
 * the serial number from the reply. SendLine and SendBytes put a leading 0x1E byte before the
 * outgoing text. SleepUntilReceivedEvent and GetExistingBytes together form the read path. To
 * learn that data has arrived, SleepUntilReceivedEvent may take one byte off the stream and hold
 * it in m_PeekByte; GetExistingBytes hands that byte out first, so reads must go through
 * GetExistingBytes. A receive timeout disposes the stream, and Reconnect then closes it and reruns
 * Open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Diagnostics.Extensions;
using System.Diagnostics;
using System.Text;
using System.IO;
using DebugUtility;
using LSMPAK;

namespace ComLib
{
	class TCPPort:BasePort
	{
		/// <summary>
		/// Device endpoint used by Open and by the ping check in PortExists; Open reads it only at
		/// connect time.
		/// </summary>
		public IPAddress PortAddress = IPAddress.Parse("192.168.1.10");

		private Boolean _disposed;

        protected override void Dispose(Boolean disposing)
        {
            if (!_disposed)
            {
                _disposed = true;
                base.Dispose(disposing);
            }
        }

		TcpClient m_TcpClient;
		NetworkStream m_NetworkStream;
		/// <summary>
		/// Byte taken off the stream by SleepUntilReceivedEvent while it waits, or null when none
		/// is held. GetExistingBytes returns it ahead of anything read later, which keeps the
		/// received bytes complete and in order.
		/// </summary>
		Byte? m_PeekByte = null;

		/// <summary>
		/// The last line sent and the time it was sent, kept only so that log entries show what the
		/// device was last asked.
		/// </summary>
		String LastCommandText = null;
		Int64 LastCommandTime_ms = 0;

		Int64 WaitOne_TimeEnter;
		Int64 WaitOne_TimeReturn;
		Int64 WaitOne_Time;
		Int64 NetworkStream_Read_TimeEnter;
		Int64 NetworkStream_Read_TimeReturn;
		Int64 NetworkStream_Read_Time;

		readonly Boolean DebugFalse = false;

		public TCPPort()
		{
			PortType = enumPortType.TCP;
		}

		~TCPPort()
		{}

        /// <summary>
        /// Connects, applies the base-class timeouts to the stream, then asks the device for its
        /// serial number. Any failure after connecting sets LSMSerNo to "Unknown" and rethrows; a
        /// failure in Connect throws before LSMSerNo is touched.
        /// </summary>
        public override void Open()
        {
            m_TcpClient = new TcpClient();
            m_TcpClient.Connect(new IPEndPoint(PortAddress, 20000));
            m_NetworkStream = m_TcpClient.GetStream();
            m_NetworkStream.WriteTimeout = SendTimeout;
            // ReadTimeout bounds the blocking Read in GetExistingBytes. The asynchronous read in
            // SleepUntilReceivedEvent is bounded separately, by its WaitOne(ReceiveTimeout).
            m_NetworkStream.ReadTimeout  = ReceiveTimeout;

            try
            {
                String CommandText = "GINSP,1000,USBSERIAL";
                SendLine(CommandText);

                String ResponseText = "0INSP,1000,USBSERIAL,";
                // Waits for the first reply byte, then sleeps briefly so more of the line can
                // arrive before GetExistingBytes takes what is there, up to 50 bytes. The wait's
                // result is not checked: after a timeout the stream is disposed, the DataAvailable
                // read inside GetExistingBytes throws ObjectDisposedException, and the catch sets
                // "Unknown".
                SleepUntilReceivedEvent();
                Byte[] ReadBuffer = new Byte[50];
				Thread.Sleep(5);
                Int32 NumberOfBytesRead = this.GetExistingBytes(ReadBuffer, 0, 50);
                String ReceivedText;
                ReceivedText = Encoding.ASCII.GetString(ReadBuffer, 0, NumberOfBytesRead);
                // The first received byte is skipped before comparing. The expected prefix is 21
                // characters long, so in a matching reply the serial number starts at index 22.
                // With a 50-byte buffer that leaves at most 28 characters, including the line end
                // that TrimEnd removes. A reply shorter than 22 bytes makes Substring throw, which
                // ends in the catch.
                if (ReceivedText.Substring(1, ResponseText.Length).Equals(ResponseText))
                {
                    LSMSerNo = ReceivedText.Substring(1 + ResponseText.Length);
                    //改行文字を削除
                    LSMSerNo = LSMSerNo.TrimEnd();
                }
                else
                {
                    LSMSerNo = "Unknown";
                }
            }
            catch (Exception)
            {
                LSMSerNo = "Unknown";
                throw;
            }
        }
		public override void Close()
		{
            if(m_NetworkStream != null)
                m_NetworkStream.Close();
            if(m_TcpClient != null)
                m_TcpClient.Close();
        }

        private Boolean PortExists()
		{
            if (TCPPortsManager.CheckPing(PortAddress.ToString())){
                return true;
            }
            return false;
		}

		/// <summary>
		/// Reruns the full Open, including the serial-number query. Any exception becomes false, so
		/// Reconnect keeps retrying once per second.
		/// </summary>
		private Boolean TryOpen()
		{
		    Boolean TryOpenSuccess=true;

			try
			{
				Open();
			}
			catch(Exception)
			{
				TryOpenSuccess = false;
			}

			return TryOpenSuccess;
		}

        /// <summary>
        /// Waits for the device to stop answering ping, then to answer again, then reopens once per
        /// second. A drop that ping never sees ends the first wait after 15 s, the limit the
        /// interface board reset gives the device on a virtual COM port.
        /// </summary>
        public override async Task Reconnect()
		{
			Stopwatch StopWatch = Stopwatch.StartNew();
			while(PortExists() == true && StopWatch.ElapsedMilliseconds <= 15000)
			{
                await Task.Delay(1000);
			}

			while(PortExists() == false)
			{
                await Task.Delay(1000);
			}

			try
			{
				Close();
			}
			catch(Exception)
			{
			}

			while(TryOpen() == false)
			{
                await Task.Delay(1000);
			}

			//Port re-established
		}
		public override void SendBytes(Byte[] Bytes)
		{	
			// Puts a leading 0x1E byte before the payload: a 4-byte "AB\r\n" goes out as 5 bytes,
			// with 0x1E first. Write blocks for up to the WriteTimeout set in Open.
			Byte[] RSB_Bytes = new Byte[Bytes.Length+1];
			Bytes.CopyTo(RSB_Bytes,1);
			RSB_Bytes[0] = 0x1E;
				
			m_NetworkStream.Write(RSB_Bytes, 0, RSB_Bytes.Length);
		}
		public override void SendLine(String Line)
		{
			LastCommandText = Line;
			LastCommandTime_ms = GlobalStopWatch.Instance.ElapsedMilliseconds;

			// The CRLF terminator is added here, so callers pass the line without it.
			// Encoding.ASCII turns any non-ASCII character into '?'.
			Byte[] LineBytes = Encoding.ASCII.GetBytes(Line + "\r\n");

			SendBytes(LineBytes);
		}
		/// <summary>
		/// Returns true at once if a byte is already held or buffered. Otherwise it starts a
		/// one-byte asynchronous read and waits up to ReceiveTimeout ms for it. An arriving byte is
		/// stored in m_PeekByte. A completed read of 0 bytes means the peer closed, which is
		/// reported as false. After a timeout the stream is disposed, so later calls on it throw
		/// until Open builds a new one.
		/// </summary>
		public override Boolean SleepUntilReceivedEvent()
		{
			if (m_PeekByte != null)
				return true;

			if (m_NetworkStream.DataAvailable)
				return true;

			Boolean	DataIsReceived;

            Byte[] Buffer = new Byte[1];
			IAsyncResult asyncResult = m_NetworkStream.BeginRead(Buffer, 0, 1, null, this);

			WaitOne_TimeEnter = GlobalStopWatch.Instance.ElapsedMicroseconds();

			DataIsReceived = asyncResult.AsyncWaitHandle.WaitOne(ReceiveTimeout);
				
			WaitOne_TimeReturn = GlobalStopWatch.Instance.ElapsedMicroseconds();
			WaitOne_Time = WaitOne_TimeReturn-WaitOne_TimeEnter;

			if (DataIsReceived)
			{
				if (m_NetworkStream.EndRead(asyncResult) > 0)
					m_PeekByte = Buffer[0];
				else
					DataIsReceived = false;
			}
			else
			{
				String InformationString = "SleepUntilReceivedEvent()\r\n"
											+ String.Format("WaitOne_Time = {0}us\r\n", WaitOne_Time)
											+ String.Format("DataIsReceived = {0}\r\n", DataIsReceived)
											+ "before m_NetworkStream.Dispose()";

				OutputDebugInformation(InformationString);

				m_NetworkStream.Dispose();

				OutputDebugInformation("after m_NetworkStream.Dispose()");
			}

			return DataIsReceived;
		}
		/// <summary>
		/// Returns only bytes already received and never waits for more. Example with offset 0 and
		/// count 50: a held byte goes to Bytes[0], and if data is buffered, one Read fills from
		/// index 1 with up to 49 bytes; the result is 1 plus what Read returned. It returns 0 when
		/// count is 0 or less, or when nothing is held or buffered.
		/// </summary>
		public override Int32 GetExistingBytes(Byte[] Bytes, Int32 offset, Int32 count)
		{
			Boolean m_NetworkStream_DataAvailable=false;
			Byte? PreviousPeekByte = null;

			try
			{
				if (count <= 0)
					return 0;
				try
				{
					// DataAvailable is sampled once, before the peek byte is consumed. That sample
					// alone decides whether Read runs, so Read is called only when data was
					// waiting.
					m_NetworkStream_DataAvailable = m_NetworkStream.DataAvailable;
				}
				catch(Exception e)
				{
					OutputExceptionInformation(e	,	"m_NetworkStream.DataAvailable (get Property)\r\n"
                                                    +   String.Format("m_NetworkStream_DataAvailable = {0}\r\n",m_NetworkStream_DataAvailable)
													+ String.Format("m_NetworkStream == null:{0}\r\n",m_NetworkStream==null)											
													);
					throw;
				}
				if(m_PeekByte == null  &&  m_NetworkStream_DataAvailable==false)
				{
					return 0;
				}

				Int32 NumberOfBytesRead=0;

				GlobalObjects.TS_Memory = GlobalObjects.GSW.Elapsed;

				if (m_PeekByte != null)
				{
					Bytes[offset] = m_PeekByte ?? 0;
					PreviousPeekByte = m_PeekByte;
					m_PeekByte = null;
					NumberOfBytesRead = 1;
				}

				Int32 SecondNumberOfBytesRead=-1;

				if (m_NetworkStream_DataAvailable == true)
                {
					// Pre-fills the unread space with backticks, so that if Read throws, the byte
					// dump in the log shows which slots were never written.
					for(Int32 i=offset+NumberOfBytesRead; i<(offset+count);++i)
					{
						Bytes[i] = (Byte)'`';
					}

					NetworkStream_Read_TimeEnter = GlobalStopWatch.Instance.ElapsedMicroseconds();

					try
					{
						SecondNumberOfBytesRead = m_NetworkStream.Read(Bytes, offset+NumberOfBytesRead, count-NumberOfBytesRead);//現在のストリームから、指定したバイト数を指定のオフセットの配列に読み取ります。
						NetworkStream_Read_TimeReturn = GlobalStopWatch.Instance.ElapsedMicroseconds();
					}
					catch(Exception e)
					{
						NetworkStream_Read_TimeReturn = GlobalStopWatch.Instance.ElapsedMicroseconds();
						NetworkStream_Read_Time = NetworkStream_Read_TimeReturn-NetworkStream_Read_TimeEnter;

						OutputExceptionInformation(e	,	String.Format("m_NetworkStream.Read(?, {0}, {1})\r\n", offset+NumberOfBytesRead, count-NumberOfBytesRead) 
                                                        + String.Format("m_PeekByte was {0}\r\n",PreviousPeekByte)
														+ String.Format("m_NetworkStream.DataAvailable was {0}\r\n",m_NetworkStream.DataAvailable)
														+ String.Format("NetworkStream_Read_Time = {0}\r\n",NetworkStream_Read_Time)
														+ String.Format("NumberOfBytesRead = {0}\r\n",SecondNumberOfBytesRead)
														+ "Bytes[]:" + BitConverter.ToString(Bytes, offset, count) + "\r\n"
														+ "Bytes[]:" + Encoding.ASCII.GetString(Bytes, offset, count)
													);
					
						throw;
					}
					
					NumberOfBytesRead += SecondNumberOfBytesRead;
				}

				return NumberOfBytesRead;
			}
			catch(Exception e)
			{
				OutputExceptionInformation(e,String.Format("GetExistingBytes(?, {0}, {1})",offset, count));
				throw;
			}
		}

        /// <summary>
        /// Appends one entry to a text file under the common documents folder; both port classes
        /// write to this same file. The entry holds the last command sent, the caller's details,
        /// the exception and the current call stack with its first three lines dropped. Callers
        /// rethrow afterwards, so a nested failure appears as several entries.
        /// </summary>
        private void OutputExceptionInformation(Exception exception, String OptionalInformation)
        {
            StringBuilder MessageBuilder = new StringBuilder();

            MessageBuilder.AppendLine("Exception Information");
            MessageBuilder.AppendLine("ComLib.TCPPort PortAddress = \"" + PortAddress.ToString() + "\"");
            MessageBuilder.AppendLine("LastCommandText = \"" + LastCommandText + "\""); 
            MessageBuilder.AppendLine(String.Format("LastCommandTime_ms = {0}ms", LastCommandTime_ms));
            MessageBuilder.AppendLine(OptionalInformation);
            MessageBuilder.AppendLine(String.Format("Now = {0:yyyy/MM/dd HH:mm:ss}",DateTime.Now));
            MessageBuilder.AppendLine(String.Format("{0}ms after Startup",GlobalStopWatch.Instance.ElapsedMilliseconds));
            MessageBuilder.AppendLine("Exception.Name = " + exception.GetType().Name);
            MessageBuilder.AppendLine("Exception.Message = " + exception.Message);
            MessageBuilder.AppendLine("Exception.TargetSite.Name = " + exception.TargetSite.Name);
            MessageBuilder.AppendLine("StackTrace = ");
            MessageBuilder.AppendLine(exception.StackTrace);
            var atd = Environment.StackTrace.Split(new string[] { "\r\n" }, StringSplitOptions.None);
            var btd = string.Join("\r\n", atd.Skip(3));
            MessageBuilder.AppendLine(btd);

            String Path = String.Format("{0}\\{1}", System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonDocuments),@"Mivorio\LSMPAK\3.0\ProgramData\UnhandledException.txt");
            using (StreamWriter w = new StreamWriter(Path , true))
            {
                w.WriteLine("################");
                w.WriteLine(MessageBuilder.ToString());
            }
        }

        /// <summary>
        /// Same entry layout as OutputExceptionInformation but without exception fields. It is
        /// written around the stream disposal after a receive timeout.
        /// </summary>
        private void OutputDebugInformation(String OptionalInformation)
        {
            StringBuilder MessageBuilder = new StringBuilder();

            MessageBuilder.AppendLine("Debug Information");
            MessageBuilder.AppendLine("ComLib.TCPPort PortAddress = \"" + PortAddress.ToString() + "\"");
            MessageBuilder.AppendLine("LastCommandText = \"" + LastCommandText + "\""); 
            MessageBuilder.AppendLine(String.Format("LastCommandTime_ms = {0}ms", LastCommandTime_ms));
            MessageBuilder.AppendLine(OptionalInformation);
            MessageBuilder.AppendLine(String.Format("Now = {0:yyyy/MM/dd HH:mm:ss}", DateTime.Now));
            MessageBuilder.AppendLine(String.Format("{0}ms after Startup", GlobalStopWatch.Instance.ElapsedMilliseconds));
            MessageBuilder.AppendLine("StackTrace = ");
            var atd = Environment.StackTrace.Split(new string[] { "\r\n" }, StringSplitOptions.None);
            var btd = string.Join("\r\n", atd.Skip(3));
            MessageBuilder.AppendLine(btd);

            String Path = String.Format("{0}\\{1}", System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonDocuments), @"Mivorio\LSMPAK\3.0\ProgramData\UnhandledException.txt");
            using (StreamWriter w = new StreamWriter(Path, true))
            {
                w.WriteLine("################");
                w.WriteLine(MessageBuilder.ToString());
            }
        }
    }
}
