/*
 * Starts its SequencialAnime with Play(0, true) as soon as the owl wakes.
 */
using UnityEngine;

public class MagicOwl : MonoBehaviour {
    [SerializeField]
    private SequencialAnime m_anime;

    void Awake() {
        m_anime.Play(0, true);
    }
}
