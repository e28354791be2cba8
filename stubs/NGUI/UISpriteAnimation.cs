// Stands in for NGUI's UISpriteAnimation: plays the sprites whose names start with namePrefix. No atlas holds
// their frames here, so a run lasts a placeholder second of game time; a run that does not loop then stops.
using UnityEngine;

public class UISpriteAnimation : MonoBehaviour
{
	const float PLACEHOLDER_RUN_TIME = 1f;

	public int framesPerSecond = 30;
	public string namePrefix = "";
	public bool loop = true;

	bool mActive = true;
	float mTime = 0f;

	public bool isPlaying
	{
		get { return mActive; }
	}

	void Update()
	{
		if (!mActive)
			return;
		mTime += Time.deltaTime;
		if (mTime >= PLACEHOLDER_RUN_TIME)
		{
			if (loop)
				mTime -= PLACEHOLDER_RUN_TIME;
			else
				mActive = false;
		}
	}

	public void Play()
	{
		mActive = true;
	}

	public void Pause()
	{
		mActive = false;
	}

	public void ResetToBeginning()
	{
		mActive = true;
		mTime = 0f;
	}
}
