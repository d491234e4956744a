/*
 * Gets network time from NTP servers over UDP and records it as local time, as a timestamp made by
 * NewTimeUtils, and as a success flag. GetNTPTimeAsync runs GetNTPTimeSync as a coroutine on the
 * GameManager singleton. That coroutine walks _ntpUrlList one host at a time, starts a thread for
 * each blocking GetNetworkTime call, and polls the shared _isRequesting flag every frame until the
 * thread clears it. GetNtpTime with RequestNTPTime is a second path. It chains asynchronous
 * Connect, Send and Receive callbacks into ProcessNtpBytes, and one completion action closes the
 * socket and clears the same flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

namespace NTP
{
    /// <summary>
    /// Each receive gets its own instance: buffer takes the bytes of one BeginReceive, result
    /// gathers them across calls until 48 are held, and workSocket carries the socket to the
    /// callback.
    /// </summary>
    public class StateObject
    {
        public const int BufferSize = 48;
        public byte[] buffer = new byte[48];
        public List<byte> result = new List<byte>();
        public Socket workSocket;
    }

    public class RegionURLs
    {
        public string region;
        public List<string> urlList;
    }

    public class NtpTimeManager
    {
        private int port = 123;
        private List<RegionURLs> _ntpUrlList;
        /// <summary>
        /// Sockets opened by RequestNTPTime that are not yet closed; each one is removed by its
        /// completion action or by the catch.
        /// </summary>
        private List<Socket> _leftClient = new List<Socket>();
        /// <summary>
        /// Nothing in this class sets it back to false, so after one success GetNTPTimeSync makes
        /// no further request.
        /// </summary>
        private bool _gotNtpTime;
        private System.DateTime _ntpLocalTime;
        private int _ntpUTCTimeStamp;
        /// <summary>
        /// Set before each request and cleared by the request's thread or callback when it ends,
        /// whether it succeeded or not; the coroutines wait on it once per frame.
        /// </summary>
        private bool _isRequesting;

        public NtpTimeManager()
        {
            _ntpUrlList = new List<RegionURLs>();

            List<string> deNtpUrls = new List<string>();
            deNtpUrls.Add("131.188.3.220");
            deNtpUrls.Add("131.188.3.223");
            AddRegionUrl("DE", deNtpUrls);

            List<string> usNtpUrls = new List<string>();
            usNtpUrls.Add("129.6.15.30");
            usNtpUrls.Add("132.163.97.3");
            usNtpUrls.Add("132.163.96.3");
            usNtpUrls.Add("time.nist.gov");
            usNtpUrls.Add("128.138.140.44");
            usNtpUrls.Add("158.69.48.97");
            usNtpUrls.Add("216.218.254.202");
            usNtpUrls.Add("208.53.158.34");
            usNtpUrls.Add("66.228.42.59");
            AddRegionUrl("US", usNtpUrls);

            List<string> sgNtpUrls = new List<string>();
            sgNtpUrls.Add("103.11.143.248");
            sgNtpUrls.Add("202.73.57.107");
            sgNtpUrls.Add("128.199.134.40");
            sgNtpUrls.Add("188.166.245.58");
            AddRegionUrl("SG", sgNtpUrls);

            List<string> krNtpUrls = new List<string>();
            krNtpUrls.Add("211.233.40.78");
            krNtpUrls.Add("106.247.248.106");
            AddRegionUrl("KR", krNtpUrls);

            List<string> jpNtpUrls = new List<string>();
            jpNtpUrls.Add("106.186.122.232");
            jpNtpUrls.Add("106.187.100.179");
            jpNtpUrls.Add("133.100.11.8");
            jpNtpUrls.Add("129.250.35.251");
            AddRegionUrl("JP", jpNtpUrls);

            List<string> idNtpUrls = new List<string>();
            idNtpUrls.Add("203.114.74.17");
            AddRegionUrl("ID", idNtpUrls);

            List<string> twNtpUrls = new List<string>();
            twNtpUrls.Add("103.18.128.60");
            AddRegionUrl("TW", twNtpUrls);

            List<string> hkNtpUrls = new List<string>();
            hkNtpUrls.Add("149.129.123.30");
            AddRegionUrl("HK", hkNtpUrls);

            List<string> chNtpUrls = new List<string>();
            chNtpUrls.Add("118.24.4.66");
            chNtpUrls.Add("118.24.195.65");
            chNtpUrls.Add("118.24.236.43");
            chNtpUrls.Add("120.25.108.11");
            chNtpUrls.Add("182.92.12.11");
            chNtpUrls.Add("203.107.6.88");
            chNtpUrls.Add("120.25.115.20");
            AddRegionUrl("CN", chNtpUrls);

            // The region code labels the configured server in log lines, and "US" stands in when
            // the system reports none.
            string countryCode = RegionInfo.CurrentRegion.TwoLetterISORegionName;
            if (string.IsNullOrEmpty(countryCode))
            {
                countryCode = "US";
            }

            // Moves the entry that matches countryCode to the front; List.Sort is not stable, so
            // the other entries may change order.
            _ntpUrlList.Sort((a, b) => 
            {
                if (string.Equals(a.region, countryCode, StringComparison.InvariantCultureIgnoreCase))
                {
                    return -1;
                }
                else if (string.Equals(b.region, countryCode, StringComparison.InvariantCultureIgnoreCase))
                {
                    return 1;
                }

                return 0;
            });

            // A setting, GAME_NTP_SERVER ("host:port"), takes the place of the fixed list, which is
            // not called; with no setting no server is asked.
            string setting = Environment.GetEnvironmentVariable("GAME_NTP_SERVER");
            _ntpUrlList.Clear();
            if (!string.IsNullOrEmpty(setting))
            {
                string[] hostPort = setting.Split(':');
                // For "timehost:4123" the host is "timehost" and the port is 4123; a port that is
                // not a number makes int.Parse throw out of the constructor.
                port = hostPort.Length > 1 ? int.Parse(hostPort[1]) : 123;
                AddRegionUrl(countryCode, new List<string> { hostPort[0] });
            }
        }

        private void AddRegionUrl(string region, List<string> urls)
        {
            if (_ntpUrlList == null)
            {
                _ntpUrlList = new List<RegionURLs>();
            }
            var regionUrls = new RegionURLs();
            regionUrls.region = region;
            regionUrls.urlList = urls;
            _ntpUrlList.Add(regionUrls);
        }

        private IEnumerator GetNtpTime(Queue<KeyValuePair<string, string>> queue)
        {
            while (queue.Count > 0)
            {
                // When offline it waits one 60 s period and then tries the host anyway, unlike the
                // repeating wait in GetNTPTimeSync.
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    yield return new WaitForSeconds(60);
                }

                var kv = queue.Dequeue();
                var url = kv.Value;
                RequestNTPTime(kv.Key, url);
                // Waits until the completion action or the catch in RequestNTPTime clears the
                // flag; the queue keeps going after a success.
                while (_isRequesting)
                {
                    yield return 0;
                }
            }

            AllDone();
        }

        private void AllDone()
        {
            Debug.LogError("NTP All Done!");
        }

        private void RequestNTPTime(string countryCode, string url)
        {
            Socket client = null;
            _isRequesting = true;
            try
            {
                // Array.Find gives null when the host has no IPv4 address; the IPEndPoint
                // constructor then throws, and the catch logs the failure.
                IPAddress ipv4Address = Array.Find(Dns.GetHostAddresses(url), a => a.AddressFamily == AddressFamily.InterNetwork);
                IPEndPoint iPEndPoint = new IPEndPoint(ipv4Address, port);
                client = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                _leftClient.Add(client);
                // On a UDP socket, connecting only fixes the remote endpoint that later sends and
                // receives use.
                client.BeginConnect(iPEndPoint, (ar) =>
                {
                    // This action runs on success and on every later failure; it clears
                    // _isRequesting last, so the waiting coroutine resumes only after the socket
                    // is closed.
                    ConnectCallback(ar, () =>
                    {
                        client.Shutdown(SocketShutdown.Both);
                        client.Close();
                        _leftClient.Remove(client);
                        if (_gotNtpTime)
                        {
                            Debug.LogError(countryCode + " " + url + " Get Ntp Time Success! ");
                        }
                        else
                        {
                            Debug.LogError(countryCode + " " + url + " Get Ntp Time Failed!");
                        }

                        _isRequesting = false;
                    });
                }, client);
            }
            catch (Exception ex)
            {
                if (client != null)
                {
                    client.Shutdown(SocketShutdown.Both);
                    client.Close();
                    _leftClient.Remove(client);
                }
                _isRequesting = false;
                Debug.LogError(countryCode + " " + url + " Get Ntp Time Failed! "+ex.ToString());
            }
        }

        private void ConnectCallback(IAsyncResult ar, Action failed)
        {
            try
            {
                Socket socket = (Socket)ar.AsyncState;
                socket.EndConnect(ar);
                // The 48-byte request has a nonzero value only in its first byte; exceptions from
                // Send's BeginSend are caught by this method's catch.
                byte[] array = new byte[48];
                array[0] = 27;
                Send(socket, array, failed);
            }
            catch (Exception e)
            {
                if (failed != null)
                {
                    failed();
                }
                Debug.LogError(e.ToString());
            }
        }

        private void Receive(Socket client, Action callback)
        {
            try
            {
                StateObject stateObject = new StateObject();
                stateObject.workSocket = client;
                client.BeginReceive(stateObject.buffer, 0, 48, SocketFlags.None, (ar) =>
                {
                    ReceiveCallback(ar, callback);
                }, stateObject);
            }
            catch (Exception e)
            {
                if (callback != null)
                {
                    callback();
                }
                Debug.LogError(e.ToString());
            }
        }

        private void ReceiveCallback(IAsyncResult ar, Action callback)
        {
            try
            {
                StateObject stateObject = (StateObject)ar.AsyncState;
                Socket workSocket = stateObject.workSocket;
                int num = workSocket.EndReceive(ar);
                for (int i = 0; i < num; i++)
                {
                    stateObject.result.Add(stateObject.buffer[i]);
                }

                // A reply shorter than 48 bytes posts another receive into the same StateObject,
                // so result keeps the bytes that came before.
                if (stateObject.result.Count < 48)
                {
                    workSocket.BeginReceive(stateObject.buffer, 0, 48, 0, (a) =>
                    {
                        ReceiveCallback(a, callback);
                    }, stateObject);
                }
                else
                {
                    // _gotNtpTime is set only after ProcessNtpBytes returns; if parsing throws,
                    // the catch runs callback and the flag is left unchanged.
                    ProcessNtpBytes(stateObject.result);
                    _gotNtpTime = true;
                    if (callback != null)
                    {
                        callback();
                    }
                }
            }
            catch (Exception e)
            {
                if (callback != null)
                {
                    callback();
                }
                Debug.LogError(e.ToString());
            }
        }

        private void Send(Socket client, byte[] byteData, Action failed)
        {
            client.BeginSend(byteData, 0, byteData.Length, SocketFlags.None, (ar) =>
            {
                SendCallback(ar, failed);
            }, client);
        }

        private void SendCallback(IAsyncResult ar, Action failed)
        {
            try
            {
                Socket socket = (Socket)ar.AsyncState;
                socket.EndSend(ar);
                // The same action is passed on, and ReceiveCallback runs it on success as well as
                // on failure.
                Receive(socket, failed);
            }
            catch (Exception e)
            {
                if (failed != null)
                {
                    failed();
                }
                Debug.LogError(e.ToString());
            }
        }

        private void ProcessNtpBytes(List<byte> ntpData)
        {
            try
            {
                // Bytes 40–43 hold whole seconds since 1900, big-endian; the int shift goes
                // negative when byte 40 is 128 or more, and the mask, applied as a long, keeps
                // only the low 32 bits.
                ulong num = (ulong)(((ntpData[40] << 24) | (ntpData[41] << 16) | (ntpData[42] << 8) | ntpData[43]) & uint.MaxValue);
                ulong num2 = (ulong)(((ntpData[44] << 24) | (ntpData[45] << 16) | (ntpData[46] << 8) | ntpData[47]) & uint.MaxValue);
                // The 32-bit fraction is scaled to milliseconds: for example, 2147483648 × 1000 /
                // 4294967296 = 500 ms.
                ulong num3 = num * 1000 + num2 * 1000 / 4294967296;

                // The 1900 base is marked Local, and the local zone's offset at that moment is
                // then added.
                System.DateTime dateTime = new System.DateTime(1900, 1, 1, 0, 0, 0, System.DateTimeKind.Local).AddMilliseconds((long)num3);
                var ts = System.TimeZoneInfo.Local.GetUtcOffset(dateTime);
                _ntpLocalTime = dateTime + ts;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public void GetNTPTimeAsync()
        {
            SingletonPersistent<GameManager>.Instance.StartCoroutine(GetNTPTimeSync());
        }

        private IEnumerator GetNTPTimeSync()
        {
            // With an empty list, as when no server setting is given, the loop is skipped and only
            // the done warning is logged.
            foreach (var reginUrl in _ntpUrlList)
            {
                for (var i = 0; i < reginUrl.urlList.Count; i++)
                {
                    if (_gotNtpTime)
                        yield break;
                    if (NewTimeUtils.isTimeValid)
                    {
                        yield break;
                    }
                    // Waits in 45 s steps for as long as there is no network.
                    while (Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        yield return new WaitForSeconds(45);
                    }

                    // Set before the thread starts, so the poll below cannot pass on a stale false
                    // before the request has run.
                    _isRequesting = true;
                    var countryCode = reginUrl.region;
                    var url = reginUrl.urlList[i];
                    new Thread(() =>
                    {
                        GetNetworkTime(countryCode, url);
                    }).Start();

                    while (_isRequesting)
                    {
                        yield return 0;
                    }

                    if (_gotNtpTime)
                    {
                        // Once the timestamp is handed over, the next iteration sees _gotNtpTime
                        // and ends the coroutine.
                        NewTimeUtils.SyncNtpTime(_ntpUTCTimeStamp);
                    }
                }
            }

            Debug.LogWarning("ntp done!");
        }

        private void GetNetworkTime(string countryCode, string url)
        {
            Socket socket = null;
            try
            {
                byte[] array = new byte[48];
                array[0] = 27;

                IPAddress ipv4Address = Array.Find(Dns.GetHostAddresses(url), a => a.AddressFamily == AddressFamily.InterNetwork);
                IPEndPoint iPEndPoint = new IPEndPoint(ipv4Address, port);
                socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                // A server that stays silent makes Receive throw after 5000 ms, which lands in the
                // catch.
                socket.ReceiveTimeout = 5000;
                socket.Connect(iPEndPoint);
                socket.Send(array);
                // The reply overwrites the request buffer in place; any bytes the server did not
                // send keep their request values.
                socket.Receive(array);
                socket.Close();

                ulong intPart = ((ulong)array[40] << 24) | ((ulong)array[41] << 16) | ((ulong)array[42] << 8) | array[43];
                ulong fractPart = ((ulong)array[44] << 24) | ((ulong)array[45] << 16) | ((ulong)array[46] << 8) | array[47];
                ulong num3 = intPart * 1000 + fractPart * 1000 / 4294967296;

                // Here the 1900 base is UTC and ToLocalTime applies the offset, unlike
                // ProcessNtpBytes.
                System.DateTime dateTime = new System.DateTime(1900, 1, 1, 0, 0, 0, System.DateTimeKind.Utc).AddMilliseconds((long)num3);
                _ntpLocalTime = dateTime.ToLocalTime();
                _ntpUTCTimeStamp = NewTimeUtils.UtcDateTimeToTimeStamp(dateTime);
                Debug.LogWarning(countryCode + " " + url + " Ture");
                Debug.LogWarning(_ntpLocalTime);
                // Set before _isRequesting is cleared, so the polling coroutine sees the success
                // when it resumes.
                _gotNtpTime = true;
                _isRequesting = false;
            }
            catch (Exception e)
            {
                // On failure only _isRequesting is cleared and the socket closed; _gotNtpTime
                // keeps its earlier value.
                Debug.LogWarning(countryCode + " " + url + " False" + e.ToString());
                _isRequesting = false;
                if (socket != null)
                {
                    socket.Close();
                }
            }
        }
    }
}
