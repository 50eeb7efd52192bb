/*
 * Matches string values against simple patterns for levels, versions, supported-system codes and
 * OS languages, each through a static method that returns true or false. Level and system patterns
 * use '*' as a wildcard at the start, end or middle of the pattern. Version patterns use '^' to
 * set an inclusive lower bound, upper bound or both. Those bounds are decided by smallerEqual and
 * biggerEqual, which first cut both strings to their leading run of digits, dots and commas with
 * validateVersion and then compare the parts as numbers. No state is kept between calls besides
 * the shared logger, and Main only prints sample results of parseSupportedSystems.
 */
using System;
using Rendavan.Util.Log;
using Telrevex.Util.Log;

namespace Rendavan.Gur
{
    public class LevelVersionParser
    {
        /// <summary>
        /// Single logger instance shared by every method here; all messages are written at level
        /// FINE.
        /// </summary>
        private static RendavanLogger rendavanLog = RendavanLogger.Instance;

        /// <summary>
        /// Null arguments are treated as empty strings, and two empty strings give false. The
        /// pattern's shape picks the test: '*text*' looks for text anywhere in the value, 'text*'
        /// for a prefix and '*text' for a suffix. A pattern without a leading or trailing '*' must
        /// equal the value exactly, so a '*' in its middle is matched literally.
        /// </summary>
        public static bool parseLevel(string pattern, string val)
        {
            string LEVEL_EVAL_MATCH = "*";

            if (pattern == null)
                pattern = "";
                if (val == null)
                val = "";

            rendavanLog.Logger.Log(Level.FINE, "Pattern Received: '" + pattern + "', Value Received: '" + val + "'");

            int valLen = val.Length;
            int patLen = pattern.Length;
            bool result = false;

            //Is trying to compare two empty strings...
            if (val.Equals("") && pattern.Equals(""))            
                return result;            

            // Both ends are checked first, so '*ab*' is not handled by the prefix or suffix
            // branches below. For the pattern '*', subIndex stays 0 because Length - 2 is -1, so
            // the inner text is empty and any value, even an empty one, matches at offset 0.
            if (pattern.StartsWith(LEVEL_EVAL_MATCH) && pattern.EndsWith(LEVEL_EVAL_MATCH))
            {
                int subIndex = 0;
                if (pattern.Length - 2 >= 0)
                    subIndex = pattern.Length - 2;

                string newPattern = pattern.Substring(1, subIndex);
                // lastOffset is the last start index where the inner text still fits. For '*ab*'
                // against 'xaby' it is 4 - 2 = 2, so offsets 0 to 2 are tried and 'ab' is found at
                // 1. A value shorter than the inner text gives a negative lastOffset, the loop
                // never runs and the result stays false.
                int lastOffset = valLen - subIndex;

                for (int i = 0; i <= lastOffset; i++)
                {
                    if (newPattern.Equals(val.Substring(i, newPattern.Length)))
                    {
                        result = true;
                        // Moving i past lastOffset ends the loop after the first match.
                        i = lastOffset + 1;
                    }
                }
            }
            else if (pattern.EndsWith(LEVEL_EVAL_MATCH))
            {
                int subIndex = pattern.Length - 1;
                string newPattern = pattern.Substring(0, subIndex);

                if (val.StartsWith(newPattern))
                    result = true;
                else if (pattern.EndsWith("." + LEVEL_EVAL_MATCH) && !result)
                {
                    // Fallback for patterns ending in '.*': the trailing dot is dropped as well,
                    // so '1.2.*' accepts '1.2' as well as '1.2.3'.
                    rendavanLog.Logger.Log(Level.FINE, "Level Parser second check!!!");
                    if (val.StartsWith(newPattern.Substring(0, newPattern.Length - 1)))
                        result = true;
                }
            }
            else if (pattern.StartsWith(LEVEL_EVAL_MATCH))
            {
                // Substring(1, Length - 1) keeps everything after the leading '*', so '*abc' tests
                // that the value ends with 'abc'.
                int subIndex = pattern.Length - 1;
                string newPattern = pattern.Substring(1, subIndex);

                if (val.EndsWith(newPattern))
                    result = true;
            }
            else
            {
                // Plain string equality, so the comparison is ordinal and case-sensitive.
                result = val.Equals(pattern);
            }

            rendavanLog.Logger.Log(Level.FINE, "Comparation Result: " + result);
            
            return result;
        }

        private static string validateVersion(string ver)
        {
            int len = ver.Length;
            bool cont = true;

            for (int i = 0; i < ver.Length && cont != false; i++)
            {
                if (ver.ToCharArray()[i] != '0' &&
                    ver.ToCharArray()[i] != '1' &&
                    ver.ToCharArray()[i] != '2' &&
                    ver.ToCharArray()[i] != '3' &&
                    ver.ToCharArray()[i] != '4' &&
                    ver.ToCharArray()[i] != '5' &&
                    ver.ToCharArray()[i] != '6' &&
                    ver.ToCharArray()[i] != '7' &&
                    ver.ToCharArray()[i] != '8' &&
                    ver.ToCharArray()[i] != '9' &&
                    ver.ToCharArray()[i] != '.' &&
                    ver.ToCharArray()[i] != ',')
                {
                    // Recording the first disallowed index and clearing cont ends the loop there,
                    // so later characters are not examined.
                    len = i;
                    cont = false;
                    
                }
            }

            return ver.Substring(0,len);
        }

        private static bool smallerEqual(string pattern, string val)
        {
            rendavanLog.Logger.Log(Level.FINE, "Receive:\nPattern: " + pattern + "\nValue: " + val);
            char sep = '.';
            pattern = validateVersion(pattern);
            val = validateVersion(val);

            // The separator comes from the pattern only: a comma anywhere in it makes ',' the
            // separator for both strings, otherwise '.' is used.
            if (pattern.IndexOf(',') == -1)
                sep = '.';
            else
                sep = ',';

          
            
            bool noSmaller = true;
            int flag = 0;
            string[] S_pat = pattern.Split(sep);
            string[] S_val = val.Split(sep);
            
            int maxIndex = 0;

            // Both int arrays get the length of the longer part list and start filled with zeros,
            // so missing trailing parts count as 0 and '2.1' equals '2.1.0'. The int conversion
            // drops leading zeros, so '01' becomes 1.
            if (S_pat.Length < S_val.Length)
                maxIndex = S_val.Length;
            else
                maxIndex = S_pat.Length;


            int[] I_pat = new int[maxIndex];
            int[] I_val = new int[maxIndex];
            int j = 0;
            int k = 0;


            while (j < S_pat.Length)
            {
                try
                {
                    rendavanLog.Logger.Log(Level.FINE, "Coverting to int " + S_pat[k]);
                    // An empty part, as between the dots of '2..1', counts as 0, and a part
                    // Convert.ToInt32 cannot read is set to 0 in the catch below. An
                    // OverflowException from a part too large for int is not caught here and
                    // leaves the method.
                    if (S_pat[k].Equals(""))
                        I_pat[j] = 0;
                    else
                        I_pat[j] = Convert.ToInt32(S_pat[k]);

                    j++;
                }
                catch (FormatException e)
                {
                    I_pat[j] = 0;
                    Console.WriteLine(e.StackTrace);
                    rendavanLog.Logger.Log(Level.FINE, "Wrong Parameters Format FormatException Catch");
                    j++;
                }
            k++;
            }

            j = 0;
            k = 0;

            while (j < S_val.Length)
            {
                try
                {
                    rendavanLog.Logger.Log(Level.FINE, "Coverting to int " + S_val[k]);
                    // Value parts have no empty-string check: an empty part makes Convert.ToInt32
                    // throw FormatException, and the catch stores 0, so the outcome matches the
                    // pattern side.
                    I_val[j] = Convert.ToInt32(S_val[k]);
                    j++;
                }
                catch (FormatException e)
                {
                    I_val[j] = 0;
                    Console.WriteLine(e.StackTrace);
                    rendavanLog.Logger.Log(Level.FINE, "Wrong Parameters Format FormatException Catch");
                    j++;
                }
            k++;
            }

            // Once a difference sets flag, i is pushed to maxIndex and the loop ends, so later
            // parts never affect the result.
            for (int i = 0; i < maxIndex && noSmaller != false; i++)
            {
                rendavanLog.Logger.Log(Level.FINE, "Comparison :" + I_val[i] + " <vs>" + I_pat[i]);
                if (I_val[i] < I_pat[i])
                {
                    rendavanLog.Logger.Log(Level.FINE, "Comparison Result :" + I_val[i] + " < " + I_pat[i]);
                    noSmaller = true;
                    flag = 1;
                }
                else if (I_val[i] > I_pat[i])
                {
                    rendavanLog.Logger.Log(Level.FINE, "Comparison Result :" + I_val[i] + " > " + I_pat[i]);
                    noSmaller = false;
                    flag = 1;
                }

                if (flag != 0)
                    i = maxIndex;
            }

            return noSmaller;
        }

        private static bool biggerEqual(string pattern, string val)
        {

            rendavanLog.Logger.Log(Level.FINE, "Receive:\nPattern: " + pattern + "\nValue: " + val);

            char sep = '.';
            pattern = validateVersion(pattern);
            val = validateVersion(val);

            if (pattern.IndexOf(',') == -1)
                sep = '.';
            else
                sep = ',';

            bool bigger = true;
            int flag = 0;
            string[] S_pat = pattern.Split(sep);
            string[] S_val = val.Split(sep);

            
            int maxIndex = 0;

            if (S_pat.Length < S_val.Length)
                maxIndex = S_val.Length;
            else
                maxIndex = S_pat.Length;


            int[] I_pat = new int[maxIndex];
            int[] I_val = new int[maxIndex];
            int j = 0;
            

            for (int i = 0; i < S_pat.Length; i++)
            {
                try
                {
                    rendavanLog.Logger.Log(Level.FINE, "Coverting to int " + S_pat[i]);
                    if (S_pat[i].Equals(""))
                        I_pat[j] = 0;
                    else
                        I_pat[j] = Convert.ToInt32(S_pat[i]);

                    j++;
                   
                }
                catch (FormatException e)
                {
                    I_pat[j] = 0;
                    string debug = "Data to convert: "+S_pat[i]+"\n"+e.Message+"\n"+e.StackTrace;
                    Console.WriteLine(debug);
                    rendavanLog.Logger.Log(Level.FINE, "Wrong Parameters Format FormatException Catch");
                    j++;
                }
            }

            j = 0;

            for (int i = 0; i < S_val.Length; i++)
            {
                try
                {
                    rendavanLog.Logger.Log(Level.FINE, "Coverting to int " + S_val[i]);
                    I_val[j] = Convert.ToInt32(S_val[i]);
                    j++;
                }
                catch (FormatException e)
                {
                    I_val[j] = 0;
                    Console.WriteLine(e.StackTrace);
                    rendavanLog.Logger.Log(Level.FINE, "Wrong Parameters Format FormatException Catch");
                    j++;
                }
            }

            

            // I_val.Length equals maxIndex, so this walks the same range as the loop in
            // smallerEqual.
            for (int i = 0; i < I_val.Length && bigger != false; i++)
            {
                rendavanLog.Logger.Log(Level.FINE, "Comparison :" + I_val[i] + " <vs> " + I_pat[i]);
                if (I_val[i] > I_pat[i])
                {
                    rendavanLog.Logger.Log(Level.FINE, "Comparison Result :" + I_val[i] + " > " + I_pat[i]);
                    bigger = true;
                    flag = 1;
                }
                else if (I_val[i] < I_pat[i])
                {
                    rendavanLog.Logger.Log(Level.FINE, "Comparison Result :" + I_val[i] + " < " + I_pat[i]);
                    bigger = false;
                    flag = 1;
                }

                if (flag != 0)
                    i = maxIndex;
            }
            // Checked after the comparison, so it overrides it: if either cut string is empty the
            // result is false, even though the zero-filled arrays compared as equal.
            if (pattern.Equals("") || val.Equals(""))
                bigger = false;

            return bigger;
        }

        /// <summary>
        /// Null arguments become empty strings. The position of '^' picks the rule: '^X' means val
        /// must be at most X, 'X^' means at least X, and 'A^B' means between A and B with both ends
        /// included. With no caret, the leading numeric parts of pattern and val must be the same
        /// text.
        /// </summary>
        public static bool parseVersion(string pattern, string val)
        {
            string critChar = "^";

            if (pattern == null)
                pattern = "";

            if (val == null)
                val = "";

            rendavanLog.Logger.Log(Level.FINE, "Pattern Received: '" + pattern + "', Value Received: '" + val + "'");

             bool result = true;
            bool emptyVal = val.Equals("");
            int patLen = pattern.Length;
            int caretIndex = pattern.IndexOf(critChar);

            //Pattern to evaluate and value is empty...
            if (patLen > 0 && emptyVal != false)
            {
                result = false;
            }

            else if (pattern.StartsWith(critChar))
            {
                // StartsWith is tested before EndsWith, so a pattern that both starts and ends
                // with '^' is treated as an upper bound.
                rendavanLog.Logger.Log(Level.FINE,"Version must be less or equal than pattern");
                result = LevelVersionParser.smallerEqual(pattern.Substring(1), val);
            }

            else if (pattern.EndsWith(critChar))
            {
                // The trailing caret is dropped, and biggerEqual receives only the lower bound.
                rendavanLog.Logger.Log(Level.FINE, "Version must be bigger or equal than pattern");
                result = LevelVersionParser.biggerEqual(pattern.Substring(0, pattern.Length - 1), val);
            }
            
            else if (caretIndex != -1)
            {
                rendavanLog.Logger.Log(Level.FINE, "Version must be between the two versions");
                string patternBelow = pattern.Substring(0, pattern.IndexOf("^"));
                string patternAbove = pattern.Substring(pattern.IndexOf("^") + 1);

                if (LevelVersionParser.biggerEqual(patternBelow, val) && LevelVersionParser.smallerEqual(patternAbove, val))
                    result = true;
                else
                    result = false;
            }
            
            else if (caretIndex == -1)
            {
                rendavanLog.Logger.Log(Level.FINE, "Both Versions must be equals, pattern and value");
                string tempPat = LevelVersionParser.validateVersion(pattern);
                string tempVal = LevelVersionParser.validateVersion(val);

                if (tempPat.Equals("") && tempVal.Equals(""))
                    result = false;
                else if (!tempPat.Equals(tempVal))
                    result = false;
            }

            rendavanLog.Logger.Log(Level.FINE, "Comparation Result: " + result);

            return result;
        }

        /// <summary>
        /// With no '*', the value must start with the whole pattern. With a trailing '*', the value
        /// must start with the text before it. Otherwise the value must start with the text before
        /// the first '*' and end with the text after it, so a leading '*' leaves only the suffix
        /// test. Any exception, including the one raised when pattern or val is null, is logged and
        /// the method returns false.
        /// </summary>
        public static bool parseSupportedSystems(string pattern, string val)
        {
            bool result = false;

            try
            {
                int separator = pattern.IndexOf('*');

                if (validateSystem(pattern) && validateSystem(val))
                {

                    if (separator == -1)
                    {
                        // For pattern '1234567', the value '12345678' matches but '1234' does not,
                        // because only the start of the value is checked.
                        result = val.StartsWith(pattern);
                        rendavanLog.Logger.Log(Level.FINE, "\nPattern: " + pattern + "\nValue:   " + val + "\nNo * result:  " + result);
                    }
                    else if (pattern.EndsWith("*"))
                    {
                        result = val.StartsWith(pattern.Substring(0,pattern.Length - 1));
                        rendavanLog.Logger.Log(Level.FINE, "\nPattern: " + pattern + "\nValue:   " + val + "\nEndsWith * result:  " + result);
                    }
                    else
                    {
                        Console.WriteLine(pattern + " = " + separator + "\nSubString: " + pattern.Substring(0,separator) + "\nValue: "+val);
                        // For '1234*67', both '1234A67' and '1234567' match, since each starts
                        // with '1234' and ends with '67'.
                        result = ((val.StartsWith(pattern.Substring(0, separator)) &&
                                 val.EndsWith(pattern.Substring(separator + 1, pattern.Length - (separator + 1)))));

                        rendavanLog.Logger.Log(Level.FINE, "\nPattern: " + pattern + "\nValue:   " + val + "\nContain * result:  " + result);
                    }
                }

            }
            catch (Exception e)
            {
                rendavanLog.Logger.Log(Level.FINE, "Exception Catch\n", e);
                Console.WriteLine(e.StackTrace);
            }

            return result;
        }


        /// <summary>
        /// Null in either argument throws. A pattern of exactly '*' accepts any value; otherwise
        /// the two strings must be equal, case included.
        /// </summary>
        public static bool parseOsLang(string pattern, string val)
        {
            bool result = false;

            //throw exception in case of null values
            if (pattern == null || val == null)
                throw new NullReferenceException("Null values are not valid");

            //if patters is '*' then result is true.
            if (pattern.Equals("*"))
                result = true;
            else
                result = pattern.Equals(val);

            rendavanLog.Logger.Log(Level.FINE, "Parsing OSLang. Pattern: " + pattern + " Value: " + val + " Result: " + result);

            return result;
        }

        /// <summary>
        /// Every system code is currently accepted, so the check in parseSupportedSystems never
        /// filters anything out.
        /// </summary>
        static bool validateSystem(string val)
        {
            return true;
    }

        /// <summary>
        /// Console demo that prints the results of parseSupportedSystems for patterns without '*',
        /// with a trailing '*' and with an inner '*', then waits for Enter.
        /// </summary>
        public static void Main(string[] args)
            {
                string l1 = "*";
                string osl1 = "abchuy";

                 l1 = "2.01.111.4";
                string v1 = "2.01.111.3";
                string v2 = "2.01.211.3";
                string v3 = "2.01.111.4";
                string v4 = "2.02.111.2";
                string v5 = "3.02.111.2";
                
                string vex1 = "2.02.111";
                string vex2 = "2.01.111.2 (XPServicePack 8)";

                string vex3 = "2.02.111.2 (XPServicePack 8)";
                string vex4 = "2.02.111.2";

                Console.WriteLine("SupportedSystem Parser Test");

                l1 = "1234567";
                v1 = "123";
                v2 = "1234567";
                v3 = "12345678";
                v4 = "123A567";
                v5 = "1234";

                // The first row uses '1234567' as the pattern and gives false, true, true, false,
                // false. The second row swaps the arguments and gives true, true, false, false,
                // true.
                Console.WriteLine("No *:\n" +
                    parseSupportedSystems(l1, v1) + ", " +
                    parseSupportedSystems(l1, v2) + ", " +
                    parseSupportedSystems(l1, v3) + ", " +
                    parseSupportedSystems(l1, v4) + ", " +
                    parseSupportedSystems(l1, v5) + "\n" +
                    parseSupportedSystems(v1, l1) + ", " +
                    parseSupportedSystems(v2, l1) + ", " +
                    parseSupportedSystems(v3, l1) + ", " +
                    parseSupportedSystems(v4, l1) + ", " +
                    parseSupportedSystems(v5, l1));


                l1 = "1234*";
                string l1_1 = "12345*";
                string l1_2 = "123456*";
                v1 = "1234";
                v2 = "12345";
                v3 = "123456";
                v4 = "1234567";
                v5 = "1234A643";

                // Expected rows: '1234*' accepts all five values, '12345*' gives false, true,
                // true, true, false, and '123456*' gives false, false, true, true, false.
                Console.WriteLine("EndsWith *:\n" +
                    parseSupportedSystems(l1, v1) + ", " +
                    parseSupportedSystems(l1, v2) + ", " +
                    parseSupportedSystems(l1, v3) + ", " +
                    parseSupportedSystems(l1, v4) + ", " +
                    parseSupportedSystems(l1, v5) + "\n" +
                    parseSupportedSystems(l1_1, v1) + ", " +
                    parseSupportedSystems(l1_1, v2) + ", " +
                    parseSupportedSystems(l1_1, v3) + ", " +
                    parseSupportedSystems(l1_1, v4) + ", " +
                    parseSupportedSystems(l1_1, v5) + "\n" +
                    parseSupportedSystems(l1_2, v1) + ", " +
                    parseSupportedSystems(l1_2, v2) + ", " +
                    parseSupportedSystems(l1_2, v3) + ", " +
                    parseSupportedSystems(l1_2, v4) + ", " +
                    parseSupportedSystems(l1_2, v5));

                l1 = "1234*67";
                l1_1 = "12345*7";
                v1 = "1234A67";
                v2 = "12345";
                v3 = "123456";
                v4 = "1234567";
                v5 = "1234AB7";
                string v6 = "1234A643";

                // Expected rows: '1234*67' gives true, false, false, true, false, false, and
                // '12345*7' gives false, false, false, true, false, false. Each of these calls
                // also prints the pattern and its '*' position from the inner-'*' branch.
                Console.WriteLine("Contain *:\n" +
                    parseSupportedSystems(l1, v1) + ", " +
                    parseSupportedSystems(l1, v2) + ", " +
                    parseSupportedSystems(l1, v3) + ", " +
                    parseSupportedSystems(l1, v4) + ", " +
                    parseSupportedSystems(l1, v5) + ", " +
                    parseSupportedSystems(l1,v6) + "\n" +
                    parseSupportedSystems(l1_1, v1) + ", " +
                    parseSupportedSystems(l1_1, v2) + ", " +
                    parseSupportedSystems(l1_1, v3) + ", " +
                    parseSupportedSystems(l1_1, v4) + ", " +
                    parseSupportedSystems(l1_1, v5) + ", " +
                    parseSupportedSystems(l1_1, v6));

                Console.ReadLine();
            }




    }
}
