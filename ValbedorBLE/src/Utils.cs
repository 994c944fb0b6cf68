/*
 * Provides a timeout wrapper for tasks and two string splitters for parameter text.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Valbedor.BLE
{
    public static class Utils
    {
        /// <summary>
        /// Returns the task's result if it finishes first, or default(T) (null for string, false
        /// for bool) once the delay wins. The type check works because Task.Delay returns a plain
        /// Task, never a Task&lt;T&gt;. The wrapped task is not cancelled and keeps running.
        /// </summary>
        public static async Task<T> WithTimeout<T>(this Task<T> task, int timeoutInMilliseconds)
        {
            var retTask = await Task.WhenAny(task, Task.Delay(timeoutInMilliseconds)).ConfigureAwait(false);
            return retTask is Task<T> ? task.Result : default(T);
        }

        public static Task<T> WithTimeout<T>(this Task<T> task, TimeSpan timeout) => WithTimeout(task, (int)timeout.TotalMilliseconds);


        /// <summary>
        /// Splits on spaces, tabs and line feeds, and text inside ", ' or ` quotes stays one item
        /// without its quotes: a "b c" d gives a, b c and d. Inside quotes a backslash skips the
        /// next character but stays in the item, and an unclosed quote takes the rest of the line.
        /// Empty input gives an empty array.
        /// </summary>
        public static string[] SmartSplit(string line)
        {
            List<string> items = new List<string>();
            int pos = 0;
            bool inQuotes = false;
            char quote = '\"';
            int start = -1;
            while (pos < line.Length)
            {
                if (!inQuotes)
                {
                    if (start == -1)
                    {
                        if (line[pos] == ' ' || line[pos] == '\t' || line[pos] == '\n')
                        { pos++; continue; }
                        if (line[pos] == '\"' || line[pos] == '\'' || line[pos] == '`')
                        {
                            quote = line[pos];
                            start = ++pos;
                            inQuotes = true;
                            continue;
                        }
                        start = pos++;
                        continue;
                    }
                    if (line[pos] == ' ' || line[pos] == '\t' || line[pos] == '\n')
                    {
                        items.Add(line.Substring(start, pos - start));
                        start = -1;
                        pos++;
                        continue;
                    }
                    pos++;
                    continue;
                }
                else
                {
                    if (line[pos] == '\\')
                    {
                        pos += 2;
                        continue;
                    }
                    if (line[pos] == quote)
                    {
                        items.Add(line.Substring(start, pos - start));
                        start = -1;
                        inQuotes = false;
                    }
                    pos++;
                    continue;
                }
            }
            // Math.Min covers a backslash as the last character, which has pushed pos past the
            // end.
            if (start != -1) items.Add(line.Substring(start, Math.Min(pos, line.Length) - start));
            return items.ToArray();
        }

        /// <summary>
        /// Splits at the first colon and removes double quotes from the value, so ssid:"Home" gives
        /// (ssid, Home) and a:b:c gives (a, b:c). A missing colon, an empty key or an empty value
        /// gives a pair of empty strings.
        /// </summary>
        static public KeyValuePair<string, string> KeyValueSplit(string param)
        {
            Match getInner = Regex.Match(param, @"^([^:]+)");
            Match getOuter = Regex.Match(param, @":(.*)");

            string key = getInner.Groups[1].Value;
            string value = getOuter.Groups[1].Value.Replace("\"", "");

            if (String.IsNullOrEmpty(key) || String.IsNullOrEmpty(value))
                return new KeyValuePair<string, string>("", "");

            return new KeyValuePair<string, string>(key, value);
        }


    }
}
