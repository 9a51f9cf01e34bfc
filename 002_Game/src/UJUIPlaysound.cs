using Game.Core.Audio;
using Game.Core.Extension;
using UnityEngine;

/// <summary>
/// Plays a sound effect at the sound-effect volume of the settings.
/// </summary>
public class UJUIPlaysound : MonoBehaviour
{
  public AudioClip audioClip;
  public float volume = 1f;

  public void Play()
  {
    if (audioClip == null)
      return;
    AudioSource source = gameObject.GetAddComponent<AudioSource>();
    source.PlayOneShot(audioClip, volume * AudioCtrl.GetVolume(Game.Core.Audio.AudioType.Sfx));
  }
}
