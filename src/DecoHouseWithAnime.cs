/*
 * Extends DecoHouse with sequential animations. The always set starts once in Awake; the other set
 * plays while the house is busy and stops when the lights are toggled with nobody inside.
 */
using UnityEngine;

// 煙突使用しない家
public class DecoHouseWithAnime : DecoHouse {
	[SerializeField] protected SequencialAnime[] m_alwaysSeqAnime;	// 常時再生アニメーション.
	[SerializeField] protected SequencialAnime[] m_seqAnime;		// 外出時再生アニメーション.

	protected override void Awake() {
		base.Awake();

		if (m_alwaysSeqAnime != null) {
			foreach (var anime in m_alwaysSeqAnime) {
				anime.Play(0);
			}
		}
	}

	public override void ToggleLightUp() {
		base.ToggleLightUp();

		if (m_seqAnime != null) {
			if (IsBusy()) {

				foreach (var anime in m_seqAnime) {
					if (!anime.IsPlaying()) {
						anime.Play(0);
					}
				}

			} else {

				foreach (var anime in m_seqAnime) {
					anime.Stop();
				}

			}
		}
	}
}
