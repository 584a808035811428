// Stand-in for the VoxelBusters native plug-ins (the phone's share sheet, web view and game
// services): nothing native here. Sharing and the web view print what they would show and answer
// like a closed sheet; game services are never signed in.
using System;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    public enum eShareResult { CLOSED, FAILED }
    public enum eLeaderboardTimeScope { TODAY, WEEK, ALL_TIME }
    public enum eWebviewControlType { NO_CONTROLS, CLOSE_BUTTON, TOOLBAR }

    public class SocialShareSheet
    {
        public string Text;
        public string URL;
    }

    public class Sharing
    {
        /// <summary>
        /// Always true in this stub, whatever the device; the plug-in itself checks whether the
        /// device can send messages.
        /// </summary>
        public bool IsMessagingServiceAvailable() { return true; }
        public void ShowView(SocialShareSheet sheet, Action<eShareResult> onCompletion)
        {
            Debug.Log("[share sheet] " + sheet.Text + " " + sheet.URL);
            onCompletion(eShareResult.CLOSED);
        }
    }

    public class NativeUI
    {
        public void SetPopoverPointAtLastTouchPosition() { }
    }

    public class LocalUser
    {
        public bool IsAuthenticated { get { return false; } }
        public void Authenticate(Action<bool, string> onCompletion)
        {
            Debug.Log("[game services] sign-in requested");
            onCompletion(false, "game services are not available on this device");
        }
        public override string ToString() { return "LocalUser (not signed in)"; }
    }

    public class GameServices
    {
        public LocalUser LocalUser { get; } = new LocalUser();
        public void ShowAchievementsUI(Action<string> onCompletion)
        {
            Debug.Log("[game services] would open the achievements screen");
            onCompletion("user is not signed in");
        }
        public void ShowLeaderboardUIWithID(string strId, eLeaderboardTimeScope timeScope, Action<string> onCompletion)
        {
            Debug.Log("[game services] would open the leaderboard " + strId + " (" + timeScope + ")");
            onCompletion("user is not signed in");
        }
    }

    public class WebView : MonoBehaviour
    {
        public Color BackgroundColor;
        public eWebviewControlType ControlType;
        string m_strUrl;
        /// <summary>
        /// Does nothing in this stub; the plug-in's call sizes the web view to fill the screen.
        /// </summary>
        public void SetFullScreenFrame() { }
        public void LoadRequest(string strUrl) { m_strUrl = strUrl; }
        public void Show() { Debug.Log("[web view] " + m_strUrl + " (closed)"); }
    }
}

public static class NPBinding
{
    public static VoxelBusters.NativePlugins.Sharing Sharing { get; } = new VoxelBusters.NativePlugins.Sharing();
    public static VoxelBusters.NativePlugins.NativeUI UI { get; } = new VoxelBusters.NativePlugins.NativeUI();
    public static VoxelBusters.NativePlugins.GameServices GameServices { get; } = new VoxelBusters.NativePlugins.GameServices();
}
