/*
 * Runs a tire course for one character at a time. IsUsable picks the first entry point near the
 * character and returns one of two routes: a jump through jumpPoint, or a run along runningPoint.
 * Either route ends at the paired entry point. The busy flag is set there and cleared by Finish.
 */
using UnityEngine;

/// <summary>
/// タイヤ３くぐり＋ジャンプ
/// </summary>
public class Tire : DecopartsManager
{
	[SerializeField]
	public Vector3[] entryPoint;
	[SerializeField]
	public Vector3[] runningPoint;
	[SerializeField]
	public Vector3 jumpPoint;

	bool busy;

    public override Vector3[] GetEntryPoints()
    {
        return this.RevisionTurn(this.entryPoint);
    }
	
    public override bool IsBusy ()
    {
		return busy;
    }

	public override bool IsAllBusy ()
	{
		return IsBusy();
	}

    public override bool IsPlayingAnimation()
    {
        return IsBusy();
    }

	public override bool IsBusyByEntryPoint (int entryPointIndex)
	{
		return IsBusy();
	}

	public void Finish()
	{
		busy = false;
	}

    protected override Param IsUsable(Character chara)
    {
		// A character that last used this same object gets null while GetDiffTime of that use is
		// under 10.
		if(chara.LastUseDecoparts == this && GameController.GetDiffTime(chara.LastUseDecopartsTime) < 10){ return null; }
        if (busy){return null;}

        Vector3 charaPos = chara.transform.localPosition - this.transform.localPosition;

		for(int i = 0; i < this.entryPoint.Length; i++)
		{
			Vector3 startPoint = this.entryPoint[i];
			// The character offset is turned with RevisionTurn here and compared to the raw entry
			// point.
			if ((startPoint - this.RevisionTurn(charaPos)).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			var info = new RoutineParam();
			info.entryPoint = this.TransformPoint(startPoint);
            // Entries 0 and 1 pair with each other through 1 - i; entries 2 and 3 pair through 5 -
            // i, so 2 ends at 3 and 3 ends at 2, with the running path reversed for 3.
            if (i < 2)//ジャンプイン
			{
                info.runningPath = null;
                info.jumpPoint = this.TransformPoint(jumpPoint);
                info.endPoint = this.TransformPoint(entryPoint[1 - i]);
            }
            else//走りイン
			{
				info.runningPath = this.TransformPoint(runningPoint);
                if(i == 3){System.Array.Reverse(info.runningPath);}

                info.endPoint = this.TransformPoint(entryPoint[5 - i]);
			}
			busy = true;
			return CreateParam(CharacterState.Decoparts_Tire, info);
		}

		return null;
    }

	[System.Serializable]
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3[] runningPath;
		public Vector3 jumpPoint;
        public Vector3 endPoint;
	}
}
