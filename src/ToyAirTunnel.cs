/*
 * Runs a crawl tunnel for one character at a time. IsUsable picks the first entry point near the
 * character, sets busy, and returns the transformed crawl path ending at the other entry. Finish
 * clears busy.
 */
using UnityEngine;

public class ToyAirTunnel : DecopartsManager
{
	[SerializeField]
	public Vector3[] entryPoint;
	[SerializeField]
	public Vector3[] crawlPoint;

	bool busy;

	public override Vector3[] GetEntryPoints ()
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

	protected override DecopartsManager.Param IsUsable (Character chara)
    {
		// Refuses the character that last used this object while GetDiffTime of that use is below
		// 10.
		if(chara.LastUseDecoparts == this && GameController.GetDiffTime(chara.LastUseDecopartsTime) < 10){ return null; }
        if (busy){return null;}
		
        Vector3 charaPos = chara.transform.localPosition - this.transform.localPosition;
        
        for (int i = 0; i < this.entryPoint.Length; i++)
		{
			Vector3 startPoint = this.entryPoint[i];
			if ((startPoint - this.RevisionTurn(charaPos)).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			var info = new RoutineParam();
			info.entryPoint = this.TransformPoint(startPoint);
			info.crawlPath = this.TransformPoint(crawlPoint);
			
            // Entering from end 1 reverses the crawl path so it runs toward end 0, and 1 - i picks
            // the opposite end as endPoint.
            if(i == 1)
			{
                System.Array.Reverse(info.crawlPath);
            }
			
			info.endPoint = this.TransformPoint(entryPoint[1 - i]);
            // front is true only for entries from end 1.
            info.front = (i == 1) ? true : false;
			busy = true;
			return CreateParam(CharacterState.Decoparts_ToyAirTunnel, info);
		}

		return null;
	}

    [System.Serializable]
    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3[] crawlPath;
        public Vector3 endPoint;
        public bool front;
    }
}
