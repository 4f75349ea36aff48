/*
 * Plays a frame list on a UI Image. A list such as "0-3, *, 5" is turned into slots: ranges run in
 * either direction, "*" hides the image, and plain numbers index mSprites. Start expands the list
 * once. Update then spreads the clip duration evenly across the slots, either looping or holding
 * the last slot.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdvancedFrameAnimator : MonoBehaviour
{
	public string mAnimationList = string.Empty;
	public float mClipDuration = 1.0f;
	public bool mLoop = true;
	public Image mTargetSprite = null;
	public Sprite[] mSprites = null;
	
	float _clipTime = 0;
	int _currentFrame = 0;

	/// <summary>
	/// Room for 255 expanded slots.
	/// </summary>
	int[] _expandedFrames = new int[255];
	int _expandedFrameCount = 0;

	// Use this for initialization
	void Start ()
	{
		// Spaces are removed first, so "2-0, *" becomes the slots 2, 1, 0 and -1.
		string animString = mAnimationList.Replace(" ", string.Empty);
		string[] animList = animString.Split(',');
		
		for (int x=0; x<animList.Length; x++)
		{
			if (animList[x].IndexOf("-") > -1)
			{
				string[] items = animList[x].Split('-');
				int startVal = int.Parse(items[0]);
				int endVal = int.Parse(items[1]);
				
				if (startVal < endVal)
				{
					while (startVal <= endVal)
					{
						_expandedFrames[_expandedFrameCount++] = startVal++;
					}
				}
				else
				{
					while (startVal >= endVal)
					{
						_expandedFrames[_expandedFrameCount++] = startVal--;
					}
				}
			}
			else if (animList[x] == "*") 
			{
				_expandedFrames[_expandedFrameCount++] = -1;
			}
			else
			{
				_expandedFrames[_expandedFrameCount++] = int.Parse(animList[x]);
			}
		}

		// The random start time keeps several animators from playing in step.
		_clipTime = DRANORIX.Utils.RndRange(0, _expandedFrameCount);
	}

	public void ResetAnimation()
	{
		_clipTime = 0;
	}
	
	// Update is called once per frame
	void Update ()
	{
		_clipTime += Time.deltaTime;

		if (mLoop)
		{
			// The duration is subtracted only once per frame.
			if (_clipTime > mClipDuration) 
				_clipTime -= mClipDuration;
		}
		else
		{
			if (_clipTime > mClipDuration)
				_clipTime = mClipDuration;
		}

		// Maps elapsed time onto a slot. With a duration of 1 and 5 slots, time 0.5 gives slot 2,
		// and time 1 the last slot.
		_currentFrame = Mathf.Min((int)DRANORIX.Utils.GraphLerp(0, mClipDuration, 0, _expandedFrameCount, _clipTime), _expandedFrameCount - 1);
		// A negative slot index, or a slot holding -1 from "*", hides the image instead of
		// changing its sprite.
		if (_currentFrame < 0 || (_currentFrame < _expandedFrames.Length && _expandedFrames[_currentFrame] < 0))
		{
			mTargetSprite.gameObject.SetActive(false);
		}
		else
		{
			mTargetSprite.gameObject.SetActive(true);

			if (_currentFrame >= 0 && _currentFrame < _expandedFrames.Length)
			{
				mTargetSprite.sprite = mSprites[_expandedFrames[_currentFrame]];
			}
		}
	}
}
