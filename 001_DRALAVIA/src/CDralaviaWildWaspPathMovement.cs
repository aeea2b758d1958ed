using PRG_Common;
using UnityEngine;

public class CDralaviaWildWaspPathMovement : DRALAVIA.CDralaviaPathMovement
{
	public bool m_switchSound;

	/// <summary>
	/// Plays the move sound every time this runs, then flips the scale so the sprite faces the next
	/// waypoint.
	/// </summary>
	protected override void CheckForOrientation()
	{
		if (this.m_switchSound)
		{
			CAudioManager.Instance.PlayAndFadeIn("sfx_boss_wasp_move_angry_00");
		}
		else
		{
			CAudioManager.Instance.PlayAndFadeIn("sfx_boss_wasp_move_00");
		}

		if (!this.CheckOrientation)
		{
			return;
		}
		float x = base.transform.localScale.x;
		float y = base.transform.localScale.y;
		int currentIndex = this._currentIndex;
		// The next waypoint wraps around the path. Moving forward it is index+1 (the last index
		// goes to 0), otherwise index-1 (0 goes to Count-1).
		if (this._direction > 0)
		{
			currentIndex = this._currentIndex + 1;
			if (currentIndex > this.Path.Count - 1)
			{
				currentIndex = 0;
			}
		}
		else
		{
			currentIndex = this._currentIndex - 1;
			if (currentIndex < 0)
			{
				currentIndex = this.Path.Count - 1;
			}
		}
		if (this.CheckOrientationType == DRALAVIA.CDralaviaPathMovement.ECheckOrientationType.x || this.CheckOrientationType == DRALAVIA.CDralaviaPathMovement.ECheckOrientationType.xy)
		{
			// Equal x counts as facing right, so x is made positive. Otherwise x is made
			// negative.
			if (this.Path[currentIndex].x >= this.Path[this._currentIndex].x)
			{
				if (x < 0f)
				{
					x *= -1f;
				}
			}
			else if (this.Path[currentIndex].x < this.Path[this._currentIndex].x && x > 0f)
			{
				x *= -1f;
			}
		}
		if (this.CheckOrientationType == DRALAVIA.CDralaviaPathMovement.ECheckOrientationType.y || this.CheckOrientationType == DRALAVIA.CDralaviaPathMovement.ECheckOrientationType.xy)
		{
			// y ends up negative only when the next point is strictly higher, and positive
			// otherwise.
			if (this.Path[currentIndex].y <= this.Path[this._currentIndex].y)
			{
				if (y < 0f)
				{
					y *= -1f;
				}
			}
			else if (this.Path[currentIndex].y > this.Path[this._currentIndex].y && y > 0f)
			{
				y *= -1f;
			}
		}
		base.transform.localScale = new Vector3(x, y, base.transform.localScale.z);
	}
}
