using System;
using UnityEngine;

/// <summary>
/// The game's layer over the game service (sign-in and leaderboard), written over Social.
/// </summary>
public class ServiceCtrl {

    public static Action signInCallback;

    static bool signedIn = false;

    public static bool SignedIn () {
        return signedIn;
    }

    public static void SignIn (Action<bool> callback, bool showUI) {
        Social.localUser.Authenticate((bool success) => {
            signedIn = success;

            if (success && signInCallback != null) {
                signInCallback();
            }

            if (callback != null) {
                callback(success);
            }
        });
    }

    public static void SignOut () {
        signedIn = false;
    }

    // only reported while signed in
    public static void ReportScore (int score, string board = "") {
        if (!signedIn) {
            return;
        }

        Social.ReportScore(score, board, (bool success) => {});
    }

    public static void ShowLeaderboardUI () {
        Social.ShowLeaderboardUI();
    }
}
