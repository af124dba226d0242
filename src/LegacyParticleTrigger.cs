/*
 * Emits from the serialized ParticleEmitter at a given list index; indexes past the list's end are
 * ignored.
 */
using UnityEngine;
using System.Collections.Generic;

public class LegacyParticleTrigger : MonoBehaviour {

	[SerializeField]
	List<ParticleEmitter> m_particleList;

	public void OnEmit(int index) {
		if (index < m_particleList.Count) {
			m_particleList[index].Emit();
		}
	}
}
