/*
 * Plays MusicTracks in order and restarts from the first track after the last one. Each frame it
 * checks the AudioSource and queues the next clip once nothing is playing.
 */
using UnityEngine;

public class MusicManager : MonoBehaviour
{
	
	public AudioClip[] MusicTracks;
	AudioSource theSource;
	int currentTrackIndex;

	// Use this for initialization
	void Start ()
	{
		theSource = GetComponent<AudioSource>();
		currentTrackIndex = 0;
		PlayNewTrack();
	}
	
	// Update is called once per frame
	void Update ()
	{

		if(!theSource.isPlaying)
		{
			PlayNewTrack();
		}
	}

	void PlayNewTrack()
	{
		// The index is wrapped before it is used because it is incremented after every play.
		if(currentTrackIndex >= MusicTracks.Length)
		{
			currentTrackIndex = 0;
		}

		theSource.clip = MusicTracks[currentTrackIndex];
		theSource.PlayDelayed(1.0f);
		currentTrackIndex++;
	}
}
