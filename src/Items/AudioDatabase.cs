/*
 * Plays sound effects at a world position from clips indexed by effect type; PlayClip does nothing
 * for types with no slot or no clip.
 */
using UnityEngine;

namespace Braroria
{
	public class AudioDatabase : MonoBehaviour
	{
		public static AudioDatabase Instance;

		/// <summary>
		/// Indexed by (int)SoundEffectType.
		/// </summary>
		public AudioClip[] clips = new AudioClip[0];

		private void Start()
		{
			Instance = this;
		}

		public void PlayClip(SoundEffectType type, Vector3 position)
		{
			int index = (int)type;
			if (clips != null && index >= 0 && index < clips.Length && clips[index] != null)
				AudioSource.PlayClipAtPoint(clips[index], position);
		}
	}
}
