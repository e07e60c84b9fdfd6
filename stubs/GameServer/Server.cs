/*
 * Stand-in for the game's web server. Listens on 127.0.0.1 and answers the packets WebServer posts:
 * the body is WebPacket.Encode's text (MD5 hex of the JSON, then base64 of the JSON XOR-ed with the
 * packet key). Purchase checks (ids 1, 3) answer ids 2, 4 with verify 0, since billing is unpaid.
 * Coupons (id 5) answer id 6: Return 0 with the coupon's type, luby and gold for a code in coupons.json
 * not used yet (used codes are kept in used_coupons.txt in the data folder), 2 for an unknown code,
 * 3 for a used one. The answer is encoded as WebPacket.Decode reads it: base64 of the XOR-ed JSON.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Platform;

namespace GameServer
{
    public class Server
    {
        private class Coupon
        {
            public int Type;
            public int Luby;
            public int Gold;
        }

        private const string KEY = GameServerLink.PacketKey;

        private HttpListener m_listener;
        private Dictionary<string, Coupon> m_coupons;
        private string m_usedFile;

        public void Start(int port, string dataDir)
        {
            m_coupons = JsonConvert.DeserializeObject<Dictionary<string, Coupon>>(
                File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "coupons.json")));
            Directory.CreateDirectory(dataDir);
            m_usedFile = Path.Combine(dataDir, "used_coupons.txt");

            m_listener = new HttpListener();
            m_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            m_listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            m_listener.Close();
        }

        // One request at a time, so a coupon cannot be used twice by two requests at once.
        private void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = m_listener.GetContext(); }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException) { return; }

                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                string answer = context.Request.HttpMethod == "POST" ? Answer(body) : null;
                byte[] bytes = Encoding.ASCII.GetBytes(answer ?? string.Empty);
                context.Response.StatusCode = answer == null ? 400 : 200;
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        // The encoded answer, or null for a packet whose MD5 does not match or whose id is unknown.
        private string Answer(string body)
        {
            string json;
            try { json = Decode(body.Substring(32)); }
            catch (Exception e) when (e is ArgumentException || e is FormatException) { return null; }
            if (!Md5(json).Equals(body.Substring(0, 32), StringComparison.OrdinalIgnoreCase))
                return null;

            JObject request = JObject.Parse(json);
            JObject reply;
            switch ((string)request["id"])
            {
                case "1": reply = new JObject { ["id"] = 2, ["sku"] = request["sku"], ["verify"] = 0 }; break;
                case "3": reply = new JObject { ["id"] = 4, ["sku"] = request["sku"], ["verify"] = 0 }; break;
                case "5": reply = UseCoupon((string)request["code"] ?? string.Empty); break;
                default: return null;
            }
            string text = JsonConvert.SerializeObject(reply,
                new JsonSerializerSettings { StringEscapeHandling = StringEscapeHandling.EscapeNonAscii });
            Console.WriteLine("[Server] " + json + " -> " + text);
            return Encode(text);
        }

        private JObject UseCoupon(string code)
        {
            int ret = 0;
            if (!m_coupons.TryGetValue(code, out Coupon coupon))
                ret = 2;
            else if (File.Exists(m_usedFile) && File.ReadAllLines(m_usedFile).Contains(code))
                ret = 3;
            else
                File.AppendAllText(m_usedFile, code + "\n");

            bool ok = ret == 0;
            return new JObject
            {
                ["id"] = 6, ["Return"] = ret,
                ["RetCouponType"] = ok ? coupon.Type : 0, ["RetLuby"] = ok ? coupon.Luby : 0, ["RetGold"] = ok ? coupon.Gold : 0,
            };
        }

        // WebPacket.Encode XOR-ed the JSON's characters, then took their UTF-8 bytes.
        private static string Decode(string data)
        {
            char[] chars = Encoding.UTF8.GetString(Convert.FromBase64String(data)).ToCharArray();
            for (int i = 0; i < chars.Length; i++)
                chars[i] = (char)(chars[i] ^ KEY[i % KEY.Length]);
            return new string(chars);
        }

        // WebPacket.Decode XORs each byte with the key; the text is ASCII (non-ASCII escaped).
        private static string Encode(string json)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(json);
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = (byte)(bytes[i] ^ KEY[i % KEY.Length]);
            return Convert.ToBase64String(bytes);
        }

        private static string Md5(string text)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
        }
    }
}
