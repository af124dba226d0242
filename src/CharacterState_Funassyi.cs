/*
 * Runs a character to its assigned work point at an extend building and keeps it performing there
 * indefinitely. The route is toCheckPoints followed by workPoints[extendCharacterId], each point
 * normalized. A resumed state skips the run and appears at the end point. After turning to
 * lookDirection, it alternates the given animation with head banging, and Routine never returns on
 * its own.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Funassyi : CharacterStateBase
{
    public class WorkParam
    {
        public ExtendBuildingObject extendBuildingObject;

        public int extendCharacterId;

        public Vector3[] toCheckPoints;

        public Vector3[] workPoints;

        public Vector3[] backCheckPoints;

        public Character.DIRECTION lookDirection;

        public CharaAnime charaAnime;
    }
    private CharacterState_Funassyi.WorkParam m_Param;
    public CharacterState_Funassyi(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Funassyi, CharacterStateType.Free)
    {
    }

    public override IEnumerator Routine(object param_, bool resumed)
    {
        m_Param = (CharacterState_Funassyi.WorkParam)param_;
        SetPosition(CharacterStateBase.NormalizePosition(GetPosition()));
        List<Vector3> _tmp = new List<Vector3>();
        _tmp.AddRange(m_Param.toCheckPoints);
        _tmp.Add(m_Param.workPoints[m_Param.extendCharacterId]);
        Vector3[] path = _tmp.ToArray();
        for (int i = 0; i < path.Length; i++)
        {
            path[i] = CharacterStateBase.NormalizePosition(path[i]);
        }
        if (!resumed)
        {
            GotoRunningLiner(path, false, false);
            yield return null;
        }
        else
        {
            // Resuming places the character straight on the work point, then adds a random wait of
            // 0 to 1 second.
            SetPosition(path[path.Length - 1]);
            WaitAsync(UnityEngine.Random.value, true);
            yield return null;
        }
        // Each case sets both the front/back and the left/right facing. Any other direction leaves
        // the facing as it was.
        switch (m_Param.lookDirection)
        {
            case Character.DIRECTION.Back:
                character.SetBack();
                character.SetLeft();
                break;
            case Character.DIRECTION.BackRight:
                character.SetBack();
                character.SetRight();
                break;
            case Character.DIRECTION.Left:
                character.SetFront();
                character.SetLeft();
                break;
            case Character.DIRECTION.Right:
                character.SetFront();
                character.SetRight();
                break;
        }
        while (true)
        {
            // The integer Random.Range(5, 15) gives 5 to 14 repetitions.
            PlayAnimeAsync(m_Param.charaAnime, UnityEngine.Random.Range(5, 15), false);
            yield return null;
            PlayAnimeAsync(CharaAnime.FunassyiHeadBanging, false);
            yield return null;
        }
    }
}
