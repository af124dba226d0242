/*
 * Sends a character along a check-point route to its work point at an extend building. There it
 * loops a work animation until the building has extended; then it cheers, runs back along
 * backCheckPoints and is destroyed. Routine follows the same path-and-facing steps as the Funassyi
 * state, with an isNormalize switch added. m_HasReachedWorkPosition links Routine to the quit
 * interrupt, so the return trip cannot start before arrival.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_GateNyan : CharacterStateBase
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

        /// <summary>
        /// When false, the character's position and the path points are used as given instead of
        /// being snapped by NormalizePosition.
        /// </summary>
        public bool isNormalize = true;
    }
    private bool m_HasReachedWorkPosition;
    private CharacterState_GateNyan.WorkParam m_Param;
    public CharacterState_GateNyan(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.GateNyan, CharacterStateType.Free)
    {
        RegisterInterrupt(_IsQuit, _GoBack);
    }

    public override IEnumerator Routine(object param_, bool resumed)
    {
        m_Param = (CharacterState_GateNyan.WorkParam)param_;
        SetPosition(!m_Param.isNormalize ? GetPosition() : CharacterStateBase.NormalizePosition(GetPosition()));
        List<Vector3> _tmp = new List<Vector3>();
        _tmp.AddRange(m_Param.toCheckPoints);
        _tmp.Add(m_Param.workPoints[m_Param.extendCharacterId]);
        Vector3[] path = _tmp.ToArray();
        for (int i = 0; i < path.Length; i++)
        {
            if (m_Param.isNormalize)
            {
                path[i] = CharacterStateBase.NormalizePosition(path[i]);
            }
        }
        if (!resumed)
        {
            GotoRunningLiner(path, false, false);
            yield return null;
        }
        else
        {
            // Resuming places the character straight on the work point, followed by a random wait
            // of 0 to 1 second.
            SetPosition(path[path.Length - 1]);
            WaitAsync(UnityEngine.Random.value, true);
            yield return null;
        }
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
        // This is set only after arriving and turning, and it is what lets _IsQuit return true.
        this.m_HasReachedWorkPosition = true;
        while (true)
        {
            PlayAnimeAsync(m_Param.charaAnime, UnityEngine.Random.Range(5, 15), false);
            yield return null;
            PlayAnimeAsync(CharaAnime.FarmCare, false);
            yield return null;
        }
    }

    private bool _IsQuit()
    {
        // !(x == null) uses Unity's overloaded equality, so a destroyed building object also
        // counts as missing.
        return this.m_Param != null && !(this.m_Param.extendBuildingObject == null) && this.m_HasReachedWorkPosition && this.m_Param.extendBuildingObject.HasExtended();
    }

    private IEnumerator _GoBack()
    {
        PlayAnimeAsync(CharaAnime.GladMute, 3, false);
        yield return null;
        // path is the same array as backCheckPoints, so normalization writes back into the
        // parameter object.
        Vector3[] path = this.m_Param.backCheckPoints;
        for (int i = 0; i < path.Length; i++)
        {
            if (this.m_Param.isNormalize)
            {
                path[i] = CharacterStateBase.NormalizePosition(path[i]);
            }
        }
        GotoRunningLiner(path, false, false);
        yield return null;
        // The character is removed once the back route has been run.
        character.Destroy();
        yield break;
    }
}
