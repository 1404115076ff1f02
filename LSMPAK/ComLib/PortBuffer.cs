/*
 * Buffers bytes from a port and splits them into fixed-size blocks, CR-LF-terminated text lines or
 * replies to a sent command. Each read first drains every byte the port has ready into an
 * in-memory list, then tries to take what was asked for from the front of it. The Wait methods
 * repeat that read, sleeping on the port's receive event between tries, until they get a result or
 * Timeout_ms runs out; they return null on timeout. SendCommand records the last command so
 * GetResponse and WaitResponse can match replies to it. While the port's ExceptionInRead flag is
 * set, each step appends a trace to a text file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace ComLib
{
    public class PortBuffer : IDisposable
    {
        /// <summary>
        /// Must be assigned before any read or send, since every method dereferences it without a
        /// null check; Dispose disposes it and sets it to null.
        /// </summary>
        public BasePort thePort;
        /// <summary>
        /// Bytes already received but not yet returned to a caller, oldest first; every consumer
        /// removes from the front.
        /// </summary>
        List<byte> BytesBuffer;
        const int PassBufferSize = 2048;
        /// <summary>
        /// Scratch array that each port read fills before the bytes are copied into BytesBuffer.
        /// </summary>
        byte[] PassBuffer = new byte[PassBufferSize];
        /// <summary>
        /// Index in BytesBuffer where GetLine resumes its '\r' search, so bytes already checked are
        /// not scanned again; it must go back to 0 whenever bytes are removed from the front,
        /// because every index then shifts.
        /// </summary>
        int LineDelimiterSearchOffset;

        public bool DumpIsActive = true;
        public double Timeout_ms = 1000.0;

        string LastCommand;
        List<int> ListOfCount;

        #region Initialize
        public PortBuffer()
        {
            this.thePort = null;
            BytesBuffer = new List<byte>();
            LineDelimiterSearchOffset = 0;
            ListOfCount = new List<int>();
            LastCommand = "";
            // Overrides the 1000 ms field initializer, so a new instance waits 3000 ms.
            this.Timeout_ms = 3000.0;
        }
        #region IDisposable Support
        private bool disposedValue = false;

        /// <summary>
        /// Disposes the port only when called from Dispose(); on the finalizer path the port is
        /// left alone, and disposedValue makes repeated calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    this.thePort?.Dispose();
                    this.thePort = null;
                }

                disposedValue = true;
            }
        }

        ~PortBuffer()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
        #endregion

        /// <summary>
        /// Reads from the port in a loop until a read returns 0 bytes, appending each chunk to
        /// BytesBuffer, so one call takes everything the port has ready at that moment.
        /// </summary>
        private void GetExistingBytesOfPortIntoBuffer()
        {
            int SuccessCount = 0;
            int Nbytes = -1;
            List<int> Elements = new List<int>();
            while (true)
            {
                Nbytes = this.thePort.GetExistingBytes(PassBuffer, 0, PassBufferSize);
                SuccessCount++;
                Elements.Add(Nbytes);

                if (Nbytes == 0)
                {
                    break;
                }

                this.BytesBuffer.AddRange(new ArraySegment<byte>(PassBuffer, 0, Nbytes));
                if (DumpIsActive == false)
                {
                    continue;
                }
            }
            // Elements holds every read count, including the final 0, so the trace shows how many
            // chunks arrived, e.g. "2048,100,0".
            if (this.thePort.ExceptionInRead)
            {
                OutputDebugInformation("GetExistingBytesOfPortIntoBuffer\r\nEach GetExistingBytes returned " + string.Join(",", Elements) + " Bytes");
            }
        }

        /// <summary>
        /// Polls GetNBytes until it returns a block or Timeout_ms has passed. The elapsed time is
        /// checked before each sleep, so the real wait can exceed Timeout_ms by one sleep period.
        /// Returns null on timeout.
        /// </summary>
        public byte[] WaitNBytes(int RequestedNumberOfBytes)
        {
            int SuccessCount = 0;
            Stopwatch Timeout = new Stopwatch();
            Timeout.Restart();
            Stopwatch Sleep = new Stopwatch();

            byte[] Nbytes = this.GetNBytes(RequestedNumberOfBytes);
            SuccessCount++;

            if (this.thePort.ExceptionInRead)
            {
                OutputDebugInformation("WaitNBytes\r\n" + string.Format("{0}th GetNBytes returned {1}", SuccessCount, (Nbytes == null ? "null" : BitConverter.ToString(Nbytes))));
            }

            while (Nbytes == null)
            {
                long tt = Timeout.ElapsedMilliseconds;
                if (tt > this.Timeout_ms)
                {
                    if (this.thePort.ExceptionInRead)
                    {
                        OutputDebugInformation(string.Format("WaitNBytes  Timeout {0} > {1}", tt, this.Timeout_ms));
                    }
                    break;
                }

                if (this.thePort.ExceptionInRead)
                {
                    OutputDebugInformation(string.Format("WaitNBytes  Waiting {0} <= {1}", tt, this.Timeout_ms));
                }
                Sleep.Restart();
                // Blocks until the port signals received data, so the loop does not spin.
                this.thePort.SleepUntilReceivedEvent();

                long SleepTime = Sleep.ElapsedMilliseconds;
                Nbytes = this.GetNBytes(RequestedNumberOfBytes);
                SuccessCount++;

                if (this.thePort.ExceptionInRead)
                {
                    OutputDebugInformation("WaitNBytes\r\n"
                      + string.Format("SleepTime = {0}ms\r\n", SleepTime)
                        + string.Format("{0}th GetNBytes returned {1}", SuccessCount, (Nbytes == null ? "null" : BitConverter.ToString(Nbytes))));
                }
            }

            if (this.thePort.ExceptionInRead)
            {
                OutputDebugInformation("WaitNBytes will return " + (Nbytes == null ? "null" : BitConverter.ToString(Nbytes)));
            }
            return Nbytes;
        }

        /// <summary>
        /// Returns exactly the requested number of bytes from the front of the buffer, or null
        /// while fewer are buffered. Nothing is consumed in the null case, so a later call can
        /// succeed once more data arrives.
        /// </summary>
        public byte[] GetNBytes(int RequestedNumberOfBytes)
        {
            GetExistingBytesOfPortIntoBuffer();

            int Count = RequestedNumberOfBytes;

            if (this.BytesBuffer.Count < Count)
            {
                if (this.thePort.ExceptionInRead)
                {
                    OutputDebugInformation("GetNBytes will return null");
                }
                return null;
            }
            byte[] b = this.BytesBuffer.Take(RequestedNumberOfBytes).ToArray();
            this.BytesBuffer = this.BytesBuffer.Skip(RequestedNumberOfBytes).ToList();
            // The front of the buffer was removed, so any saved line-search position is now stale.
            LineDelimiterSearchOffset = 0;
            if (this.thePort.ExceptionInRead)
            {
                OutputDebugInformation("GetNBytes will return " + BitConverter.ToString(b));
            }
            return b;
        }

        /// <summary>
        /// Returns the next line ending in CR LF, without the delimiter, or null if no complete
        /// line is buffered yet. A '\r' that is not followed by '\n' is treated as part of the
        /// line, and the search goes on after it.
        /// </summary>
        public string GetLine()
        {
            GetExistingBytesOfPortIntoBuffer();

            ListOfCount.Add(BytesBuffer.Count);

            int IndexOfTheLineEnd = -1;
            while (true)
            {
                IndexOfTheLineEnd = this.BytesBuffer.IndexOf((byte)'\r', LineDelimiterSearchOffset);

                if (IndexOfTheLineEnd < 0)
                {
                    if (BytesBuffer.Count > 0)
                    {
                        // No '\r' was found up to the end, so the next call starts at the last
                        // byte instead of rescanning the whole buffer.
                        LineDelimiterSearchOffset = BytesBuffer.Count - 1;
                    }
                    else
                    {
                        LineDelimiterSearchOffset = 0;
                    }
                    if (this.thePort.ExceptionInRead)
                    {
                        OutputDebugInformation("GetLine will return null.");
                    }
                    return null;
                }

                // The '\r' is the last buffered byte, so its following byte has not arrived; keep
                // the offset on the '\r' so the next call finds it again and checks what comes
                // after it.
                if (IndexOfTheLineEnd + 1 > this.BytesBuffer.Count - 1)
                {
                    LineDelimiterSearchOffset = IndexOfTheLineEnd;
                    if (this.thePort.ExceptionInRead)
                    {
                        OutputDebugInformation("GetLine will return null.");
                    }
                    return null;
                }

                if (BytesBuffer[IndexOfTheLineEnd + 1] == (byte)'\n')
                {
                    break;//  OK now we have entire line, break out of while(true)
                }
                else
                {
                    LineDelimiterSearchOffset = IndexOfTheLineEnd + 1;
                    //Continue to while(true) top
                }
            }

            ListOfCount.Clear();

            if (this.thePort is TCPPort)
            {
                // For a TCP port the first byte must have its top two bits equal to 01 (0x40 to
                // 0x7F); any other value throws IOException. The byte is then dropped, and the
                // line end index moves back by one to match.
                if ((BytesBuffer[0] & 0b1100_0000) != 0x40)
                {
                    throw new System.IO.IOException();
                }
                BytesBuffer = this.BytesBuffer.Skip(1)/*//Remove the first byte*/.ToList();
                IndexOfTheLineEnd--;
            }

            #region Remove initial RING or STS command
            // If the buffer starts with any one byte followed by "RING,1000,B," or "STS,1000,B,",
            // only that prefix is returned as the line. The rest of the line, including its CR LF,
            // stays buffered for the next call.
            int RemoveCount = -1;
            if ((IndexOfTheLineEnd >= 0x0f)
              && (BytesBuffer[1] == (byte)'R')
              && (BytesBuffer[2] == (byte)'I')
              && (BytesBuffer[3] == (byte)'N')
              && (BytesBuffer[4] == (byte)'G')
              && (BytesBuffer[5] == (byte)',')
              && (BytesBuffer[6] == (byte)'1')
              && (BytesBuffer[7] == (byte)'0')
              && (BytesBuffer[8] == (byte)'0')
              && (BytesBuffer[9] == (byte)'0')
              && (BytesBuffer[10] == (byte)',')
              && (BytesBuffer[11] == (byte)'B')
              && (BytesBuffer[12] == (byte)',')
              )
            {
                // With "xRING,1000,B,5,...", index 13 is '5' and index 14 is ',', so 15 bytes are
                // returned. If index 14 is not a comma, 16 bytes are returned instead.
                if (BytesBuffer[14] == (byte)',')
                {
                    RemoveCount = 0x0f;
                }
                else
                {
                    RemoveCount = 0x10;
                }
            }
            else if ((IndexOfTheLineEnd >= 0x0c)
              && (BytesBuffer[1] == (byte)'S')
              && (BytesBuffer[2] == (byte)'T')
              && (BytesBuffer[3] == (byte)'S')
              && (BytesBuffer[4] == (byte)',')
              && (BytesBuffer[5] == (byte)'1')
              && (BytesBuffer[6] == (byte)'0')
              && (BytesBuffer[7] == (byte)'0')
              && (BytesBuffer[8] == (byte)'0')
              && (BytesBuffer[9] == (byte)',')
              && (BytesBuffer[10] == (byte)'B')
              && (BytesBuffer[11] == (byte)',')
              )
            {
                // "xSTS,1000,B," is exactly 12 bytes, indexes 0 to 11.
                RemoveCount = 0x0c;
            }
            else
            {
                RemoveCount = -1;//  Nothing to remove
            }
            #endregion

            string Line;
            if (RemoveCount >= 0)
            {
                Line = Encoding.ASCII.GetString(BytesBuffer.Take((int)RemoveCount).ToArray());
                BytesBuffer = this.BytesBuffer.Skip(RemoveCount).ToList();
            }
            else
            {
                Line = Encoding.ASCII.GetString(BytesBuffer.Take((int)IndexOfTheLineEnd).ToArray());
                // The line text stops before the '\r'; skipping two more bytes also drops the '\r'
                // and '\n'.
                BytesBuffer = this.BytesBuffer.Skip(IndexOfTheLineEnd + 2)/*//! Note the line had Delimiter so +2*/.ToList();
            }

            LineDelimiterSearchOffset = 0;
            if (this.thePort.ExceptionInRead)
            {
                OutputDebugInformation("GetLine will return \"" + Line + "\".");
            }

            return Line;
        }


        public string WaitLine()
        {
            Stopwatch Timeout = System.Diagnostics.Stopwatch.StartNew();
            string theLine = null;
            theLine = GetLine();
            while ((theLine == null) && (Timeout.ElapsedMilliseconds <= Timeout_ms))
            {
                this.thePort.SleepUntilReceivedEvent();
                theLine = GetLine();
            }
            return theLine;
        }

        /// <summary>
        /// Returns the first buffered line whose text from index 1 on matches the command's text
        /// from index 1 through the end of ",1000". Example: for "#ABC,1000,X", Pos1000 is 4 and
        /// RequestSentence is "ABC,1000". Lines that do not match are read and thrown away. Returns
        /// null if the command has no ",1000" at index 2 or later, or if the buffer runs out of
        /// complete lines first.
        /// </summary>
        public string GetResponseTo(string Command)
        {
            int Pos1000 = Command.IndexOf(",1000");
            // Pos1000 < 2 also covers -1, when ",1000" is not found.
            if (Pos1000 < 2) { return null; }
            {
                string RequestSentence = Command.Substring(1, Pos1000 + 4);

                int SuccessCount = 0;
                string AnswerLine;
                do
                {
                    AnswerLine = GetLine();
                    SuccessCount++;

                    if (this.thePort.ExceptionInRead)
                    {
                        OutputDebugInformation("GetResponseTo\r\n" + string.Format("{0}th GetLine returnd \"{1}\".", SuccessCount, AnswerLine));
                    }
                    if (AnswerLine == null)
                    {
                        if (this.thePort.ExceptionInRead)
                        {
                            OutputDebugInformation("GetResponseTo will return null." + "\r\n" + string.Format("{0}th GetLine returnd \"{1}\".", SuccessCount, AnswerLine));
                        }
                        return null;
                    }
                } while (!((1 + RequestSentence.Length <= AnswerLine.Length) && ((AnswerLine.Substring(1, RequestSentence.Length) == RequestSentence))));

                if (this.thePort.ExceptionInRead)
                {
                    OutputDebugInformation("GetResponseTo will return \"" + AnswerLine + "\"." + "\r\n" + string.Format("{0}th GetLine returnd \"{1}\".", SuccessCount, AnswerLine));
                }
                return AnswerLine;
            }

        }

        /// <summary>
        /// Sends the line and remembers it for GetResponse and WaitResponse. Clearing
        /// ExceptionInRead here turns off trace logging for the exchange that follows.
        /// </summary>
        public void SendCommand(string CommandLine)
        {
            this.thePort.SendLine(CommandLine);
            LastCommand = CommandLine;
            if (this.thePort.ExceptionInRead)
            {
                this.thePort.ExceptionInRead = false;
            }
        }

        public string GetResponse()
        {
            return (GetResponseTo(LastCommand));
        }

        /// <summary>
        /// Retries GetResponseTo until it returns a reply or Timeout_ms passes. Each try can throw
        /// away lines that do not match, so unrelated lines received during the wait are lost.
        /// </summary>
        public string WaitResponseTo(string Command)
        {
            int SuccessCount = 0;
            Stopwatch Sleep = new Stopwatch();

            Stopwatch Timeout = new Stopwatch();
            Timeout.Restart();
            string AnswerLine = this.GetResponseTo(Command);
            SuccessCount++;
            if (this.thePort.ExceptionInRead)
            {
                OutputDebugInformation("WaitResponseTo\r\n" + string.Format("{0}th GetResponseTo returned \"{1}\".", SuccessCount, AnswerLine));
            }
            while (AnswerLine == null)
            {
                long tt = Timeout.ElapsedMilliseconds;
                if (tt > this.Timeout_ms)
                {
                    if (this.thePort.ExceptionInRead)
                    {
                        OutputDebugInformation(string.Format("WaitResponseTo  Timeout {0} > {1}", tt, this.Timeout_ms));
                    }
                    break;
                }
                if (this.thePort.ExceptionInRead)
                {
                    OutputDebugInformation(string.Format("WaitResponseTo  Waiting {0} <= {1}", tt, this.Timeout_ms));
                }
                Sleep.Restart();
                this.thePort.SleepUntilReceivedEvent();
                long SleepTime = Sleep.ElapsedMilliseconds;
                AnswerLine = this.GetResponseTo(Command);
                SuccessCount++;
                if (this.thePort.ExceptionInRead)
                {
                    OutputDebugInformation("WaitResponseTo\r\n" + string.Format("SleepTime = {0}ms\r\n", SleepTime) + string.Format("{0}th GetResponseTo returned \"{1}\".", SuccessCount, AnswerLine));
                }
            }
            if (this.thePort.ExceptionInRead)
            {
                OutputDebugInformation("WaitResponseTo will return \"" + AnswerLine + "\".");
            }
            return AnswerLine;
        }
        /// <summary>
        /// Same timeout loop as WaitResponseTo, but the wait for the receive event runs on a
        /// thread-pool thread, so the awaiting caller is not blocked.
        /// </summary>
        public async Task<string> WaitResponseTo_Async(string Command)
        {
            int SuccessCount = 0;

            Stopwatch Timeout = new Stopwatch();
            Timeout.Restart();
            string AnswerLine = this.GetResponseTo(Command);
            SuccessCount++;
            if (this.thePort.ExceptionInRead)
            {
                OutputDebugInformation("WaitResponseTo\r\n" + string.Format("{0}th GetResponseTo returned \"{1}\".", SuccessCount, AnswerLine));
            }
            while (AnswerLine == null)
            {
                long tt = Timeout.ElapsedMilliseconds;
                if (tt > this.Timeout_ms)
                {
                    if (this.thePort.ExceptionInRead)
                    {
                        OutputDebugInformation(string.Format("WaitResponseTo  Timeout {0} > {1}", tt, this.Timeout_ms));
                    }
                    break;
                }
                if (this.thePort.ExceptionInRead)
                {
                    OutputDebugInformation(string.Format("WaitResponseTo  Waiting {0} <= {1}", tt, this.Timeout_ms));
                }
                await this.WaitReceiveEventByAnotherThread();
                AnswerLine = this.GetResponseTo(Command);
            }
            if (this.thePort.ExceptionInRead)
            {
                OutputDebugInformation("WaitResponseTo will return \"" + AnswerLine + "\".");
            }
            return AnswerLine;
        }

        /// <summary>
        /// Runs the blocking SleepUntilReceivedEvent inside Task.Run so it can be awaited.
        /// </summary>
        public async Task WaitReceiveEventByAnotherThread()
        {
            await Task.Run(() =>
            {
                this.thePort.SleepUntilReceivedEvent();
            }
            );
        }

        public string WaitResponse()
        {
            return (WaitResponseTo(LastCommand));
        }

        public async Task<string> WaitResponse_Async()
        {
            return (await WaitResponseTo_Async(LastCommand));
        }

        /// <summary>
        /// SendCommand must run first: it records LastCommand, which WaitResponse then matches
        /// replies against.
        /// </summary>
        public string SendCommandAndWaitResponse(string CommandLine)
        {
            SendCommand(CommandLine);
            return WaitResponse();
        }

        public async Task<string> SendCommandAndWaitResponse_Async(string CommandLine)
        {
            SendCommand(CommandLine);
            return (await WaitResponse_Async());
        }

        /// <summary>
        /// Appends a trace block with the port's LSMSerNo, the text, the current time and the
        /// milliseconds since startup to UnhandledException.txt under the common documents folder.
        /// The file is opened in append mode and closed on every call.
        /// </summary>
        void OutputDebugInformation(string Text)
        {
            StringBuilder SB = new StringBuilder();
            SB.AppendLine("Debug Information");
            SB.AppendLine("PortBuffer LSMSerNo=" + this.thePort.LSMSerNo);
            SB.AppendLine(Text);
            SB.AppendLine(string.Format("Now = {0:yyyy/MM/dd HH:mm:ss}", DateTime.Now));
            SB.AppendLine(string.Format("{0}ms after Startup", LSMPAK.GlobalStopWatch.Instance.ElapsedMilliseconds));

            using (StreamWriter sw = new StreamWriter(string.Format(@"{0}\{1}", Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), @"Mivorio\LSMPAK\3.0\ProgramData\UnhandledException.txt"), true))
            {
                sw.WriteLine("################");
                sw.WriteLine(SB.ToString());
            }
        }
    }
}
