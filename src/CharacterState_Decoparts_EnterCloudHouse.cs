/*
 * Takes a character into a cloud house. It opens the door, climbs in by one of three randomly
 * chosen jump paths, sits through a random number of house animations, then waits until the house
 * allows exit, walks out and jumps back to the entry point before a random closing reaction. Door
 * requests, the animation lock and the shadow are switched on and off in pairs around each phase.
 * OnFinished and OnDecopartsMoving restore the house and the shadow when the state ends or the
 * decoration is moved.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_EnterCloudHouse : CharacterState_DecopartsBase {
    private const string DOOR_NAME			= "Objects/CloseDoor/Door";
    private CloudHouse.RoutineParam routineParam;
    /// <summary>
    /// Filled from GetPosition when the routine starts; OnDecopartsMoving puts the character back
    /// here.
    /// </summary>
    private Vector3 defaultPosition = Vector3.zero;

    public CharacterState_Decoparts_EnterCloudHouse( Character chara, CharacterAnimeManager anime, object param, bool resume )
                                : base( chara, anime, CharacterState.Decoparts_EnterCloudHouse ) {
    }

    public override	void	OnFinished() {
        base.OnFinished();
        if ( decoparts != null ) {
            ((CloudHouse)decoparts).Finish();
            animeManager.SetActiveShadow( true );
        }
    }

    protected override IEnumerator OnDecopartsMoving() {

        // Returns the character to where the routine began and resets the house's scale, rotation
        // and door before the base moving handling runs to completion.
        SetPosition( defaultPosition );
        if ( decoparts != null ) {
            decoparts.transform.localScale = Vector3.one;
            decoparts.transform.localRotation = Quaternion.Euler( Vector3.zero );
            ((CloudHouse)decoparts).ResetDoor();
        }
        RunAsyncAndBlockedResume( base.OnDecopartsMoving(), null );
        animeManager.SetActiveShadow( true );
        yield return null;
    }

    protected	override	IEnumerator DecopartsRoutine( object param_, bool resumed ) {
        routineParam = (CloudHouse.RoutineParam)param_;
        CloudHouse cloudHouse = ((CloudHouse)decoparts);
        // デフォルトの位置を保存しておく.
        defaultPosition = GetPosition();
        // 初期化処理.
        Vector3 entryPosition = decoparts.transform.localPosition + routineParam.entryPoint;
        Vector3	stayPosition  = decoparts.transform.localPosition + routineParam.stayPoint;

        // While entering, the character faces back, on the left if the object manager reports it
        // as turned and on the right otherwise.
        UpdateCharacterDivision( true );
        animeManager.Play( CharaAnime.Wait, null, false );
        cloudHouse.RequestOpenDoor( true );
        yield return null;
        // Gives the door half a second after the open request before the animation lock and the
        // jumps begin.
        WaitForSecond( 0.5f );
        yield return null;

        cloudHouse.RequestLockAnimation( true );
        animeManager.SetActiveShadow( false );
        Vector3[] stairs = cloudHouse.getStairsPos();
        // ドアを開ける.
        cloudHouse.OpenDoor();
        // With more than one stair, there is a 50% chance of hopping onto every stair, then 80% of
        // the remaining 50% (40% overall) of jumping straight to the top stair, and otherwise a
        // jump to the landing point (about 10%). With one stair or none, both conditions fail and
        // the landing path is used.
        if( UnityEngine.Random.Range( 0, 100 ) < 50 && stairs.Length > 1 )
        {
            for( int i=0; i<stairs.Length; i++ )
            {
                PlayJumpMotionAsync( stairs[i], 14.4f, 0.3f, null );
                yield return null;
            }
            PlayJumpMotionAsync( cloudHouse.getJumpPosition(), routineParam.jumpSpeed, routineParam.jumpHeight, null );
            yield return null;
            GotoRunningLinerNoNormalize( stayPosition, false, 1.0f );
            yield return null;
        }
        else if( UnityEngine.Random.Range( 0, 100 ) < 80 && stairs.Length > 1 )
        {
            PlayJumpMotionAsync( stairs[stairs.Length-1], 10.8f, 0.4f, null );
            yield return null;
            PlayJumpMotionAsync( cloudHouse.getJumpPosition(), routineParam.jumpSpeed, routineParam.jumpHeight, null );
            yield return null;
            GotoRunningLinerNoNormalize( stayPosition, false, 1.0f );
            yield return null;
        }
        else
        {
            PlayJumpMotionAsync( cloudHouse.getLandingPosition(), 10.8f, 0.1f, null );
            yield return null;
            PlayJumpMotionAsync( cloudHouse.getJumpPosition(), routineParam.jumpSpeed, routineParam.jumpHeight, null );
            yield return null;
        }

        // ドアを閉める
        cloudHouse.RequestOpenDoor( false );
        cloudHouse.CloseDoor();
        cloudHouse.RequestLockAnimation( false );
        // 座る位置に強制確定させ、座る演出に切り替わる.
        if( character.transform.localPosition != stayPosition )
        {
            SetPosition(stayPosition);
        }
        playing = true;
        animeManager.Play( CharaAnime.Sit, null, false );
        Vector3 sitDownPosition = character.transform.localPosition;
        sitDownPosition = sitDownPosition + Vector3.forward*0.1f;
        SetPosition( sitDownPosition );
        //状況によってキャラのレイヤーに変更をつける
        UpdateCharacterDivision( false );

        RunAsyncAndBlockedResume( _FirstStayAnimation( routineParam.stayAnimTime ), null );
        yield return null;
        // 滞在回数ぶんのアニメーションを再生させる.
        for ( int stayCount = UnityEngine.Random.Range( routineParam.minStayCount, routineParam.maxStayCount );
            stayCount > 0 && !RequestingAbort(); --stayCount ) {
            RunAsyncAndBlockedResume( _StayAnimation( routineParam.stayAnimTime ), null );
            yield return null;
        }
        cloudHouse.RequestLockAnimation( true );
        // 滞在アニメーションのタップ中の判定を終了する.
        while ( cloudHouse.IsAnimating() || !cloudHouse.CanExitRoom() ) {
            yield return null;
        }
        // 立ち上がった位置に強制確定させた上で、ドアを再度開ける.
        Vector3 sitUpPosition = character.transform.localPosition;
        sitUpPosition = sitUpPosition + Vector3.back*0.1f;
        SetPosition( sitUpPosition );
        playing = false;
        // ドアの判定を逆にする.
        cloudHouse.RequestOpenDoor( true );
        cloudHouse.OpenDoor();
        //家の外に歩いて出る
        GotoWalkLinerNoNormalize( cloudHouse.getJumpPosition(), null, 1.0f );
        yield return null;
        // After the walk out, the character is set exactly on the jump position, shifted in z by
        // NORMALIZE_POSITION_REVISION, before the final jump.
        SetPosition( cloudHouse.getJumpPosition() + new Vector3( 0, 0, NORMALIZE_POSITION_REVISION ) );
        //最後に家の中にジャンプ
        SetLookDirection( entryPosition );
        animeManager.SetActiveShadow( false );
        PlayJumpMotionAsync( entryPosition, DEFAULT_JUMP_SPEED, 0.01f, null );
        yield return null;
        animeManager.SetActiveShadow( true );
        cloudHouse.RequestOpenDoor( false );
        cloudHouse.CloseDoor();
        cloudHouse.RequestLockAnimation( false );
        // Range(0, 4) yields 0 to 3. Value 3 has no case, so about a quarter of the time there is
        // no closing reaction.
        switch( UnityEngine.Random.Range( 0, 4 ) )
        {
            case 0:
                PlayAnimeAsync( CharaAnime.Glad, false );
                yield return null;
                break;

            case 1:
                PlayAnimeAsync( CharaAnime.FarmCare, false );
                yield return null;
                break;

            case 2:
                PlayAnimeAsync( CharaAnime.Tumble, false );
                yield return null;
                PlayAnimeAsync( CharaAnime.Surprise, false );
                yield return null;
                break;
        }
    }
    // 滞在アニメーションを再生させるコルーチン(一回目)
    protected IEnumerator _FirstStayAnimation(float animTime)
    {
        // The first cycle plays the tap animation, waits animTime, and then pauses for a fixed
        // second.
        CloudHouse decoHouse = ((CloudHouse)decoparts);
        float now = 0.0f;
        float limit = animTime;
        decoHouse.PlayTapAnimation();
        while ( now < limit ) {
            now += Time.deltaTime;
            yield return null;
        }
        WaitForSecond( 1.0f );
        yield return null;
    }
    // 滞在アニメーションを再生させるコルーチン
    protected IEnumerator _StayAnimation(float animTime)
    {
        CloudHouse decoHouse = ((CloudHouse)decoparts);
        float now = 0.0f;
        float limit = animTime;
        decoHouse.PlayAnimation();
        while ( now < limit ) {
            now += Time.deltaTime;
            yield return null;
        }
        // Later cycles pause for a random 0.01 to 0.5 seconds between house animations.
        WaitForSecond( UnityEngine.Random.Range( 0.01f, 0.5f ) );
        yield return null;
    }
    /// <summary>
    /// 状況によってキャラの自然レイヤーの変更を行う.
    /// </summary>
    private void UpdateCharacterDivision( bool IsEnteringRoom )
    {
        // Entering and leaving use mirrored facings. Leaving faces front, and the horizontal side
        // is the opposite of the one used on entry for the same HasTurned value.
        if ( IsEnteringRoom ) {
            character.SetBack();
            if ( objManager.HasTurned ) {
                character.SetLeft();
            } else {
                character.SetRight();
            }
        } else {
            character.SetFront();
            if ( objManager.HasTurned ) {
                character.SetRight();
            } else {
                character.SetLeft();
            }
        }
    }
}
