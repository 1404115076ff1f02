/*
 * LSM_Code turns a judgement code into display text and a range label. For multi-limit judging,
 * each code is a single bit, and the bit's position gives a range number from 1 to 7. That number
 * is compared with the stage count to choose -NG, OK or +NG. Every other method maps codes 1, 2
 * and 4 directly to -NG, OK and +NG and gives no range label.
 */
namespace ComLib
{
/// <summary>
/// ラッパーから渡される判定コードをテキストに変換する
/// </summary>
    public class LSM_Code
    {
        public static string JudgeTextFromCode(ushort Code, enumJudgeMethod Method, int NumberOfStages, out string StrRange)
        {
            int intRangeNo;
            string s;

            switch(Method)
            {
                case enumJudgeMethod.MultiLimit:

                    // Code 8 gives range 4. With NumberOfStages = 4 the result is "+NG" and "R4".
                    // With 5 stages the result is "OK".
                    switch(Code)
                    {
                        case 0: intRangeNo = -1; break;
                        case 1: intRangeNo = 1; break;
                        case 2: intRangeNo = 2; break;
                        case 4: intRangeNo = 3; break;
                        case 8: intRangeNo = 4; break;
                        case 16: intRangeNo = 5; break;
                        case 32: intRangeNo = 6; break;
                        case 64: intRangeNo = 7; break;
                        default: intRangeNo = -1; break;
                    }

                    // A range above the stage count gives blank text, but StrRange is still filled
                    // in. For example, code 64 with 5 stages returns " " and "R7".
                    if(intRangeNo < 1)
                        s = " ";
                    else if(intRangeNo == 1)
                        s = "-NG";
                    else if(intRangeNo < NumberOfStages)
                        s = "OK";
                    else if(intRangeNo == NumberOfStages)
                        s = "+NG";
                    else 
                        s = " ";
                    break;

                default:
                    // Setting the range to -1 makes StrRange a blank for every non-multi-limit
                    // method.
                    intRangeNo = -1;
                    switch(Code)
                    {
                        case 0: s = " "; break;
                        case 1: s = "-NG"; break;
                        case 2: s = "OK"; break;
                        case 4: s = "+NG"; break;
                        default: s = " "; break;
                    }
                    break;
            }

            if(intRangeNo >= 1)
                StrRange = string.Format("R{0}", intRangeNo);
            else
                StrRange = " ";

            return s;

       }
    }
}
