// Stand-in for the platform game services: Android sign-in with leaderboards and cloud save, and iOS
// Game Center (sign-in, leaderboards). Sign-in succeeds; scores are kept per board for the run and
// listed when shown; cloud save writes the text to cloud_save.dat in Application.persistentDataPath and
// cloud load reads it back. Each step is printed "[Games] ..." or "[GameCenter] ...".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Platform
{
    public class GameServices
    {
        public static readonly GameServices Android = new GameServices("Games");
        public static readonly GameServices IOS = new GameServices("GameCenter");

        private readonly string m_tag;
        private readonly Dictionary<string, List<long>> m_boards = new Dictionary<string, List<long>>();

        public bool IsSignedIn { get; private set; }

        private GameServices(string tag)
        {
            m_tag = tag;
        }

        private static string CloudFile
        {
            get { return Path.Combine(Application.persistentDataPath, "cloud_save.dat"); }
        }

        private void Print(string text)
        {
            Console.WriteLine("[" + m_tag + "] " + text);
        }

        public bool SignIn()
        {
            IsSignedIn = true;
            Print("signed in");
            return true;
        }

        public bool ReportScore(string board, long score)
        {
            if (!IsSignedIn)
            {
                Print("score " + score + " not posted: not signed in");
                return false;
            }
            if (!m_boards.TryGetValue(board, out List<long> scores))
                m_boards[board] = scores = new List<long>();
            scores.Add(score);
            Print("score " + score + " posted to " + board);
            return true;
        }

        public void ShowLeaderboard(string board)
        {
            m_boards.TryGetValue(board, out List<long> scores);
            Print("leaderboard " + board + ": " + string.Join(", ", (scores ?? new List<long>()).OrderByDescending(s => s)));
        }

        public bool SaveToCloud(string data)
        {
            if (!IsSignedIn)
            {
                Print("cloud save failed: not signed in");
                return false;
            }
            File.WriteAllText(CloudFile, data);
            Print("cloud saved (" + data.Length + " chars)");
            return true;
        }

        // The saved text, or null when not signed in or nothing was saved.
        public string LoadFromCloud()
        {
            if (!IsSignedIn || !File.Exists(CloudFile))
            {
                Print(IsSignedIn ? "cloud load: nothing saved" : "cloud load failed: not signed in");
                return null;
            }
            string data = File.ReadAllText(CloudFile);
            Print("cloud loaded (" + data.Length + " chars)");
            return data;
        }
    }
}
