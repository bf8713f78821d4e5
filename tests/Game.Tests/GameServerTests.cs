using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using LitJson;
using UnityEngine;
using Xunit;

// The game server stand-in answers a command that CallService posts: the request's data is
// encoded and the reply's data decoded with the game's own GameEncryption.
public class GameServerTests
{
    [Fact]
    public void RegisterGuestRoundTripsThroughCallService()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        string strPort = ((IPEndPoint)probe.LocalEndpoint).Port.ToString();
        probe.Stop();
        GameServer.Start(strPort);
        Environment.SetEnvironmentVariable("GAME_SERVER", "http://127.0.0.1:" + strPort);

        string strReply = null;
        CallService.Use(null).UserRegisterGuest((bAccess, strResult) => strReply = strResult, "Mira Stone", "device-1", "0", "0");
        var clock = Stopwatch.StartNew();
        while (strReply == null && clock.Elapsed.TotalSeconds < 20)
            EngineLoop.RunFrames(1);

        JsonData js = JsonMapper.ToObject(strReply);
        Assert.Equal("1", js["status"].ToString());
        Assert.Equal("Mira Stone", js["data"]["user_details"]["dn"].ToString());
        Assert.Equal(5000, (int)js["data"]["gameplay_data"]["m"]);
    }
}
