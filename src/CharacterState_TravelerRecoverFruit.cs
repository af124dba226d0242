using System.Collections;
using UnityEngine;

/// <summary>
/// A visiting traveler helps a fruit tree that waits to grow again (TravelerParam): it goes to the tree,
/// tends it with the care effect (TravelerController.CreateCareTreeParticle) and the tree grows its
/// fruit again (TreeManager.UpdateRegrow).
/// </summary>
public class CharacterState_TravelerRecoverFruit : CharacterStateBase
{
	public class Parameter
	{
		public TreeManager target;
	}

	/// <summary>Where the traveler stands by the tree.</summary>
	private static readonly Vector3 CARE_OFFSET = new Vector3(0.8f, -0.4f, 0.0f);
	private const int CARE_COUNT = 3;

	private GameObject m_Particle;

	public CharacterState_TravelerRecoverFruit(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.TravelerRecoverFruit, CharacterStateType.Work)
	{
	}

	public override IEnumerator Routine(object param_, bool resumed)
	{
		Parameter param = (Parameter)param_;
		if (param.target == null)
		{
			yield break;
		}
		param.target.RegistRegrow();

		Vector3 tree = character.transform.parent.InverseTransformPoint(param.target.transform.position);
		GotoWalkLiner(tree + CARE_OFFSET);
		yield return null;

		SetLookDirectionLR(tree);
		m_Particle = EL_Singleton<TravelerController>.GetInstance().CreateCareTreeParticle(!Character.IsLeft(character.Direction));
		m_Particle.transform.position = param.target.transform.position;
		PlayAnimeAsync(CharaAnime.FarmCare, CARE_COUNT);
		yield return null;

		if (param.target != null)
		{
			param.target.UpdateRegrow();
		}
		PlayAnimeAsync(CharaAnime.Glad);
		yield return null;
	}

	public override void OnFinished()
	{
		if (m_Particle != null)
		{
			Object.Destroy(m_Particle);
		}
	}
}
