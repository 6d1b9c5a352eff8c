using UnityEngine;

/// <summary>
/// Animation helpers that play or stop the default clip at once, whether it is playing now or not.
/// </summary>
public static class UnityExtension
{
	/// <summary>Plays the default clip; rewind starts it again from its beginning.</summary>
	public static void ForcePlay(this Animation anim, bool rewind)
	{
		if (null == anim) return;
		if (rewind)
			ForcePlay(anim, 0.0f);
		else
			anim.Play();
	}

	/// <summary>Plays the default clip from the given time (seconds).</summary>
	public static void ForcePlay(this Animation anim, float time)
	{
		if (null == anim) return;
		anim.Stop();
		anim.Play();
		if (null != anim.clip)
			anim[anim.clip.name].time = time;
	}

	/// <summary>Stops every clip; rewind also puts the default clip back on its first frame.</summary>
	public static void ForceStop(this Animation anim, bool rewind)
	{
		if (null == anim) return;
		if (rewind && null != anim.clip)
		{
			anim[anim.clip.name].time = 0.0f;
			anim.Sample();
		}
		anim.Stop();
	}
}
