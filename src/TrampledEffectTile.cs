/*
 * Each frame, turns the particle emitter on while the map controller's CheckDynamicDrarivan is
 * true for this tile's coordinate, and off otherwise.
 */
using UnityEngine;

public class TrampledEffectTile : DecoPartTile {

    #region メンバ
    private MapController controller;
    [SerializeField] private ParticleEmitter particle;
    #endregion

    #region メソッド


    protected override void Awake()
    {
        base.Awake();
        controller = MapController.sInstance;
    }

    protected void Update()
    {
        // If the singleton was not ready in Awake, it is fetched again and that frame is skipped.
        if (controller == null)
        {
            controller = MapController.sInstance;
            return;
        }
        if (controller.CheckDynamicDrarivan(objManager.m_Coord.x, objManager.m_Coord.y)){
            if (particle != null)
            particle.emit = true;
        }
        else
        {
            if (particle != null)
            particle.emit = false;
        }

        

    }
    #endregion
}
