/*
 * Holds the character at the enhancer's hammer position while the facility object is being moved.
 * On every pass of the loop it asks to return to the Gatenyan_Enhancer state with the same
 * parameter. That state's interrupt sends the character back here for as long as the object is
 * still not fixed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Gatenyan_Enhancer_Moving : CharacterStateBase
{
    private FacilityEnhancer m_Enhancer = null;
    private ObjectManager m_ObjManager = null;

    public CharacterState_Gatenyan_Enhancer_Moving(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Gatenyan_Enhancer_Moving, CharacterStateType.Free)
    {
        m_Enhancer = chara.transform.parent.GetComponent<FacilityEnhancer>();
        m_ObjManager = chara.transform.parent.GetComponent<ObjectManager>();
    }

    public override IEnumerator Routine(object param, bool resumed)
    {
        // 開始時点で混ぜものが固定されてないことは保証されているので、チェック無しで状態を移行する
        while (true)
        {
            SetPosition(m_Enhancer.HammerPosition);
            ChangeState(CharacterState.Gatenyan_Enhancer, param);
            yield return null;
        }
    }
}
