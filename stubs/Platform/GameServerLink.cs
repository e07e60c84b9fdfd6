// Stand-in link to the game server (stubs/GameServer): the packet key both ends use, and the server
// address setting DW_SERVER_URL (read on each request; default http://127.0.0.1:10000/). The server
// in stubs/GameServer reads the key from here too, so it lives in one place.
using System;

namespace Platform
{
    public static class GameServerLink
    {
        public const string PacketKey = "DwWebPacket#2017";

        public static string Url
        {
            get
            {
                string url = Environment.GetEnvironmentVariable("DW_SERVER_URL");
                return string.IsNullOrEmpty(url) ? "http://127.0.0.1:10000/" : url;
            }
        }
    }
}
