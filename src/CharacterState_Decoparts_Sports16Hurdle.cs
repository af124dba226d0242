/*
 * Makes a character face the routine parameter's end point and jump to it, then sets
 * ForceTryUseDcopartsFrame to 3; on finish it calls Finish on the hurdle decoration when one is
 * attached and restores the shadow.
 */
using System.Collections;

public class CharacterState_Decoparts_Sports16Hurdle : CharacterState_DecopartsBase
{
	public CharacterState_Decoparts_Sports16Hurdle( Character chara, CharacterAnimeManager anime, object param, bool resume ) : base(chara, anime, CharacterState.Decoparts_Sports16Hurdle)
	{
	}

	// 終了.
	public override void OnFinished()
	{
		base.OnFinished();
		
		if( decoparts != null )
		{
			((Sports16Hurdle)decoparts).Finish();
		}
		
		// 影を戻す.
		RestoreShadow();
	}
	
	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		Sports16Hurdle.RoutineParam param = (Sports16Hurdle.RoutineParam)param_;

		SetLookDirection( param.endPoint );

		PlayJumpMotionAsync( param.endPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT );

		yield return null;

		character.ForceTryUseDcopartsFrame = 3;
	}
}
