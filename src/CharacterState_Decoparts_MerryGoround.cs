/*
 * Rides a character on a merry-go-round deco part. DecopartsRoutine asks the part to Assign a
 * horse, then walks and jumps the character onto it. Each frame it copies the horse's transform
 * and animation until GetOff is called or an abort is requested, then jumps off to the nearest
 * exit point. Without a horse the character sulks instead. Release is called when getting off and
 * again in OnFinished.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_MerryGoround : CharacterState_DecopartsBase
{
	private MerryGoround merryGoround = null;
	private MerryGoround.RoutineParam param = null;
    private bool getOff = false;
    private bool getOn = false;

    public CharacterState_Decoparts_MerryGoround(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_MerryGoround)
	{

	}

	public override void OnFinished()
	{
		animeManager.SetActiveShadow(true);
		RestoreShadow();

        if( merryGoround != null )
        {
            merryGoround.Release(this);
        }

        base.OnFinished();

        playing = false;
	}

    protected override IEnumerator OnDecopartsMoving() 
    {
        RestoreShadow();
        SetRotate(0.0f);
        return base.OnDecopartsMoving();
    }

    /// <summary>
    /// param is set only once DecopartsRoutine has run Assign.
    /// </summary>
    public MerryGoroundHorse GetHorse()
    {
        return param.horse;
    }

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		merryGoround = decoparts as MerryGoround;
		param = merryGoround.Assign(this);

		if( param != null )
		{
			playing = true;

            animeManager.PlayLoop(CharaAnime.Sit2);

            RunAsyncAndBlockedResume(_GetOn()); yield return null;

			bool change = false;

            while( getOff == false && !RequestingAbort() )
            {
				CharaTransform trans = param.horse.GetCharaTransform();
                CharaAnime anime = param.horse.GetCharaAnime();
				CharaAnime current = animeManager.CurrentAnime;

				// change is armed by a SitFront frame; the next SitSide frame then has a 50%
				// chance to become SitSide_ShakeHand, and the flag is cleared either way.
				if( change == true && anime == CharaAnime.SitSide )
				{
					if( UnityEngine.Random.Range(0, 100) < 50 )
					{
						anime = CharaAnime.SitSide_ShakeHand;
					}

					change = false;
				}

                if( current != anime )
                {
                    if( current != CharaAnime.SitSide_ShakeHand || anime != CharaAnime.SitSide ) // (馬が)フリフリから(馬が)横向きへの切り替えはいらない.
                    {
                        animeManager.PlayLoop(anime);
                    }
                }

				if( change == false && anime == CharaAnime.SitFront )
				{
					change = true;
				}

                // The transform and image are refreshed every frame, so the rider follows the
                // horse's motion.
                SetTransform(trans);
                animeManager.UpdateImage();

                yield return null;
            }

            RunAsyncAndBlockedResume(_GetOff()); yield return null;

            if( !RequestingAbort() )
            {
                PlayAnimeAsync(CharaAnime.GladMute, UnityEngine.Random.Range(2, 5));
                yield return null;
            }
            else
            {
			    PlayAngryOrHeartBrokenAnimeAsync();
                yield return null;
            }

			playing = false;
		}
		else
		{
			PlayAngryOrHeartBrokenAnimeAsync();
			yield return null;
		}

		yield return null;
	}

	private Vector3 _GetHorsePosition(){
		return param.horse.GetCharaTransform().position;
	}

	private IEnumerator _GetOff()
	{
        animeManager.SetActiveShadow(true);
        {
            merryGoround.Release(this);

            Vector3 p = _GetNearExitPoint();

            SetLookDirection(p);
            // _GetHorsePosition is passed as a delegate rather than a fixed position, together
            // with situpOffset.
            PlayJumpMotionToGroundAsync(p, _GetHorsePosition, merryGoround.situpOffset, DEFAULT_JUMP_SPEED, 0.2f);
        }
        yield return null;
	}

	/// <summary>降りる.</summary>
	public void GetOff()
	{
		// Ends the riding loop in DecopartsRoutine at its next check, after which the get-off jump
		// runs.
		getOff = true;
	}

	private Vector3 _GetNearExitPoint()
	{
        // Exit points are compared against the horse's turn-corrected local position, and the
        // nearest one is converted back with TransformPoint.
        Vector3 revisionLocalPos = decoparts.RevisionTurn(param.horse.transform.localPosition);
		Vector3 near = Util.GetNearPoint(revisionLocalPos, merryGoround.exitPoints);
		return TransformPoint(near);
	}

	private IEnumerator _GetOn()
	{
        MovePathAsync(merryGoround.GetGetOnPath(param.horse), 1.0f);
        yield return null;

        animeManager.SetActiveShadow(false);
        {
            Vector3 p = _GetHorsePosition() + merryGoround.situpOffset;
            SetLookDirection(p);
            PlayJumpMotionAsync(p, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
        }
        yield return null;

        // DoesGetOn turns true only after the get-on path and jump have been started and a frame
        // has passed.
        getOn = true;
	}

	public bool DoesGetOn
	{
		get{
			return getOn;
		}
	}
}
