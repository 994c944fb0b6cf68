/*
 * Implements request and reply over the BLE link on top of Base.BleSendCommand and the static
 * Parser.response. Each method sends a line, then polls Parser.response in a tight loop on a pool
 * thread until it sees a matching reply, a device error or its own deadline, and WithTimeout
 * bounds the same wait from outside. Replies are matched by prefix: *CGV for configuration values,
 * the query's own code for queries, a block ending in *DAS for data, and exactly *AOK for commands
 * and pings. All methods read and clear the same Parser.response.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Valbedor.BLE
{
    public static class CommandV2
    {

        /// <summary>
        /// Backs IsGetting; every assignment raises BoolEvent.
        /// </summary>
        private static bool isGetting;
        public static event EventHandler<bool> BoolEvent;
        public static void BoolMessageEvent(bool value)
        {
            BoolEvent?.Invoke(value, value);
        }

        public static Boolean IsGetting
        {
            get { return isGetting; }
            set
            {
                isGetting = value;
                BoolMessageEvent(value);
            }
        }

        /// <summary>
        /// Sends a command with values, waits for a response
        /// returns the response
        /// </summary>
        public static async Task<string> GetConfig(string command, string value)
        {
            int timeout = 10000;
            // Cleared before sending so a reply left from an earlier command cannot satisfy this
            // wait.
            Parser.response = null;

            bool success = await Base.BleSendCommand(command + value);
            // A failed send does not return early: SendFailed starts a disconnect and the wait
            // still runs until a reply or the 10 s limit.
            if (!success)
                PingTimer.SendFailed();

            DateTime startTime = DateTime.Now;

            // Busy-waits on a pool thread until a line starting "*CGV" or exactly "*ERR" arrives,
            // or the timeout passes.
            var task = Task.Run(() =>
            {
                string input;
                do
                {
                    if ((DateTime.Now - startTime).TotalMilliseconds > timeout) return null;
                    if (string.IsNullOrEmpty(Parser.response))
                    {
                        // A placeholder that never starts with *CGV, so the loop keeps polling.
                        input = ".";
                    }
                    else
                    {
                        if (Parser.response == "*ERR") //Device Error
                        {
                            return Parser.response;
                        }
                        input = Parser.response;
                    }


                } while (!(input ?? "").StartsWith("*CGV"));
                return input;
            });

            // Null here means no matching reply arrived within 10 s.
            var response = await task.WithTimeout<string>(timeout);
            if (response == null)
                return null;

            if (response == "*ERR") //Device Error
            {
                return response;
            }

            // Strips the four-character *CGV prefix: "*CGV42" gives "42".
            var result = response.Remove(0, 4);
            return result;
        }

        /// <summary>
        /// Sends a query, waits for a response
        /// returns the response
        /// </summary>
        public static async Task<string> GetQuery(string query)
        {
            // Queries wait up to 20 s, and &PID queries up to 8 s.
            int timeout = 20000;
            if (query.StartsWith("&PID"))
            {
                timeout = 8000;
            }


            // The expected reply code is the query's first four characters with the first one
            // replaced by '*', so "&PIDx" waits for a line starting "*PID". A query shorter than
            // four characters throws here.
            var queryParam = query.Substring(0, 4);
            var queryItem = "*" + queryParam.Remove(0, 1);

            bool success = await Base.BleSendCommand(query);
            if (!success)
                PingTimer.SendFailed();

            DateTime startTime = DateTime.Now;

            var task = Task.Run(() =>
            {
                string input;
                do
                {
                    if ((DateTime.Now - startTime).TotalMilliseconds > timeout) return null;
                    if (string.IsNullOrEmpty(Parser.response))
                    {
                        input = "";
                    }
                    else
                    {
                        if (Parser.response == "*ERR") //Device Error
                        {
                            return Parser.response;
                        }
                        input = Parser.response;
                    }


                } while (!(input ?? "").StartsWith(queryItem));
                return input;
            });

            var response = await task.WithTimeout<string>(timeout);
            // Cleared after the wait so the next call does not see this reply.
            Parser.response = null;
            // No reply and a device error both give null.
            if (response == null || response == "*ERR")
                return null;

            // Strips the reply code: "*PID12" gives "12".
            var result = response.Remove(0, 4);
            return result;
        }

        /// <summary>
        /// Returns the lines of a *DAF to *DAS block without the *DAS marker, or an empty list when
        /// no block arrives within 10 s.
        /// </summary>
        public static async Task<List<string>> GetData(string command)
        {
            List<string> Result = new List<string>();

            bool success = await Base.BleSendCommand(command);
            if (!success)
                PingTimer.SendFailed();

            DateTime startTime = DateTime.Now;

            // Waits for the multi-line block the parser builds between *DAF and *DAS, joined by
            // newlines, for at most 10 s.
            var task = Task.Run(() =>
            {
                string input;
                do
                {
                    if ((DateTime.Now - startTime).TotalMilliseconds > 10000) return null;
                    if (string.IsNullOrEmpty(Parser.response))
                    {
                        input = "";
                    }
                    else
                    {
                        input = Parser.response;
                    }


                } while (!(input ?? "").EndsWith("*DAS"));
                return input;

            });

            var result = await task.WithTimeout<string>(10000);
            if (result != null)
            {
                // Parser joins block lines with Environment.NewLine, so splitting on it restores
                // them: "A", "B" and "*DAS" joined give back A and B.
                var paramLine = result.Split(new[] { Environment.NewLine }, StringSplitOptions.None);

                foreach (var l in paramLine)
                {
                    if (l == "*DAS")
                    {
                        break;
                    }
                    Result.Add(l);
                }
            }
            Parser.response = null;
            return Result;

        }


        /// <summary>
        /// True only when the exact reply *AOK arrives within 5 s; any reply starting with *ERR, or
        /// the timeout, gives false.
        /// </summary>
        public static async Task<bool> SendCommand(string cmd)
        {
            bool success = await Base.BleSendCommand(cmd);
            if (!success)
                PingTimer.SendFailed();

            DateTime startTime = DateTime.Now;

            var task = Task.Run(() =>
            {
                string input;
                do
                {
                    if ((DateTime.Now - startTime).TotalMilliseconds > 5000) return false;
                    if (string.IsNullOrEmpty(Parser.response))
                    {
                        input = "";
                    }
                    else
                    {
                        if (Parser.response?.StartsWith("*ERR") == true) //Device Error
                        {
                            return false;
                        }
                        input = Parser.response;
                    }

                } while (input != "*AOK");
                return true;
            });

            var result = await task.WithTimeout<bool>(5000);
            Parser.response = null;
            return result;
        }

        /// <summary>
        /// Keep-alive check used by PingTimer. Unlike the other methods it returns false at once
        /// when the send fails, and an *ERR reply just keeps it polling until the 5 s limit.
        /// </summary>
        public static async Task<bool> SendPNG()
        {
            bool success = await Base.BleSendCommand("#PNG");
            if (!success)
                return false;

            DateTime startTime = DateTime.Now;

            var task = Task.Run(() =>
            {
                string input;
                do
                {
                    if ((DateTime.Now - startTime).TotalMilliseconds > 5000) return false;
                    if (string.IsNullOrEmpty(Parser.response))
                    {
                        input = "";
                    }
                    else
                    {
                        input = Parser.response;
                    }

                } while (input != "*AOK");
                return true;
            });

            var result = await task.WithTimeout<bool>(5000);
            Parser.response = null;
            return result;
        }
    }
}
