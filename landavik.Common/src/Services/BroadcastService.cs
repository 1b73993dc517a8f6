/*
 * Finds the address of a PC on the local network by UDP broadcast. GetPcAdressByBroadcast makes up
 * to five attempts through GetAddress, and each attempt gets its own five-second cancellation
 * token. GetAddress sends the current user id on port 8766 and polls for replies until a success
 * reply, the caller's cancel check, or the timeout ends it. A reply that rejects the user is
 * remembered, but it is returned only if no attempt yields an address.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using landavik.Common.Logging;

namespace landavik.Common.Services
{
    public class BroadcastService : IBroadcastService
    {
        /// <summary>
        /// Returns the replying PC's IP address as text, the marker "BadUser" if the only answers
        /// rejected the user, or an empty string if nothing answered or an error occurred.
        /// </summary>
        public async Task<string> GetPcAdressByBroadcast(Guid currUserId, Func<bool> fCheckCancel)
        {
            try
            {
                var sResult = string.Empty;
                var sBadUser = string.Empty;

                var nCnt = 0;
                // Stops after the first attempt that yields an address. If nothing answers, all
                // five attempts run, so the worst case is about 25 seconds.
                while (nCnt < 5 && string.IsNullOrEmpty(sResult))
                {
                    var cancelTokenSrc = new CancellationTokenSource(5000);
                    sResult = await GetAddress(currUserId, fCheckCancel, cancelTokenSrc.Token).ConfigureAwait(false);

                    // A rejection clears sResult so the loop keeps trying. For example, if attempt
                    // 1 gets "BadUser" and attempts 2 to 5 time out, the method returns "BadUser"
                    // after all five attempts.
                    if (sResult == "BadUser")
                    {
                        sBadUser = sResult;
                        sResult = string.Empty;
                    }

                    cancelTokenSrc.Dispose();

                    nCnt++;
                }

                return !string.IsNullOrEmpty(sResult) ? sResult : sBadUser;
            }
            catch (Exception ex)
            {
                // Exceptions are reported to the caller as an empty string, the same result as no
                // reply.
                LogErrorManager.LogError(ex, "AndroidBroadcastService", "GetPcAdressByBroadcast");
                return string.Empty;
            }
        }

        /// <summary>
        /// Sends one broadcast and listens on the same socket. Returns the sender's IP on a success
        /// reply, "BadUser" on a rejection, or an empty string on timeout, cancel or error.
        /// </summary>
        public static async Task<string> GetAddress(Guid currUserId, Func<bool> fCheckCancel, CancellationToken token)
        {
            var ipAddress = string.Empty;
            UdpClient client = null;
            try
            {
                // Binds local port 8766. If the port is already taken, the constructor throws, the
                // error is logged, and the method returns an empty string.
                client = new UdpClient(8766) {EnableBroadcast = true};
                var address = IPAddress.Broadcast;
                // The environment variable, when set, replaces the broadcast address as the
                // destination. It must parse as an IP address, otherwise the exception is caught
                // and the result is empty.
                var setting = Environment.GetEnvironmentVariable("LANDAVIK_BROADCAST");
                if (!string.IsNullOrEmpty(setting))
                    address = IPAddress.Parse(setting);
                var iep = new IPEndPoint(address, 8766);
                var sendBytes = Encoding.ASCII.GetBytes("LANDAVIK-TokenMobile;" + currUserId);
                await client.SendAsync(sendBytes, sendBytes.Length, iep).ConfigureAwait(false);

                Task<UdpReceiveResult> result = null;
                // Each wait below lasts at most 500 ms, so a cancel from fCheckCancel or the token
                // is noticed within about half a second.
                while (!fCheckCancel() && !token.IsCancellationRequested)
                {
                    // A receive still pending after a 500 ms wait is kept rather than restarted,
                    // so a datagram that arrives later completes the same task.
                    if (result == null)
                        result = client.ReceiveAsync();
                    result.Wait(500);
                    if (result.IsCompleted)
                    {
                        var r = result.Result;
                        result = null;
                        var receiveString = Encoding.ASCII.GetString(r.Buffer);
                        // A rejection does not break the loop. Listening continues so that a later
                        // success reply from another PC still wins. Messages matching neither text
                        // are ignored.
                        if (receiveString == "LANDAVIK-TokenWin-BadUser")
                            ipAddress = "BadUser";
                        if (receiveString == "LANDAVIK-TokenWin")
                        {
                            ipAddress = r.RemoteEndPoint.Address.ToString();
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogErrorManager.LogError(ex, "AndroidBroadcastService", "GetPcAdressByBroadcast");
            }
            finally
            {
                // Closing frees port 8766 so the next attempt can bind it again.
                if (client != null)
                    client.Close();
            }

            return ipAddress;
        }
    }
}
