// Stand-in for Unity's rendering, animation, camera and audio components. Nothing is drawn and no sound is
// made: a sound played is printed as "[sound] name", music started as "[music] name".
using System;

namespace UnityEngine
{
	public class Sprite : Object
	{
		public Bounds bounds;

		// A blank placeholder of one unit square.
		public Sprite(string name)
		{
			this.name = name;
			bounds.size = new Vector3(1, 1, 0);
		}
	}

	public class SpriteRenderer : Component
	{
		public Sprite sprite;
		public Color color = new Color(1, 1, 1, 1);
		public bool enabled = true;
	}

	public class Animator : Component
	{
		public void SetBool(string name, bool value)
		{
		}

		public void SetFloat(string name, float value)
		{
		}
	}

	// An orthographic camera: viewport (0,0)-(1,1) spans 2 * orthographicSize high, aspect times as wide.
	public class Camera : Component
	{
		public float orthographicSize = 5, aspect = 16f / 9;

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 d = position - transform.position;
			return new Vector3(d.x / (2 * orthographicSize * aspect) + 0.5f, d.y / (2 * orthographicSize) + 0.5f, d.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position) =>
			transform.position + new Vector3((position.x - 0.5f) * 2 * orthographicSize * aspect, (position.y - 0.5f) * 2 * orthographicSize, position.z);
	}

	public class AudioClip : Object
	{
		public float length;

		public AudioClip(string name, float length)
		{
			this.name = name;
			this.length = length;
		}
	}

	public class AudioSource : Component
	{
		public float volume = 1;
		public AudioClip clip;
		float mEndTime;

		public bool isPlaying => Time.time < mEndTime;

		public void Play()
		{
			mEndTime = Time.time + clip.length;
			Console.WriteLine("[music] " + clip.name);
		}

		public void Stop() => mEndTime = 0;

		public void PlayOneShot(AudioClip clip) => Console.WriteLine("[sound] " + clip.name);
	}
}
