/*
 * Sends the game's web packets (coupon, purchase checks) to the game server and hands each answer to the
 * current stage's DispatchWebPacket. The server address is the DW_SERVER_URL setting. The post waits for
 * the answer on the caller's frame; a failed connection prints "[Web] ..." and closes the indicator.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using UnityEngine;
using Platform;

public class WebServer
{
    // 요청 패킷 (응답은 +1: StageGame.DispatchWebPacket)
    private const string WEB_VERITY_GOOGLE_REQ_ID        = "1";
    private const string WEB_VERITY_GOOGLE_ADV_REQ_ID    = "3";
    private const string WEB_COUPON_REQ_ID               = "5";

    private static WebServer s_instance;

    private HttpClient m_client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };

    public static WebServer Instance()
    {
        if (s_instance == null)
        {
            s_instance = new WebServer();
        }
        return s_instance;
    }

    // 구글 인앱 결제 검증 요청
    public void WEB_VERITY_GOOGLE_REQ(string sku, string json, string sign)
    {
        WebPacket pak = new WebPacket(WEB_VERITY_GOOGLE_REQ_ID);
        pak.Push("sku", sku);
        pak.Push("json", json);
        pak.Push("sign", sign);
        Send(pak);
    }

    // 유료 버전 인앱 결제 검증 요청
    public void WEB_VERITY_GOOGLE_ADV_REQ(string sku, string json, string sign)
    {
        WebPacket pak = new WebPacket(WEB_VERITY_GOOGLE_ADV_REQ_ID);
        pak.Push("sku", sku);
        pak.Push("json", json);
        pak.Push("sign", sign);
        Send(pak);
    }

    // 쿠폰 보상 요청
    public void WEB_COUPON_REQ(string code)
    {
        WebPacket pak = new WebPacket(WEB_COUPON_REQ_ID);
        pak.Push("code", code);
        Send(pak);
    }

    private void Send(WebPacket pak)
    {
        pak.Serialize();
        pak.Encode(GameServerLink.PacketKey);

        string answer;
        try
        {
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, GameServerLink.Url);
            request.Content = new StringContent(pak.GetData(), Encoding.UTF8, "text/plain");
            HttpResponseMessage response = m_client.Send(request);
            response.EnsureSuccessStatusCode();
            answer = new StreamReader(response.Content.ReadAsStream()).ReadToEnd();
        }
        catch (Exception e) when (e is HttpRequestException || e is OperationCanceledException || e is IOException)
        {
            Console.WriteLine("[Web] " + GameServerLink.Url + ": " + e.Message);
            SingletonUi<GuiIndicator>.Instance.Close();
            return;
        }

        WebPacket ack = new WebPacket();
        ack.SetData(answer);
        ack.Decode(GameServerLink.PacketKey);
        ack.Deserialize();
        SingletonMono<StageMgr>.Instance.CurrentStage.DispatchWebPacket(ack);
    }
}
