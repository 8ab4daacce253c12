// Stand-in for the Wwise sound engine bindings (AkSoundEngine, AkGameObj, AkAudioListener, AK.Wwise):
// nothing is played; posted events, stopped ids and loaded banks are recorded.
using System.Collections.Generic;
using UnityEngine;

public enum AKRESULT
{
    AK_Success = 1,
    AK_Fail = 2,
    AK_InvalidParameter = 31
}

public static class AkSoundEngine
{
    public struct PostedEvent
    {
        public uint eventId;
        public GameObject gameObject;
        public uint playingId;
    }

    public static readonly List<PostedEvent> postedEvents = new List<PostedEvent>();
    public static readonly List<byte[]> loadedBanks = new List<byte[]>();
    private static readonly HashSet<uint> playingIds = new HashSet<uint>();
    private static uint nextPlayingId = 1;

    public static uint PostEvent(uint eventId, GameObject gameObject)
    {
        if (eventId == 0)
            return 0;
        uint playingId = nextPlayingId++;
        postedEvents.Add(new PostedEvent { eventId = eventId, gameObject = gameObject, playingId = playingId });
        // Nothing is played, so the id counts as playing until StopPlayingID removes it; in Wwise
        // a playing id also ends when its sound finishes.
        playingIds.Add(playingId);
        return playingId;
    }

    public static void StopPlayingID(uint playingId) => playingIds.Remove(playingId);

    public static bool IsPlaying(uint playingId) => playingIds.Contains(playingId);

    public static AKRESULT LoadBank(byte[] bankData, out uint bankId)
    {
        bankId = 0;
        if (bankData == null)
            return AKRESULT.AK_InvalidParameter;
        loadedBanks.Add(bankData);
        bankId = (uint)loadedBanks.Count;
        return AKRESULT.AK_Success;
    }
}

public class AkGameObj : MonoBehaviour
{
}

public class AkAudioListener : MonoBehaviour
{
}

namespace AK.Wwise
{
    public class Event
    {
        public const uint INVALID_ID = 0;
    }
}
