/*
 * Drives the device through a serial port and offers the same operations as the TCP port. Open
 * copies PortName into the SerialPort and configures it. SleepUntilReceivedEvent arms a flag and
 * waits on a CountdownEvent, which DataReceivedHandler signals from a SerialPort worker thread.
 * GetExistingBytes then reads whatever is buffered and may turn a read timeout into an empty
 * result. Reconnect waits until the port fails, then reopens the same SerialPort object with its
 * earlier settings. Most steps log to the shared file and rethrow, so one failure can leave
 * several nested entries.
 */
using System;
using System.Text;
using System.IO.Ports;
using System.Threading.Tasks;
using System.Threading;
using System.Diagnostics;
using System.Diagnostics.Extensions;
using System.IO;
using System.Linq;
using DebugUtility;
using LSMPAK;

namespace ComLib
{
	class VCPPort:BasePort
	{
		/// <summary>
		/// Must be set before Open, which copies it into the SerialPort.
		/// </summary>
		public String PortName;

		/// <summary>
		/// Starts with a count of 1. Reset returns it to 1, and a single Signal sets it, which
		/// wakes SleepUntilReceivedEvent.
		/// </summary>
		private readonly CountdownEvent cdeReceive=new CountdownEvent(1);

		SerialPort thePort;
		/// <summary>
		/// Armed by SleepUntilReceivedEvent and cleared by the handler, so a burst of DataReceived
		/// events gives at most one Signal per wait. Open clears it, so events before the first
		/// wait are ignored.
		/// </summary>
		Boolean DataReceivedEventHandler_IsActive;
		String LastCommandText = null;
		Int64 LastCommandTime_ms = 0;
		/// <summary>
		/// BytesToRead as seen by the last GetExistingBytes call whose read timeout was turned into
		/// an empty result. It is -1 until then and is used only in log text.
		/// </summary>
		Int32 Previous_bytesToRead=-1;
		bool PortIsOpenBeforeMethod;
		bool PortIsOpenAfterMethod;
		Int64 SerialPort_Read_TimeEnter;
		Int64 SerialPort_Read_TimeReturn;
		Int64 SerialPort_Read_Time;

		readonly bool DebugFalse = false;

		public VCPPort()
		{
			try
			{
				PortType = enumPortType.VCP;
				
				try
				{
					if(DebugFalse){throw new TimeoutException();}
				
					thePort = new SerialPort();
				}
				catch(Exception e)
				{
					OutputExceptionInformation(e,"new System.IO.Ports.SerialPort()");
					throw;
				}

				try
				{
					if(DebugFalse){throw new TimeoutException();}
				
					// WriteLine appends this CRLF to every line sent.
					thePort.NewLine = "\r\n";
				}
				catch(Exception e)
				{
					OutputExceptionInformation(e,"thePort.NewLine = \"\\r\\n\"");
					throw;
				}
			}
			catch(Exception e)
			{
				OutputExceptionInformation(e,"VCPPort()");
				throw;
			}
		}

		~VCPPort()
		{
			try
			{
				if(DebugFalse){throw new TimeoutException();}
			
				thePort = null;
			}
			catch(Exception e)
			{
				OutputExceptionInformation(e,"thePort = null\r\n~VCPPort()");
				throw;
			}
		}
		/// <summary>
		/// Each setting is wrapped on its own, so the log names the exact step that failed.
		/// Reconnect reopens through thePort.Open rather than this method, so the timeouts,
		/// threshold and DataReceived subscription set here carry over.
		/// </summary>
		public override void Open()
		{
			try
			{
				DataReceivedEventHandler_IsActive = false;

				try
				{
					if(DebugFalse){throw new TimeoutException();}
				
					thePort.PortName = PortName;
				}
				catch(Exception e)
				{
					OutputExceptionInformation(e,"thePort.PortName = \"" + PortName + "\";");
					throw;
				}

				try
				{
					if(DebugFalse){throw new TimeoutException();}
				
					thePort.Open();
				}
				catch(Exception e)
				{
					OutputExceptionInformation(e,"thePort.Open();");
					throw;
				}

				try
				{
					if(DebugFalse){throw new TimeoutException();}
				
					thePort.WriteTimeout = SendTimeout;
				}
				catch(Exception e)
				{
					OutputExceptionInformation(e,String.Format("thePort.WriteTimeout = {0};", SendTimeout));
					throw;
				}

				try
				{
					if(DebugFalse){throw new TimeoutException();}
				
					// A 1 ms read timeout makes Read in GetExistingBytes give up almost at once.
					// SleepUntilReceivedEvent waits for this same value, so after Open its wait
					// lasts at most 1 ms.
					thePort.ReadTimeout = 1;
				}
				catch(Exception e)
				{
					OutputExceptionInformation(e,String.Format("thePort.ReadTimeout = {0};", 1));
					throw;
				}
				
				try
				{
					if(DebugFalse){throw new TimeoutException();}
				
					// DataReceived can fire as soon as a single byte is buffered.
					thePort.ReceivedBytesThreshold = 1;
				}
				catch(Exception e)
				{
					OutputExceptionInformation(e,"thePort.ReceivedBytesThreshold = 1;");
					throw;
				}

				try
				{
					if(DebugFalse){throw new TimeoutException();}
				
					thePort.DataReceived += DataReceivedHandler;
				}
				catch(Exception e)
				{
					OutputExceptionInformation(e,"thePort.DataReceived += DataReceivedHandler;");
					throw;
				}
			}
			catch(Exception e)
			{
				OutputExceptionInformation(e,"Open()");
				throw;
			}
		}

		public override void Close()
		{
			try
			{
				if(DebugFalse){throw new TimeoutException();}
			
				thePort.Close();
			}
			catch(Exception e)
			{
				OutputExceptionInformation(e,"thePort.Close();\r\nClose()");
				throw;
			}
		}

		/// <summary>
		/// Any exception from reading BytesToRead counts as not alive, for example on a closed or
		/// removed port; the value read is discarded.
		/// </summary>
		private Boolean PortIsAlive()
		{
			try
			{
				if(DebugFalse){throw new TimeoutException();}
			
				Boolean PortIsAlive = true;

				try
				{
					Int32 _bytesToRead = thePort.BytesToRead;
				}
				catch(Exception)
				{
					PortIsAlive = false;
				}

				return PortIsAlive;
			}
			catch(Exception e)
			{
				OutputExceptionInformation(e,"PortIsAlive()");
				throw;
			}
		}

		/// <summary>
		/// Reopens the existing SerialPort object, keeping its settings and event subscription.
		/// Failure is reported as false so Reconnect can retry.
		/// </summary>
		private Boolean TryOpen()
		{
			try
			{
				if(DebugFalse){throw new TimeoutException();}
			
				Boolean TryOpenSuccess=true;

				try
				{
					thePort.Open();
				}
				catch(Exception)
				{
					TryOpenSuccess = false;
				}

				return TryOpenSuccess;
			}
			catch(Exception e)
			{
				OutputExceptionInformation(e,"TryOpen()");
				throw;
			}
		}

        /// <summary>
        /// Has no time limit, unlike the TCP version. The first loop ends only once BytesToRead
        /// throws, checked every second. The reopen loop then retries every second until
        /// thePort.Open succeeds.
        /// </summary>
        public override async Task Reconnect()
		{
			try
			{
				if(DebugFalse){throw new TimeoutException();}
			

				while(PortIsAlive() == true)
				{
					await Task.Delay(1000);
				}

				try
				{
					// Errors from Close are ignored, since the port has already failed.
					thePort.Close();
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
			catch(Exception e)
			{
				OutputExceptionInformation(e,"public override async Task Reconnect()");
				throw;
			}
		}


		public override void SendBytes(Byte[] Bytes)
		{
			// Raw bytes are logged as hex: sending {0x01, 0xAB} records "Bytes:01-AB".
			LastCommandText = String.Format("Bytes:{0}", BitConverter.ToString(Bytes));
			LastCommandTime_ms = GlobalStopWatch.Instance.ElapsedMilliseconds;

			// IsOpen is recorded before the write and again after a failure, and both values go
			// into the log entry.
			PortIsOpenBeforeMethod = thePort.IsOpen;

			try
			{
				if(DebugFalse){throw new TimeoutException();}
			
				thePort.Write(Bytes,0,Bytes.Length);
			}
			catch(Exception e)
			{
				PortIsOpenAfterMethod = thePort.IsOpen;

              OutputExceptionInformation(e
										 ,String.Format("thePort.Write({0}, 0, {1})\r\n", BitConverter.ToString(Bytes), Bytes.Length) 
                                           + String.Format("PortIsOpenBeforeMethod = {0}\r\n",PortIsOpenBeforeMethod)
                                           + String.Format("PortIsOpenAfterMethod = {0}\r\n",PortIsOpenAfterMethod)
                                           + String.Format("SendBytes({0}", BitConverter.ToString(Bytes))
                                           );
				throw;
			}
		}

		public override void SendLine(String Line)
		{
			LastCommandText = Line;
			LastCommandTime_ms = GlobalStopWatch.Instance.ElapsedMilliseconds;

			PortIsOpenBeforeMethod = thePort.IsOpen;

			try
			{
				if(DebugFalse){throw new TimeoutException();}
			
				// SerialPort encodes with its Encoding property, ASCII unless changed elsewhere,
				// and appends NewLine.
				thePort.WriteLine(Line);
			}
			catch(Exception e)
			{
				PortIsOpenAfterMethod = thePort.IsOpen;

                OutputExceptionInformation(e
                                           ,String.Format("thePort.WriteLine(\"{0}\")\r\n", Line) 
                                           + String.Format("PortIsOpenBeforeMethod = {0}\r\n",PortIsOpenBeforeMethod)
                                           + String.Format("PortIsOpenAfterMethod = {0}\r\n",PortIsOpenAfterMethod)
										   + String.Format("SendLine(\"{0}\")", Line)
                                           );

				throw;
			}			
		}
		
		/// <summary>
		/// Returns true at once when bytes are already buffered. Otherwise Reset must come before
		/// arming the flag. If the flag were armed first, the handler could Signal before Reset,
		/// and Reset would erase that signal. The wait uses thePort.ReadTimeout and returns false
		/// when no event arrives in that time.
		/// </summary>
		public override Boolean SleepUntilReceivedEvent()
		{
			try
			{
				Int32 bytesToRead;
			
				try
				{
					if(DebugFalse){throw new TimeoutException();}
				
					bytesToRead = thePort.BytesToRead;
				}
				catch(Exception e)
				{
					OutputExceptionInformation(e,"bytesToRead = thePort.BytesToRead;");
					throw;
				}

				if(bytesToRead > 0)
				{
					return true;
				}

				cdeReceive.Reset();
				DataReceivedEventHandler_IsActive = true;
				Boolean ReceiveEventOrTimeout = cdeReceive.Wait(thePort.ReadTimeout);
				return ReceiveEventOrTimeout;
			}
			catch(Exception e)
			{
				OutputExceptionInformation(e,"public override Boolean SleepUntilReceivedEvent()");
				throw;
			}
		}

		/// <summary>
		/// Runs on a SerialPort worker thread. It disarms itself before signalling, so later events
		/// in the same burst return early. It also skips Signal when the event is already set,
		/// because Signal on a CountdownEvent whose count is 0 throws InvalidOperationException.
		/// </summary>
		void DataReceivedHandler(Object sender, SerialDataReceivedEventArgs e)
		{
			try
			{
				if(DebugFalse){throw new TimeoutException();}
			
				if(DataReceivedEventHandler_IsActive == false)
				{
					return;
				}

				DataReceivedEventHandler_IsActive = false;

				if(cdeReceive.IsSet == true)
				{
					return;
				}

				cdeReceive.Signal();
			}
			catch(Exception e2)
			{
				OutputExceptionInformation(e2,"private void DataReceivedHandler(sendor, e)");
				throw;
			}
		}

		/// <summary>
		/// Reads only what the driver has buffered. It returns 0 at once when BytesToRead is 0;
		/// otherwise one Read takes up to count bytes of what is available. A read timeout is
		/// rethrown only in some cases, set out in the TimeoutException branch.
		/// </summary>
		public override Int32 GetExistingBytes(Byte[] Bytes, Int32 offset, Int32 count)
		{
			try
			{
				Int32 NumberOfBytesRead=0;

				PortIsOpenBeforeMethod = thePort.IsOpen;

				Int32 bytesToRead;
			
				try
				{
					if(DebugFalse){throw new TimeoutException();}
				
					bytesToRead=-1;
					bytesToRead = thePort.BytesToRead;
				}
				catch(Exception e)
				{
					PortIsOpenAfterMethod = thePort.IsOpen;
                    OutputExceptionInformation(e
											, "thePort.BytesToRead\r\n"
                                           + String.Format("PortIsOpenBeforeMethod = {0}\r\n",PortIsOpenBeforeMethod)
                                           + String.Format("PortIsOpenAfterMethod = {0}",PortIsOpenAfterMethod)
						);
					throw;
				}

				if(bytesToRead == 0)
				{
					return 0;
				}

				GlobalObjects.TS_Memory = GlobalObjects.GSW.Elapsed;

				Int32 ReadResult = -1;
				NumberOfBytesRead = -1;
				// Sets the range for the backtick pre-fill, which lets the log dumps show slots
				// that Read never wrote. Example with offset 0 and count 50: 10 buffered bytes
				// give LastIndex 10, filling indices 0 to 10. With 80 buffered bytes, LastIndex is
				// clamped from 80 to 49, filling 0 to 49. The logs dump the same range.
				Int32 LastIndex = offset + bytesToRead;

				if(LastIndex > (offset+count-1))
				{
					LastIndex = offset+count-1;
				}

				for(Int32 i=offset; i<=LastIndex;++i)
				{	
					Bytes[i] = (Byte)'`';
				}

				SerialPort_Read_TimeEnter = GlobalStopWatch.Instance.ElapsedMicroseconds();

				PortIsOpenAfterMethod = thePort.IsOpen;

				try
				{
					if(DebugFalse){throw new TimeoutException();}
				
					// Read may take up to count bytes from offset, whatever bytesToRead was.
					NumberOfBytesRead = thePort.Read(Bytes,offset,count);

					SerialPort_Read_TimeReturn = GlobalStopWatch.Instance.ElapsedMicroseconds();
				}
				catch(TimeoutException te)
				{
					SerialPort_Read_TimeReturn = GlobalStopWatch.Instance.ElapsedMicroseconds();
					SerialPort_Read_Time = SerialPort_Read_TimeReturn - SerialPort_Read_TimeEnter;
					

					PortIsOpenAfterMethod = thePort.IsOpen;

                    ReadResult = -1;
                    ReadResult = thePort.BytesToRead;

					// The buffer is empty after the timeout, so the method logs, sets
					// ExceptionInRead and returns 0 instead of throwing. ExceptionInRead marks
					// that this 0 followed a timeout, unlike the early return for an empty buffer.
					if(ReadResult == 0)
					{
						OutputExceptionInformation(te
											,String.Format("thePort.Read(?, {0}, {1})\r\n", offset, count) 
											+ String.Format("PortIsOpenBeforeMethod = {0}\r\n",PortIsOpenBeforeMethod)
											+ String.Format("PortIsOpenAfterMethod = {0}\r\n",PortIsOpenAfterMethod)
											+ String.Format("Previous thePort.BytesToRead returned {0}.\r\n",Previous_bytesToRead)
											+ String.Format("thePort.BytesToRead returned {0} Before Read.\r\n",bytesToRead)
											+ String.Format("thePort.BytesToRead returned {0} After Read.\r\n",ReadResult)
											+ String.Format("SerialPort_Read_Time = {0} us \r\n",SerialPort_Read_Time)
											+ String.Format("NumberOfBytesRead = {0}\r\n",NumberOfBytesRead)
											+ "Bytes[] " + BitConverter.ToString(Bytes, offset, LastIndex-offset+1) + "\r\n"
											+ "Bytes[] " + Encoding.ASCII.GetString(Bytes, offset, LastIndex-offset+1) 
											+ "\r\nNot Throw Exception, Return Empty Data"
										   );

						Previous_bytesToRead = bytesToRead;
						ExceptionInRead = true;
						NumberOfBytesRead = 0;
					}
					else
					{
						OutputExceptionInformation(te,String.Format("thePort.Read(?, {0}, {1})\r\n", offset, count) 
											+ String.Format("PortIsOpenBeforeMethod = {0}\r\n",PortIsOpenBeforeMethod)
											+ String.Format("PortIsOpenAfterMethod = {0}\r\n",PortIsOpenAfterMethod)
											+ String.Format("Previous thePort.BytesToRead returned {0}.\r\n",Previous_bytesToRead)
											+ String.Format("thePort.BytesToRead returned {0} Before Read.\r\n",bytesToRead)
											+ String.Format("thePort.BytesToRead returned {0} After Read.\r\n",ReadResult)
											+ String.Format("SerialPort_Read_Time = {0} us \r\n",SerialPort_Read_Time)
											+ String.Format("NumberOfBytesRead = {0}\r\n",NumberOfBytesRead)
											+ "Bytes[] " + BitConverter.ToString(Bytes, offset, LastIndex-offset+1) + "\r\n"
											+ "Bytes[] " + Encoding.ASCII.GetString(Bytes, offset, LastIndex-offset+1)  + "\r\n"
											);


						// Bytes are still buffered after the timeout, so BytesToRead is polled
						// about every millisecond. If the buffer empties, the result is again 0
						// with ExceptionInRead set. If it still holds data after more than 100 ms,
						// the TimeoutException is rethrown. Example: bytes present at 5 ms and
						// gone at 6 ms give 0; bytes still present at 101 ms rethrow.
						Stopwatch swTimeoutTest = Stopwatch.StartNew();

						Int32 ReadResult2=Int32.MaxValue;
						Int64 ElapsedTime = -999;
						while (true)
						{
							Thread.Sleep(1);

							ReadResult2 = thePort.BytesToRead;
							ElapsedTime = swTimeoutTest.ElapsedMilliseconds;
							
							if(ReadResult2 != 0)
							{
								if(ElapsedTime > 100)
								{					
									OutputExceptionInformation(te,	String.Format("thePort.Read(?, {0}, {1})\r\n", offset, count) 
																	+ String.Format("BytesToRead = {0} {1}ms later\r\n",ReadResult2,ElapsedTime)
																	+ "Rethrow Exception"
																	);
									throw;
								}
							}
							else
							{
								break;
							}

						}

						OutputExceptionInformation(te,	String.Format("thePort.Read(?, {0}, {1})\r\n", offset, count) 
														+ String.Format("BytesToRead = {0} {1}ms later\r\n",ReadResult2,ElapsedTime)
														+ "Not Throw Exception, Return Empty Data"
														);

						Previous_bytesToRead = bytesToRead;
						ExceptionInRead = true;
						NumberOfBytesRead = 0;
					}
				}
				catch (Exception e)
				{
					// Any other read failure is logged with the buffer count before and after the
					// read, then rethrown.
					SerialPort_Read_TimeReturn = GlobalStopWatch.Instance.ElapsedMicroseconds();
					SerialPort_Read_Time = SerialPort_Read_TimeReturn - SerialPort_Read_TimeEnter;

					PortIsOpenAfterMethod = thePort.IsOpen;

                    ReadResult = -1;
                    ReadResult = thePort.BytesToRead;

                    OutputExceptionInformation(e
                                               ,String.Format("thePort.Read(?, {0}, {1})\r\n", offset, count)
                                               + String.Format("PortIsOpenBeforeMethod = {0}\r\n",PortIsOpenBeforeMethod)
                                               + String.Format("PortIsOpenAfterMethod = {0}\r\n",PortIsOpenAfterMethod)
											   + String.Format("Previous thePort.BytesToRead returned {0}.\r\n",Previous_bytesToRead)
                                               + String.Format("thePort.BytesToRead returned {0} Before Read.\r\n",bytesToRead)
                                               + String.Format("thePort.BytesToRead returned {0} After Read.\r\n",ReadResult)
											   + String.Format("SerialPort_Read_Time = {0} us \r\n",SerialPort_Read_Time)
                                               + String.Format("NumberOfBytesRead = {0}\r\n",NumberOfBytesRead)
                                               + "Bytes[] " + BitConverter.ToString(Bytes, offset, LastIndex-offset+1) + "\r\n"
                                               + "Bytes[] " + Encoding.ASCII.GetString(Bytes, offset, LastIndex-offset+1) 
                                               + "\r\nRethrow Exception"
                        );
				
					throw;
				}
				
				
				return NumberOfBytesRead;
			}
			catch(Exception e)
			{
				// The outer catch adds one more entry naming this call, including for exceptions
				// already logged above.
				OutputExceptionInformation(e,String.Format("GetExistingBytes(?, {0}, {1})",offset, count));
				throw;
			}
		}

        /// <summary>
        /// Same entry layout as the TCP port's log method, but keyed by PortName, and appended to
        /// the same shared file.
        /// </summary>
        private void OutputExceptionInformation(Exception exception, String OptionalInformation)
        {
            StringBuilder MessageBuilder = new StringBuilder();

            MessageBuilder.AppendLine("Exception Information");
            MessageBuilder.AppendLine("ComLib.VCPPort PortName = \"" + PortName + "\"");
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

            String Path = String.Format("{0}\\{1}", System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonDocuments), @"Mivorio\LSMPAK\3.0\ProgramData\UnhandledException.txt");
            using (StreamWriter w = new StreamWriter(Path, true))
            {
                w.WriteLine("################");
                w.WriteLine(MessageBuilder.ToString());
            }
        }
    }
}
