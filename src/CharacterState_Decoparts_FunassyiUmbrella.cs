using UnityEngine;
//================================================================================
/// <summary>
/// ふなっしーデコレーションの傘.
/// </summary>
//--------------------------------------------------------------------------------
public class CharacterState_Decoparts_FunassyiUmbrella : CharacterState_DecopartsBase
{
    /// <summary>
    /// コンストラクタ.
    /// </summary>
    /// <param name="chara">Chara.</param>
    /// <param name="anime">Anime manager.</param>
    /// <param name="param">Parameter.</param>
    /// <param name="resume">If set to <c>true</c> resume.</param>
    public CharacterState_Decoparts_FunassyiUmbrella(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_FunassyiUmbrella)
    {
    }
}
