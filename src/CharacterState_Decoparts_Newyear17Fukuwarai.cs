/*
 * Runs a face-assembly game on a Newyear17Fukuwarai part for two kinds of character, chosen by
 * actionType. The IN player picks up each face part, spins in place, puts the parts back with a
 * random offset and gets success or failure. GUEST characters stand at a spot and react. The two
 * sides meet only through state on the part: the player sets the success and finish flags, and
 * guests poll CheckResult, CheckSucccess and CheckFinish. OnFinished restores the shadow and hands
 * useFlag, character and index to Finish.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_Newyear17Fukuwarai : CharacterState_DecopartsBase
{
	private Newyear17Fukuwarai m_Decoparts;
	private Newyear17Fukuwarai.RoutineParam routineParam = null;
	private Newyear17Fukuwarai.RouteParam routeParam = null;
	private Newyear17Fukuwarai.ActionType actionType = Newyear17Fukuwarai.ActionType.NUM;

	public CharacterState_Decoparts_Newyear17Fukuwarai(Character chara, CharacterAnimeManager anime, 
	                                                   object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_Newyear17Fukuwarai)
	{}

	public override void OnFinished () 
	{
		RestoreShadow();

		if (decoparts != null && routineParam != null) {
			((Newyear17Fukuwarai)decoparts).Finish(routineParam.useFlag, character, routineParam.index);
		}

		base.OnFinished ();
	}

	/// <summary>
	/// This is an iterator, so the shadow, scale and rotation are reset only when the enumerator is
	/// first advanced.
	/// </summary>
	override protected IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();

		if (decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}

		// 遷移時点で動作中だった場合は、動作を中断する
		RunAsyncAndBlockedResume(base.OnDecopartsMoving ()) ;

		yield return null;
	}

    override protected IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
		routineParam = (Newyear17Fukuwarai.RoutineParam)param_;

		m_Decoparts = decoparts.GetComponent<Newyear17Fukuwarai>();

		// Any action type other than IN and GUEST starts nothing, so the routine ends at once.
		switch(routineParam.actionType)
		{
		case Newyear17Fukuwarai.ActionType.IN:
			RunAsyncAndBlockedResume( InRoutine(routineParam, resumed) );
			yield return null;
			break;

		case Newyear17Fukuwarai.ActionType.GUEST:
			RunAsyncAndBlockedResume( GuestRoutine(routineParam, resumed) );
			yield return null;
			break;
		}
    }

	IEnumerator InRoutine(Newyear17Fukuwarai.RoutineParam param, bool resumed)
	{
		// Offset added to every pickup and drop target. Its z of -0.3 is also applied to the
		// character before the drop pass.
		Vector3 pos = new Vector3(-0.3f, -0.3f, -0.3f);

		GotoRunningLiner(param.entryPoint, true, true);
		yield return null;

		// Each part is hidden where the character picked it up. The kneel faces Back, or BackRight
		// when the part is turned.
		for (int i = 0; i < m_Decoparts.partsObject.Length; ++i)
		{
			GotoRunningLinerNoNormalize(m_Decoparts.partsObject[i].transform.localPosition + TransformPoint(pos) ,true,1f, false);
			yield return null;

			if (!m_Decoparts.IsTurned()) {
				character.Direction = Character.DIRECTION.Back;
			} else {
				character.Direction = Character.DIRECTION.BackRight;
			}

			PlayAnimeAsync(CharaAnime.HalfSittingStrokeBack, false);
			yield return null;

			m_Decoparts.SetActivePartsObject(i, false, m_Decoparts.partsObject[i].transform.localPosition + TransformPoint(pos));
		}

		// This writes into the part's own rollingPosition, so the -0.3 depth is kept for later
		// reads, including the return walk.
		m_Decoparts.rollingPosition.z = -0.3f;
		GotoRunningLinerNoNormalize(TransformPoint(m_Decoparts.rollingPosition) ,true,1f, false);
		yield return null;

		if (!m_Decoparts.IsTurned()) {
			character.Direction = Character.DIRECTION.Left;
		} else {
			character.Direction = Character.DIRECTION.Right;
		}
		animeManager.PlayLoop(CharaAnime.Wait, false);
		yield return null;

		float time = 0.5f;
		while( time > 0.0f )
		{
			time -= Time.deltaTime;
			yield return null;
		}

		// Ten FastTurn plays between two half-second pauses make up the spin.
		int count = 10;
		while( count > 0 )
		{
			count -= 1;

			PlayAnimeAsync(CharaAnime.FastTurn, false);
			yield return null;
		}

		time = 0.5f;
		while( time > 0.0f )
		{
			time -= Time.deltaTime;
			yield return null;
		}

        float score = 0.0f;

		// One draw decides the result: score equals dis, which lies between 0 and 1. The same dis
		// also sets how far each part lands from its target.
		float dis = Random.Range(0.0f, 1.0f);
        score += Mathf.Abs(dis);

		Vector3 tempPos = GetPosition();
		tempPos.z = tempPos.z + pos.z;
		SetPosition(tempPos);

		for(int i = 0; i < m_Decoparts.partsObject.Length; ++i)
		{
			// Parts go back in the order 1, 3, 2, 0, so partsObject may hold at most four entries.
			int[] array = new int[]{1,3,2,0};
			int index = array[i];

			Vector3 offset = Vector3.zero;
			float length = 0.4f;
			// Range(0, 100) <= 50 is true for 51 of 100 values. Each axis gets plus or minus
			// dis*0.4 on its own; for example, dis 0.25 puts a part 0.1 off on both x and y.
			if (Random.Range(0, 100) <= 50) {
				offset.x = dis * length;
			} else {
				offset.x = -dis * length;
			}

			if (Random.Range(0, 100) <= 50) {
				offset.y = dis * length;
			} else {
				offset.y = -dis * length;
			}


			GotoWalkLinerNoNormalize(TransformPoint(m_Decoparts.partsSuccessPosition[index] + pos + offset) ,null,1f);
			yield return null;

			if (!m_Decoparts.IsTurned()) {
				character.Direction = Character.DIRECTION.Back;
			} else {
				character.Direction = Character.DIRECTION.BackRight;
			}

			PlayAnimeAsync(CharaAnime.HalfSittingStrokeBack, false);
			yield return null;

			// The part reappears at its target plus the offset, passed through RevisionTurn.
			m_Decoparts.SetActivePartsObject(index, true ,m_Decoparts.RevisionTurn(m_Decoparts.partsSuccessPosition[index] + offset));
		}

		GotoRunningLinerNoNormalize(TransformPoint(m_Decoparts.rollingPosition) ,true,1f, false);
		yield return null;
		if (!m_Decoparts.IsTurned()) {
			character.Direction = Character.DIRECTION.BackRight;
		} else {
			character.Direction = Character.DIRECTION.Back;
		}
		animeManager.PlayLoop(CharaAnime.Wait, false);
		yield return null;

		time = 0.5f;
		while( time > 0.0f )
		{
			time -= Time.deltaTime;
			yield return null;
		}

		// A score up to 0.1 succeeds with GladMute2 given 2, and a score up to 0.3 succeeds with
		// 1. Anything higher fails: the character turns aside and plays Angry. For example, dis
		// 0.25 is a success with 1.
		if (score <= 0.1f) {
			m_Decoparts.SetSucccess(true);

			PlayAnimeAsync(CharaAnime.GladMute2, 2, false);
			yield return null;
		} else if (score <= 0.3f) {
			m_Decoparts.SetSucccess(true);

			PlayAnimeAsync(CharaAnime.GladMute2, 1, false);
			yield return null;
		} else {
			m_Decoparts.SetSucccess(false);
			if (!m_Decoparts.IsTurned()) {
				character.Direction = Character.DIRECTION.Left;
			} else {
				character.Direction = Character.DIRECTION.Right;
			}

			PlayAnimeAsync(CharaAnime.Angry, false);
			yield return null;
		}

		// Guests stop polling once this flag is set.
		m_Decoparts.SetFinish(true);
		yield break;
	}

	IEnumerator GuestRoutine(Newyear17Fukuwarai.RoutineParam param, bool resumed)
	{
		GotoRunningLiner(param.entryPoint,true,true);
		yield return null;

		GotoRunningLinerNoNormalize(TransformPoint(param.param.path) ,true,1f, false);
		yield return null;
		if (!m_Decoparts.IsTurned()) {
			character.Direction = Character.DIRECTION.Right;
		} else {
			character.Direction = Character.DIRECTION.Left;
		}
		animeManager.PlayLoop(CharaAnime.Wait, false);
		yield return null;

		// On each pass after a result, guests play Glad on success or Heartbroken on failure.
		// Before a result, they turn away with an 11 in 100 chance, wait up to 0.5 s or until a
		// result appears, then turn back to their waiting direction.
		while(!m_Decoparts.CheckFinish())
		{
			if(m_Decoparts.CheckResult())
			{
				if (!m_Decoparts.IsTurned()) {
					character.Direction = Character.DIRECTION.Right;
				} else {
					character.Direction = Character.DIRECTION.Left;
				}
				if(m_Decoparts.CheckSucccess())
				{
					PlayAnimeAsync(CharaAnime.Glad, false);
					yield return null;
				}
				else
				{
					PlayAnimeAsync(CharaAnime.Heartbroken, 3, false);
					yield return null;
				}
			}
			else
			{
				if (!m_Decoparts.IsTurned()) {
					if (Random.Range(0, 100) <= 10) {
						character.Direction = Character.DIRECTION.Left;
					}
				} else {
					if (Random.Range(0, 100) <= 10) {
						character.Direction = Character.DIRECTION.Right;
					}
				}
				float time = 0.5f;
				while( time > 0.0f && !m_Decoparts.CheckResult() )
				{
					time -= Time.deltaTime;
					yield return null;
				}
				if (!m_Decoparts.IsTurned()) {
					character.Direction = Character.DIRECTION.Right;
				} else {
					character.Direction = Character.DIRECTION.Left;
				}
			}

			yield return null;
		}

		animeManager.PlayLoop(CharaAnime.Wait, false);
		yield return null;

		yield break;
	}
}
