/*
 * Plays audio through sixteen AudioSource components on one object parented to the main camera.
 * Init must run first: it indexes clips by name and creates the channels and the queue. PlaySfx
 * and PlayDistSfx only queue clips by name, so repeating a name before PlayQueue replaces the
 * earlier request. PlayQueue plays each queued clip once on channel 0 and then empties the queue.
 */
using UnityEngine;
using System.Collections.Generic;

public class SfxCall {
  public AudioClip clip;
  public float volume;
  public SfxCall(AudioClip clip, float volume) {
    this.clip = clip;
    this.volume = volume;
  }
}

public class SoundGod {

  public static GameObject gameObject;
  public static AudioSource[] channels = new AudioSource[TOTAL_CHANNELS];
  public static bool[] reservedChannels = new bool[TOTAL_CHANNELS];
  public static Dictionary<string,SfxCall> queue;
  public static int distMax = 8;
  public const int TOTAL_CHANNELS = 16;
  public static Dictionary<string,AudioClip>audioLookup;
  public static void Init(List<AudioClip> audio) {
    audioLookup = new Dictionary<string, AudioClip>();
    // When two clips share a name, the later one in the list wins.
    for (int i = 0; i < audio.Count; i++) 
      audioLookup[audio[i].name] = audio[i];
    gameObject = new GameObject("SoundGod");
    gameObject.transform.SetParent(Camera.main.transform);
    for (int i = 0; i < TOTAL_CHANNELS; i++)
      channels[i] = gameObject.AddComponent<AudioSource>();
    queue = new Dictionary<string, SfxCall>();
  }

  public static void PlayButton() {
    if( !Settings.soundOn ) return;
    channels[0].PlayOneShot(audioLookup["button"]);
  }

  public static void PlaySfx(string name, float volume = 1) {
    if( !Settings.soundOn ) return;
    queue[name] = new SfxCall(audioLookup[name], volume);
  }
  public static void PlayDistSfx(string name, Pos p, float volume=1) {
    if( !Settings.soundOn ) return;
    float dist = 1;
    if( GameGod.inst.map.player != null )
      dist = GameGod.inst.map.player.pos.DistToModifier(p, distMax);
    queue[name] = new SfxCall(audioLookup[name], volume*dist);
  }

  public static void PlayQueue() {
    if( !Settings.soundOn ) {
      queue.Clear();
      return;
    }
    foreach( SfxCall call in queue.Values ) {
      channels[0].PlayOneShot(call.clip, call.volume);
    }
    queue.Clear();
  }
  public static void PlaySound(string name, int channel = 0, float volume = 1, float pitch = 1, bool loop = false) {
    if( !Settings.soundOn ) return;
    // A name missing from the lookup throws here. The null check below only skips an entry whose
    // stored clip is null.
    AudioClip clip = audioLookup[name];
    if( clip != null ) {
      // Unlike the one-shot paths, this replaces the channel's clip and settings and restarts it,
      // cutting off whatever that channel was playing.
      channels[channel].clip  = clip;
      channels[channel].volume = volume;
      channels[channel].pitch = pitch;
      channels[channel].loop = loop;
      channels[channel].Play();
    }
  }
  void Update() {

  }
}
