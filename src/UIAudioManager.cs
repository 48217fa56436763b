/*
 * Plays UI and placement sound effects through a single AudioSource on this GameObject. Each call
 * swaps the source's clip, so a new sound cuts off the one playing. Muting sets the global
 * AudioListener volume to 0 or 1.
 */
using UnityEngine;

public class UIAudioManager : MonoBehaviour {

  public static UIAudioManager instance;

  public AudioClip HoverClip;
  public AudioClip ClickClip;
  public AudioClip EntityPlacement;
  public AudioClip EntityRemove;

  AudioSource theSource;

  // Use this for initialization
  void Awake() {
    if (instance == null) {
      instance = this;
    }
  }

  void Start() {
    // The play methods need this to have run, because theSource stays null until then.
    theSource = this.GetComponent<AudioSource>();
  }

  public void PlayHover() {
    this.theSource.clip = HoverClip;
    this.theSource.Play();
  }

  public void PlayClick() {
    this.theSource.clip = ClickClip;
    this.theSource.Play();
  }

  public void PlayEntityPlacementClip() {
    this.theSource.clip = EntityPlacement;
    this.theSource.Play();
  }

  public void PlayEntityRemovedClip() {
    this.theSource.clip = EntityRemove;
    this.theSource.Play();
  }

  public void MuteAUdio() {
    AudioListener.volume = 0f;
  }

  public void UnMuteAUdio() {
    AudioListener.volume = 1f;
  }
}
