/*
 * Runs a hurdle decoration that one character uses at a time. IsUsable checks only entryPoint[0]
 * against the character's turn-corrected offset. On a match it marks the object busy and passes
 * that point as the start, entryPoint[0] as the jump point and entryPoint[1] as the end point, all
 * through TransformPoint. entryPoint therefore needs at least two elements. Finish clears busy.
 */
using UnityEngine;

public class Sports16Hurdle : DecopartsManager {
	[SerializeField]
	public Vector3[] entryPoint;
	[SerializeField]
	public Vector3[] runningPoint;

	private bool busy;

	[System.Serializable]
	public class RoutineParam {
		public Vector3 entryPoint;
		public Vector3[] runningPath;
		public Vector3 jumpPoint;
		public Vector3 endPoint;
	};

	public override Vector3[] GetEntryPoints() {
		Vector3[] p = new Vector3[1];
		p[0] = RevisionTurn(entryPoint[0]);
		return p;
	}

	public override bool IsBusy() {
		return busy;
	}

	public override bool IsAllBusy() {
		return IsBusy();
	}

	public override bool IsPlayingAnimation() {
		return IsBusy();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex) {
		return IsBusy();
	}

	public void Finish( ) {
		busy = false;
	}

	protected override DecopartsManager.Param IsUsable( Character chara ) {
		//----- 今飛んで飛んだDecopartsじゃないこと
		if( chara.LastUseDecoparts == this && GameController.GetDiffTime( chara.LastUseDecopartsTime ) < 10 ){	//10秒間は同じDecopartsを飛ばさない。
			return null;
		}

		if ( busy ) { return null; }

		Vector3 lp = RevisionTurn( chara.transform.localPosition - transform.localPosition );

		for ( int i = 0; i < 1; ++i) {
			Vector3 ep = entryPoint[i];
			// 1.2 is a squared distance, so the radius is about 1.1 units.
			if ( (ep - lp).sqrMagnitude > 1.2f ) {
				continue;
			}

			RoutineParam work = new RoutineParam();
			work.entryPoint = TransformPoint( ep );
			work.runningPath = null;
			work.jumpPoint = TransformPoint( entryPoint[0] );
			work.endPoint = TransformPoint( entryPoint[1] );

			busy = true;
			return CreateParam( CharacterState.Decoparts_Sports16Hurdle, work );
		}

		return null;
	}
}
