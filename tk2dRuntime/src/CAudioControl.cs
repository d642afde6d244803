using UnityEngine;

/// <summary>
/// Audio control.
/// one instance with unique name of audio has to exist
/// if you want to play different sounds the audio manager
/// handles that.
/// </summary>
[AddComponentMenu("DRALAVIAEffects/AudioControl")]
public class CAudioControl : MonoBehaviour {
	/// <summary>
	/// start playing audio unity instance with an audioclip with _audioname
	/// in a loop.
	/// </summary>
	/// <param name="_audioname">Audioname.</param>
	public virtual void PlayAudioLoop( string _audioname){
		// Both helpers only pick the play type; all playback goes through PlayAudio, so a subclass
		// override of PlayAudio covers them too.
		PlayAudio(_audioname, PlayType.Loop);
	}
	
	/// <summary>
	/// start playing audio unity instance with an audioclip with _audioname
	/// play audio one time.
	/// </summary>
	/// <param name="_audioname">Audioname.</param>
	public virtual void PlayAudioOnce( string _audioname){
		PlayAudio(_audioname, PlayType.Once);
	}

	/// <summary>
	/// Play audioclip with the name _audioname.
	/// </summary>
	/// <param name="_audioname">Audioname.</param>
	/// <param name="_playType">Play type.</param>
	public virtual void PlayAudio( string _audioname, PlayType _playType){
		// With no CAudioManager instance the request is silently dropped, with no queueing and no
		// error.
		if(CAudioManager.Instance != null)
		{
			CAudioManager.Instance.Play(_audioname, _playType);			
		}
	}
	
	/// <summary>
	/// Stop playing audio unity instance with an audioclip with _audioname.
	/// </summary>
	/// <param name="_audioname">Audioname.</param>
	/// <param name="_playType">_play type.</param>
	public virtual void StopAudio( string _audioname, PlayType _playType){
		if(CAudioManager.Instance != null)
		{
			CAudioManager.Instance.Stop(_audioname);			
		}
	}
}
