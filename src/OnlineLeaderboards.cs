/*
 * Talks to a remote high-score service through HTTP form posts. getScores asks for a table for a
 * mode and format and turns the text reply into HighScoreData. sendScore posts one score with an
 * MD5 check value and returns the trimmed server reply. Both go through webPost, and no state is
 * kept between calls.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Net;
using System.Text.RegularExpressions;
using TestChamber.Levels;
using FarseerGames.FarseerPhysics;

namespace TestChamber
{
    public static class OnlineLeaderboards
    {
        /// <summary>
        /// Sends _postString as an x-www-form-urlencoded POST and returns the whole response body
        /// as text. The request body is written and its stream closed before the response is asked
        /// for. Nothing is caught, so a failure in either step reaches the caller.
        /// </summary>
        static string webPost(string _URI, string _postString)
        {
            Stream newStream = null;
            StreamReader newReader = null;
            WebResponse response = null;
            String result = null;

            WebRequest request = WebRequest.Create(_URI);
            request.Method = "POST";
            byte[] byteArray = Encoding.UTF8.GetBytes(_postString);
            request.ContentType = "application/x-www-form-urlencoded";
            // ContentLength is the byte count of the UTF-8 encoding rather than the character
            // count, so it matches what is written even for non-ASCII text.
            request.ContentLength = byteArray.Length;

            newStream = request.GetRequestStream();
            newStream.Write(byteArray, 0, byteArray.Length);
            newStream.Close();

            try
            {
                response = request.GetResponse();
                Console.WriteLine(((HttpWebResponse)response).StatusDescription);
                newStream = response.GetResponseStream();
                newReader = new StreamReader(newStream);
                result = newReader.ReadToEnd();
            }
            finally
            {
                // Objects are closed in reverse order of opening, and the null checks cover a
                // failure before each one was created.
                if (newReader != null) newReader.Close();
                if (newStream != null) newStream.Close();
                if (response != null) response.Close();
            }

            return result;
        }

        public static HighScoreData getScores(string modeid, string format)
        {
            // modeid and format go into the body as they are, while sendScore escapes its name and
            // info.
            string _postString = "ModeID=" + modeid + "&Format=" + format;

            return parseToHighscoreTable(webPost("http://scores.example/Games/48Chambers/requestscores.php", _postString), 100);
        }
        /// <summary>
        /// After trimming, the reply must start with SERVER_ or default(HighScoreData) is returned.
        /// The rest is split on _ROW_ and each row on _COL_ into info, score text, an integer sort
        /// value and a name, but only names and sort values reach the result. For example,
        /// SERVER_a_COL_b_COL_42_COL_Bob gives row 0 the name Bob and sort 42, and every later row
        /// up to totalRows gets an empty name and 0.
        /// </summary>
        private static HighScoreData parseToHighscoreTable(string tableString, int totalRows)
        {
            string ErrorCode = "SERVER_";
            if (tableString.Trim().Length < ErrorCode.Length ||
                !tableString.Trim().Substring(0, ErrorCode.Length).Equals(ErrorCode))
                return default(HighScoreData);

            tableString = tableString.Trim().Substring(ErrorCode.Length);

            string[] NameArray = new string[totalRows];
            string[] InfoArray = new string[totalRows];
            string[] ScoreArray = new string[totalRows];
            int[] SortArray = new int[totalRows];

            string[] rowSplitString = Regex.Split(tableString, "_ROW_");

            for (int rowint = 0; rowint < totalRows; rowint++)
            {
                // Rows past totalRows are ignored. A non-empty row without exactly four columns
                // leaves its slots at the array defaults, a null name and sort 0, instead of the
                // empty string used for absent rows.
                if (rowSplitString.Length > rowint && rowSplitString[rowint].Trim() != "")
                {
                    string[] colSplitString = Regex.Split(rowSplitString[rowint], "_COL_");
                    if (colSplitString.Length == 4)
                    {
                        InfoArray[rowint] = colSplitString[0].Trim();
                        ScoreArray[rowint] = colSplitString[1].Trim();
                        SortArray[rowint] = int.Parse(colSplitString[2]);
                        NameArray[rowint] = colSplitString[3];
                    }
                }
                else
                {
                    InfoArray[rowint] = "";
                    ScoreArray[rowint] = "";
                    SortArray[rowint] = 0;
                    NameArray[rowint] = "";
                }
            }

            return new HighScoreData(NameArray, SortArray);
        }

        /// <summary>
        /// Hashes the ASCII bytes of _value with MD5 and returns 32 lowercase hex digits.
        /// Encoding.ASCII turns any non-ASCII character into '?' before hashing.
        /// </summary>
        private static string hashString(string _value)
        {
            MD5 newMD5 = MD5.Create();
            byte[] hashbytes = Encoding.ASCII.GetBytes(_value);
            hashbytes = newMD5.ComputeHash(hashbytes);
            string hashdigest = "";
            for (int i = 0; i < hashbytes.Length; i++)
                hashdigest += hashbytes[i].ToString("x2").ToLower();

            return hashdigest;
        }

        public static string sendScore(string modeid, string name, string info, int score)
        {
            // The check value is taken over the raw, unescaped name, info and score text plus a
            // fixed suffix, while the posted Name and Info fields are escaped with
            // Uri.EscapeDataString.
            string hashcode = name + info + score.ToString() + "SCORE_HASH_SALT_PLACEHOLDER";
            string postString = "ModeID=" + modeid + "&Name=" + Uri.EscapeDataString(name) + "&Info=" + Uri.EscapeDataString(info) + "&Score=" + score.ToString() + "&Hash=" + hashString(hashcode);
            string returnString = webPost("http://scores.example/Games/48Chambers/submitscore.php", postString);

            return returnString.Trim();
        }
    }
}
