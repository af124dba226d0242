/*
 * Makes a character visit a MagicStudyTable decoration. It runs along movePoints into the table
 * and sits at sitPoint while the decoration's animation plays. It then alternates a shaking and a
 * still sitting loop for about twenty seconds, stands, and runs the same points back out to the
 * entry point. Both shutdown paths call Finish with the param's index once m_deco has been set.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 魔法学習机のデコパーツ
/// </summary>
[System.Serializable]
public class CharacterState_Decoparts_MagicStudyTable : CharacterState_DecopartsBase
{
    private MagicStudyTable m_deco = null;
    private MagicStudyTable.RoutineParam m_param = null;
    private Vector3 m_entryPos = Vector3.zero;

    // 魔法学習机ステート
    public CharacterState_Decoparts_MagicStudyTable(
        Character chara,
        CharacterAnimeManager anime,
        object param,
        bool resume)
        : base(chara, anime, CharacterState.Decoparts_MagicStudyTable)
    {
    }

    /// <summary>
    /// デコパーツの移動中の挙動
    /// </summary>
    protected override IEnumerator OnDecopartsMoving()
    {
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());

        playing = false;

        animeManager.SetActiveShadow(true);

        // 終了処理
        if (m_deco != null)
        {
            m_deco.Finish(m_param.index);
        }

        yield return null;
    }

    public override void OnFinished()
    {
        base.OnFinished();

        // 終了処理
        if (m_deco != null)
        {
            m_deco.Finish(m_param.index);
        }
    }

    /// <summary>
    /// デコパーツの挙動
    /// </summary>
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        m_deco = decoparts.GetComponent<MagicStudyTable>();
        m_param = (MagicStudyTable.RoutineParam)param_;

        Vector3 basePos = m_deco.transform.localPosition;
        m_entryPos = basePos + m_param.entryPoint;

        //移動し、中へ入る
        foreach (var p in m_param.movePoints)
        {
            // Every point in RoutineParam is an offset from the decoration's local position.
            GotoRunningLinerNoNormalize(p + basePos, true);
            yield return null;
        }

        //机に入ってイスに座る
        //方向を見る
        SetLookDirection(GetPosition() + new Vector3(!m_deco.IsTurned() ? 1f : -1f, -1f, 0f));
        // Faces one unit sideways (x +1 unless turned, -1 if turned) and one unit down. The
        // sit-down animation then moves the character onto sitPoint over 0.5. After sitting, the x
        // offset flips.
        PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, m_param.sitPoint + basePos, 0.5f);
        yield return null;

        //高与人形も反応させる
        m_deco.PlayAnime();

        //方向を見る
        SetLookDirection(GetPosition() + new Vector3(!m_deco.IsTurned() ? -1f : 1f, -1f, 0f));
        PlayLoop(CharaAnime.Sit2);
        yield return null;

        //揺らす
        float timer = 20f;//どれくらい揺らすか
        // timer is only tested after a full cycle of 0.8 s shaking and 1.1 s still, so the 20 s
        // budget runs 11 cycles. After 10 cycles 1.0 s remains, and the eleventh cycle ends near
        // -0.9, about 20.9 s in all.
        while (timer > 0f)
        {
            PlayLoop(CharaAnime.SitShake);//揺れるアニメ

            float t = 0.8f;
            while (t > 0f)
            {
                t -= Time.deltaTime;
                timer -= Time.deltaTime;
                yield return null;
            }

            PlayLoop(CharaAnime.Sit2);//座っているアニメ

            t = 1.1f;
            while (t > 0f)
            {
                t -= Time.deltaTime;
                timer -= Time.deltaTime;
                yield return null;
            }
        }

        //人形のアニメを終える
        m_deco.StopAnime();

        //イスから立つ
        //方向を見る
        SetLookDirection(GetPosition() + new Vector3(!m_deco.IsTurned() ? 1f : -1f, -1f, 0f));
        // Standing up lands on the last movePoint, so movePoints needs at least one entry. The
        // return loop therefore starts from the point before it.
        PlayAnimeAndMoveAsync(CharaAnime.Situp2, m_param.movePoints[m_param.movePoints.Length - 1] + basePos, 0.5f);
        yield return null;

        //入ってきた経路で戻る
        for (int i = m_param.movePoints.Length - 2; i >= 0; i--)//最後の座標はすでにとっているので-1から
        {
            GotoRunningLinerNoNormalize(m_param.movePoints[i] + basePos, true);
            yield return null;
        }

        //入り口に戻る
        GotoRunningLinerNoNormalize(m_entryPos);
        yield return null;
    }
}
