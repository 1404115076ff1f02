/*
 * These types hold parsed device replies. GFUNC carries flags and averaging limits. GRING_B is a
 * tree: a response holds parameter sets, and each set holds measured results. TextDump walks the
 * tree and emits nested "name = value" lines. CSVLines flattens it into rows keyed by serial
 * number and parameter-set number. Every loop is bounded by the stored count fields, not by array
 * lengths, so each count must not exceed its array.
 */
using System.Linq;
using System.Text;

namespace ComLib
{
    public class class_GFUNC_Response
    {
        public int ReturnCode;
        public enumFunctionFlags FunctionFlags;
        public enumSegmentFlags SegmentFlags;
        public int AveragingMinimum;
        public int AveragingMaximum;        
    }

    public class class_GRING_B_Response
    {
        public int NumberOfBytes;
        public int NumberOfParameterSets;
        public class_GRING_B_Response_ParameterSet[] ParameterSets;
        public string TextDump()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(string.Format("NumberOfBytes = {0}\r\n", NumberOfBytes));
            sb.Append(string.Format("NumberOfParameterSets = {0}\r\n", NumberOfParameterSets));
            // The loop is bounded by NumberOfParameterSets, not ParameterSets.Length, so the two
            // must agree.
            for (int i = 0; i <= NumberOfParameterSets - 1; i++)
            {
                sb.Append(string.Format("ParameterSets[{0}] =\r\n", i));
                sb.Append(ParameterSets[i].TextDump());
            }
            return sb.ToString();
        }
        /// <summary>
        /// Returns null when the first set reports zero or fewer results. It needs at least one
        /// parameter set, and every set must hold at least as many results as the first.
        /// </summary>
        public string CSVLines(int FirstSerNo)
        {

            int N = ParameterSets[0].NumberOfResults;
            if (N <= 0)
                return null;

            int SerNo = FirstSerNo;

            StringBuilder sb = new StringBuilder();
            // Results are the outer loop and sets the inner loop, so one measurement's rows stay
            // together. For example, with FirstSerNo 1, two sets P01/P02 and N = 2, the rows are
            // 0001 P01, 0001 P02, 0002 P01, 0002 P02.
            for (int i = 0; i <= N - 1; i++)
            {
                for (int j = 0; j <= NumberOfParameterSets - 1; j++)
                {
                    // Produces a prefix such as "0007, P03, ", which CSVFields then extends with
                    // something like "12.5, L2".
                    sb.Append(string.Format("{0:0000}, ", SerNo) + string.Format("P{0:00}, ", ParameterSets[j].ParameterSetNumber));
                    sb.Append(ParameterSets[j].Results[i].CSVFields());
                    sb.AppendLine();
                }
                // The serial number advances once per result index, not once per row.
                SerNo++;
            }
            return sb.ToString();
        }

    }

    public class class_GRING_B_Response_ParameterSet
    {
        public int ParameterSetNumber;
        public enumLSMStatus StatusHistory;
        public enumLSMError ErrorStatusHistory;
        public int BufferEmptySize;
        public int NumberOfResults;
        public class_GRING_B_Response_Result[] Results;
        public string TextDump()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(string.Format("ParameterSetNumber = {0}\r\n", ParameterSetNumber));
            sb.Append(string.Format("StatusHistory = {0}\r\n", StatusHistory));
            sb.Append(string.Format("ErrorStatusHistory = {0}\r\n", ErrorStatusHistory));
            sb.Append(string.Format("BufferEmptySize = {0}\r\n", BufferEmptySize));
            sb.Append(string.Format("NumberOfResults = {0}\r\n", NumberOfResults));
            // As in the parent dump, NumberOfResults bounds the loop, not Results.Length.
            for (int i = 0; i <= NumberOfResults - 1; i++)
            {
                sb.Append(string.Format("Results[{0}] =\r\n", i));
                sb.Append(Results[i].TextDump());
            }
            return sb.ToString();
        }

    }

    public class class_GRING_B_Response_Result
    {
        public float MeasuredValue;
        public ushort Judge;
        public ushort DataStatus;
        public string TextDump()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(string.Format("MeasuredValue = {0}\r\n", MeasuredValue));
            sb.Append(string.Format("Judge = {0}\r\n", Judge));
            sb.Append(string.Format("DataStatus = {0}\r\n", DataStatus));
            return sb.ToString();
        }
        public string CSVFields()
        {
            // Judge is written as its raw integer code after "L". It is not converted to OK/NG
            // text here.
            return string.Format("{0}, L{1:0}", MeasuredValue, Judge);

        }
    }

}
