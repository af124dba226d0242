/*
 * Puts a character on a parade-style decoration. The character runs to the entry point, jumps on,
 * settles into a seat given by the decoration for its index, and then follows the decoration's
 * motion every frame until the decoration reaches FINISH or an abort is requested. While riding,
 * the facing and looping animation come from the ride car for that index, when there is one.
 * Cleanup restores the shadow, puts back the decoration's scale and rotation, and passes the
 * parameter's flag to Finish.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Assertions;

public class CharacterState_Decoparts_MagicBroom : CharacterState_DecopartsBase
{
    public CharacterState_Decoparts_MagicBroom(Character chara, CharacterAnimeManager anime, object param, bool resume)
    : base(chara, anime, CharacterState.Decoparts_MagicBroom)
    {
    }

    protected override IEnumerator OnDecopartsMoving()
    { 
        RestoreShadow();

        //演出中Sacleが0になって返ってこない場合があるため
        if (decoparts != null)
        {
            // Puts the decoration back to unit scale and zero rotation before the base move runs,
            // because the effect can leave its scale at 0.
            decoparts.transform.localScale = Vector3.one;
            decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
        }

        // Runs the base move through RunAsyncAndBlockedResume, then yields once.
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        yield return null;
    }

    public override void OnFinished()
    {
        RestoreShadow();

        if(decoparts != null && m_param != null)
        {
            m_deco.Finish(m_param.useFlag);
        }

        base.OnFinished();
    }

    /// <summary>
    /// Both fields are set at the start of DecopartsRoutine and are used again by OnFinished.
    /// </summary>
    ParadeBase m_deco = null;
    ParadeBase.RoutineParam m_param = null;
    Vector3 m_entryPos = Vector3.zero;
    
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        m_deco = decoparts.GetComponent<ParadeBase>();
        m_param = (ParadeBase.RoutineParam)param_;
        
        // 入ってくる位置
        var fromPosition  = m_param.entryPoint;
        
        // 座る位置
        var toPosition    = m_param.actionPoint;
        
        GotoRunningLinerNoNormalize(fromPosition);
        yield return null;

        //デコの入ってくる向きに応じて、足の方向を一時回転させる.
        if (m_deco.IsTurned()) // 右方向から?
        {
            // The facing before the jump depends on the side the decoration came in from. After
            // the jump it is switched to Right or Left in the same way.
            character.Direction = Character.DIRECTION.BackRight;
        }
        else
        {
            character.Direction = Character.DIRECTION.Back;
        }

        PlayJumpMotionAsync(toPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
        yield return null;

        if (m_deco.IsTurned()) // 右方向から?
        {
            character.Direction = Character.DIRECTION.Right;
        }
        else
        {
            character.Direction = Character.DIRECTION.Left;
        }

        // Asks the decoration for this seat's current position, so the sit animation moves the
        // character onto the right spot.
        Vector3 ownerPos = m_deco.UpdatePosition(character.gameObject, m_param.index);

        PlayAnimeAndMoveAsync(CharaAnime.Sit2, ownerPos, -1.0f);

        yield return null;

        // Marks the seat as taken for this index and hands over the character.
        m_deco.SetSitDown(m_param.index, true, character);

        PlayLoop(CharaAnime.Sit2);
        yield return null;

        //ローカルのオフセットをキャラに加算し続けているので、キャラがオブジェクトにくっついて見えるはず.

        while (!m_deco.IsState(ParadeBase.State.FINISH))
        {
            // An abort requests FINISH on the decoration and leaves the loop straight away instead
            // of waiting for the decoration.
            if (RequestingAbort())
            {
                m_deco.ReqFinish();
                break;
            }

            // Sets the position directly every frame, so the character follows the decoration as
            // it moves.
            character.transform.localPosition = m_deco.UpdatePosition(character.gameObject, m_param.index);

            ParadeCarBase.RideCharacter ride = m_deco.GetRideCar(m_param.index);
            ParadeCarBase car = null;
            // With no ride car for this index, the position still updates, but the facing and
            // animation stay as they were.
            if (ride != null)
            {
                car = ride.car;
                if (car != null)
                {
                    character.Direction = car.GetNowDirection();
                    PlayLoop(car.GetCharaAnime());
                }
            }

            yield return null;
        }
    }
}
