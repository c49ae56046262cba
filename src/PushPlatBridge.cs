/*
 * Static wrappers pass each call unchanged to the native function of the same name with a leading
 * underscore. DllImport of "__Internal" binds to symbols linked into the player itself, so these
 * calls work only where that native code is linked in.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class PushPlatBridge{

    /// <summary>
    /// Standard is 1 and Secondary is 2. The enum is marshalled as its int value, so these numbers
    /// must match what the native side expects.
    /// </summary>
    public enum PushPlatShowType
    {
        Standard= 1,
        Secondary = 2
    }

    [DllImport ("__Internal")]
    private static extern void _initWithAppkey (string appKey, string appSecret, string channelId, bool enable);
    [DllImport ("__Internal")]
    private static extern void _showPushPlatWithShowType(PushPlatShowType showType);

    [DllImport ("__Internal")]
    private static extern void _getAward();

    [DllImport ("__Internal")]
    private static extern void _getTaskList();

    [DllImport ("__Internal")]
    private static extern void _commitTaskWithEventID(string eventId);

    public static void initWithAppkey(string appKey, string appSecret, string channelId, bool enable)
    {
        _initWithAppkey (appKey, appSecret, channelId, enable);
    }

    public static void showPushPlatWithShowType(PushPlatShowType showType)
    {
        _showPushPlatWithShowType(showType);
    }

    public static void getTaskList()
    {
        _getTaskList ();
    }

    public static void getAward()
    {
        _getAward ();
    }

    public static void commitTaskWithEventID(string eventId)
    {
        _commitTaskWithEventID(eventId);
    }

    private void Start () {
	}
	
	private void Update () {
	}
}
