// Stand-in for the Unity engine's Social API: the sign-in and leaderboard service is not rebuilt.
// The local user's sign-in succeeds at once; each board keeps the scores reported to it while
// signed in, and ShowLeaderboardUI prints them, highest first.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        class LocalUser : ILocalUser
        {
            public bool authenticated;

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                callback(true);
            }
        }

        static LocalUser user = new LocalUser();
        public static Dictionary<string, List<long>> boards = new Dictionary<string, List<long>>();

        public static ILocalUser localUser { get { return user; } }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (user.authenticated)
            {
                if (!boards.ContainsKey(board)) boards[board] = new List<long>();
                boards[board].Add(score);
            }
            callback(user.authenticated);
        }

        public static void ShowLeaderboardUI()
        {
            foreach (var board in boards)
            {
                Console.WriteLine("leaderboard " + (board.Key == string.Empty ? "(default)" : board.Key) + ":");
                int rank = 1;
                foreach (var score in board.Value.OrderByDescending(s => s)) Console.WriteLine("  " + rank++ + ". " + score + " local player");
            }
            if (boards.Count == 0) Console.WriteLine("leaderboard: no scores");
        }
    }
}
