using System;
using System.Collections.Generic;
public static class UriQuery
{
    /// <summary>
    /// クエリ文字列をキーと値に分割して返す
    /// </summary>
    /// <param name="queryText">文字列</param>
    /// <returns>キーと値の Dictionary</returns>
    public static Dictionary<string, string> Parse(string queryText)
    {
        var result = new Dictionary<string, string>();
        
        Parse(queryText, ref result);
        
        return result;
    }

    /// <summary>
    /// クエリ文字列をキーと値に分割して返す
    /// </summary>
    /// <param name="queryText">文字列</param>
    /// <param name="outResult">結果が結合されます</param>
    /// <returns>返戻値は結果の数</returns>
    public static int Parse(string queryText, ref Dictionary<string, string> outResult)
    {
        string dummyText;
        return Parse(queryText, out dummyText, ref outResult);
    }
    public static int Parse(string queryText, out string anotherText, ref Dictionary<string, string> outResult)
    {
        anotherText = null; {
            const char DELIMITER_1 = '?';
            const char DELIMITER_2 = '&';
            const char DELIMITER_3 = '=';
            
            // Only the first two '?'-separated parts are used; anything after a second '?' is
            // dropped, and with no '?' the whole text is the body.
            var resultPartition = queryText.Split(DELIMITER_1);
            string bodyText;
            if (1 < resultPartition.Length) {
                anotherText = resultPartition[0];
                bodyText = resultPartition[1];
            } else {
                bodyText = resultPartition[0];
            }
            
            var separateBy_3 = bodyText.Split(DELIMITER_2);
            string[] tmp;
            for (int i = 0, iend = separateBy_3.Length; i < iend; ++i) {
                // Empty pieces (from "a=1&&b=2" or a trailing '&') are skipped, and a pair with no
                // '=' gets an empty value. Only the first '=' separates the key from the value.
                if (separateBy_3[i].Length == 0) {
                    continue;
                }
                tmp = separateBy_3[i].Split(new char[] { DELIMITER_3 }, 2);
                if (tmp.Length < 2) {
                    tmp = new string[] { tmp[0], string.Empty };
                }
                // Quote stripping drops the first and last character, e.g. "\"key\"" becomes
                // "key"; the last character is assumed to be the closing quote.
                if (0 < tmp[0].Length && tmp[0][0] == '"') {
                    tmp[0] = tmp[0].Substring(1, tmp[0].Length - 2);
                }
                if (0 < tmp[1].Length && tmp[1][0] == '"') {
                    tmp[1] = tmp[1].Substring(1, tmp[1].Length - 2);
                }
                // A repeated key keeps its last value, whether it repeats within the query or is
                // already in outResult.
                outResult[tmp[0]] = tmp[1];
            }
            
            // Returns the number of '&' pieces, not the number of entries added to outResult.
            return separateBy_3.Length;
        }
    }
    public static int ParseSimplyToken(string queryText, out string anotherText, out string[] outResult, char tok)
    {
        anotherText = null; {
            const char DELIMITER_1 = '?';
            
            var resultPartition = queryText.Split(DELIMITER_1);
            string bodyText;
            if (1 < resultPartition.Length) {
                anotherText = resultPartition[0];
                bodyText = resultPartition[1];
            } else {
                bodyText = resultPartition[0];
            }
            
            // Unlike Parse, pieces are returned unsplit and unquoted, so empty pieces are kept
            // rather than throwing.
            outResult = bodyText.Split(tok);
            return outResult.Length;
        }
    }
}
