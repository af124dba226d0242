/*
 * Shows one block of map area that can be added, and runs its timed extension until it finishes.
 * Awake collects the child renderers and darkens them. Initialize loads their texture, and
 * UpdateCanExtend switches them to the light material once a neighbouring cell counts as extended.
 * OnTapped, StopBlink and OnExtendStart switch between the blink and light materials. After
 * OnExtendStart records a start time, OnUpdate polls the remaining time, and OnComplete spawns
 * particles, reports the id through the registered callback and destroys the object.
 * RegisterOnExtend must be called before completion can happen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// マップ拡張オブジェクト
/// </summary>
public class ExtendAreaObject : GrowMeterObjBase
{
    /// <summary>
    /// Footprint in grid cells. It spans x from m_gridPos.x - (m_size.x - 1) up to m_gridPos.x, and
    /// y from m_gridPos.y up to m_gridPos.y + m_size.y - 1.
    /// </summary>
    [SerializeField] private Vector2Int m_size;
    [SerializeField] private Material m_lightMaterial;
    [SerializeField] private Material m_blinkMaterial;
    [SerializeField] private Material m_darkMaterial;

    private int m_id;
    private bool m_isExtendArea;
    /// <summary>
    /// -1 means extension has not started. OnUpdate and CanExtend test for this value.
    /// </summary>
    private long m_extendStartTime;
    private long m_extendTime;
    private Vector2Int m_gridPos;
    private List<MeshRenderer> m_renderList = new List<MeshRenderer>();
    /// <summary>
    /// Once this is true it stays true, because UpdateCanExtend returns early and never resets it.
    /// </summary>
    private bool m_canExtend;
    /// <summary>
    /// Peak colour of the blink. BlinkMaterialColor fades between black and this dark grey.
    /// </summary>
    private Color m_blinkColor = new Color(0.2f, 0.2f, 0.2f, 1f);

    private Action<int> m_onExtendComplete;

    public enum Type
    {
        Disable,    // 拡張不可
        Enable,     // 拡張可能
        Extending,
    }

    public override bool IsFinished()
    {
        // This does not check for the unstarted value -1, so the result comes straight from the
        // time arithmetic in GetExtendRestTime.
        return GetExtendRestTime() <= 0;
    }

    public override long GetGrowTime()
    {
        return m_extendTime;
    }

    public override long GetRestTime()
    {
        return GetExtendRestTime();
    }

    public override void OnDisp(bool isDisp)
    {
        if (isDisp)
        {
            // 表示
            OnTapped();
        }
        else
        {
            //非表示
            StopBlink();
        }
    }

    public int GetID()
    {
        return m_id;
    }

    public long GetExtendStartTime()
    {
        return m_extendStartTime;
    }

    public Vector2Int GetGridPos()
    {
        return m_gridPos;
    }

    public Vector2Int GetGridSize()
    {
        return m_size;
    }

    public void RegisterOnExtend(Action<int> _onExtendComplete)
    {
        m_onExtendComplete = _onExtendComplete;
    }

    void Awake()
    {
        m_renderList.Clear();
        MeshRenderer[] list = gameObject.GetComponentsInChildren<MeshRenderer>();
        foreach(MeshRenderer mr in list)
        {
            m_renderList.Add(mr);
            // Every block starts dark. Only UpdateCanExtend, StopBlink and OnTapped change its
            // material later.
            mr.material = m_darkMaterial;
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public void Initialize(int _id, Vector2Int _pos, long _startTime, long _extendTime, bool _isExtendArea)
    {
        m_id = _id;
        m_extendStartTime = _startTime;
        m_extendTime = _extendTime;
        m_isExtendArea = _isExtendArea;
        m_gridPos = _pos;
        
        // All three materials get the same texture, so only the material switch changes how the
        // block looks.
        LoadTexture();
    }

    public void OnUpdate()
    {
        // 時に達した
        if (m_extendStartTime != -1)
        {
            // This completes on the first update where the rest time is zero or below, and
            // OnComplete destroys the object.
            if (GetExtendRestTime() <= 0) {
                OnComplete();
            }
        }
    }

    /// <summary>
    /// 時間を飛ばす
    /// </summary>
    public void SkipTime()
    {
        OnComplete();
    }

    public void SendSkipActionLog(bool isSkipAll, string usedRuby)
    {
        // 特になし
    }

    void OnComplete()
    {
        // エフェクト出す
        ShowFinishParticle();

        // This invokes the callback without a null check, so RegisterOnExtend has to run first.
        // The object is destroyed right after the callback receives the id.
        m_onExtendComplete(m_id);
        GameObject.Destroy(gameObject);
    }

    /// <summary>
    /// 拡張完了時のパーティクル表示
    /// </summary>
    private void ShowFinishParticle()
    {
        List<Vector3> showPosList = new List<Vector3>();

        // 中心位置
        Vector3 showPos = MapController.I.GetPositionByCoord(m_gridPos);
        // This is the cell at the far y edge of the same column. Its midpoint with m_gridPos
        // centres the particles across the block's depth.
        Vector2Int showPos2 = m_gridPos + new Vector2Int(0, m_size.y - 1);
        Vector2Int showPos3 = m_gridPos - new Vector2Int(m_size.x - 1, 0);
        Vector3 showPosCenter = showPos + (MapController.I.GetPositionByCoord(showPos2) - showPos) / 2;
        // 幅分の増位置
        Vector3 showPosNext = (MapController.I.GetPositionByCoord(showPos3) - showPos) / (float)(m_size.x - 1);

        for (int i = 0; i < m_size.x; i++)
        {
            showPosList.Add(showPosCenter + showPosNext * i);
        }

        UnityEngine.Object prefab = EL_Singleton<ExtendAreaManager>.GetInstance().GetParticlePrefab();
        foreach (Vector3 pos in showPosList)
        {
            GameObject go = (GameObject)GameObject.Instantiate(prefab);
            // Each particle is pushed 10 units along world forward from the block position.
            go.transform.position = pos + Vector3.forward * 10f;

            OneShot os = go.GetComponent<OneShot>();
            if (os != null)
            {
                // This is applied only to particle prefabs that carry a OneShot component.
                os.SetOneShot(1.8f);
            }
        }
    }
    
    // 拡張予定のブロックを表示
    private void LoadTexture()
    {
        string path = GetTexturePath();
        if (!string.IsNullOrEmpty(path))
        {
            // This runs only when the path is non-empty, and GetTexturePath always returns a fixed
            // non-empty path.
            ResourceManager rm = Singleton<ResourceManager>.I;
            ResourceHolder holder = rm.GetResource(path);

            m_lightMaterial.mainTexture = (Texture)holder.Resource;
            m_blinkMaterial.mainTexture = (Texture)holder.Resource;
            m_darkMaterial.mainTexture = (Texture)holder.Resource;

            // 有効に
            foreach(MeshRenderer mr in m_renderList)
            {
                mr.enabled = true;
            }
        }
    }

    private string GetTexturePath()
    {
        return "TEX_SecondMap_Field_DL";
    }

    /// <summary>
    /// 拡張予定地に面している各マスに拡張済みブロックがあるかチェック
    /// </summary>
    public void UpdateCanExtend()
    {
        if(!m_isExtendArea)
        {
            return;
        }

        if(m_canExtend)
        {
            return; // 拡張可能ならオワリ
        }

        List<Vector2Int> poss = new List<Vector2Int>();

        // The neighbour cells are collected in this order: one row before the block (y - 1) and
        // one row after it (y + size.y) for each column, then the column at x + 1 and the column
        // at x - size.x for each row. For size (2,1) at (5,5), that gives (5,4), (5,6), (4,4),
        // (4,6), (6,5), (3,5).
        Vector2Int pos = m_gridPos;
        for(int i = 0; i < m_size.x; i++)
        {
            // 拡張予定地の手前側に面したマスに拡張済みブロックが無ければ拡張不能とする
            poss.Add(new Vector2Int(pos.x - i, pos.y - 1));

            // 拡張予定地の奥側に面したマスに拡張済みブロックが無ければ拡張不能とする
            poss.Add(new Vector2Int(pos.x - i, pos.y + m_size.y));
        }

        for (int i = 0; i < m_size.y; i++)
        {
            // 拡張予定地の左側に面したマスに拡張済みブロックが無ければ拡張不能とする
            poss.Add(new Vector2Int(pos.x + 1, pos.y + i));

            // 拡張予定地の右側に面したマスに拡張済みブロックが無ければ拡張不能とする
            poss.Add(new Vector2Int(pos.x - m_size.x, pos.y + i));
        }

        // The list is passed as one whole to HasExtendedGrid, and that call alone decides the
        // result.
        m_canExtend = MapController.I.HasExtendedGrid(poss);

        // 拡張可能になったら明るく
        if (m_canExtend)
        {
            foreach (MeshRenderer mr in m_renderList)
            {
                mr.material = m_lightMaterial;
            }
        }
    }

    public Type CanExtend()
    {
        // The checks run in order. A block that is not an extension area is always Disable. A
        // started one is Extending even if m_canExtend is false.
        if(!m_isExtendArea)
        {
            return Type.Disable;
        }

        // 拡張中？
        if (m_extendStartTime != -1)
        {
            return Type.Extending;
        }

        // 拡張可能？
        if (m_canExtend)
        {
            return Type.Enable;
        }
        else
        {
            return Type.Disable;
        }
    }

    public long GetExtendRestTime()
    {
        // Before the block has started, m_extendStartTime is -1, and that value is passed to
        // GetDiffTime unchanged.
        long rest = m_extendTime - GameController.GetDiffTime(m_extendStartTime);
        return rest;
    }

    public void OnExtendStart()
    {
        //拡張開始
        StopBlink();

        m_extendStartTime = GameController.GetNowTime();
    }

    //タップ解除時
    public void OnTapCanceled()
    {
        //点滅を解除
        StopBlink();
    }

    //点滅処理の停止
    private void StopBlink()
    {
        if (m_blinkMaterial != null)
        {
            //点滅処理の停止
            StopCoroutine("BlinkMaterialColor");

            //色無しの状態に変更
            foreach (MeshRenderer mr in m_renderList)
            {
                // Stopping the blink always restores the light material, even on a block that was
                // still dark.
                mr.material = m_lightMaterial;
            }
        }
    }

    public void OnTapped()
    {
        if (m_blinkMaterial != null)
        {
            foreach (MeshRenderer mr in m_renderList)
            {
                mr.material = m_blinkMaterial;
            }

            // Stopping first makes sure only one blink coroutine runs, however many times the
            // block is tapped.
            StopCoroutine("BlinkMaterialColor");
            StartCoroutine("BlinkMaterialColor");
            
        }
    }

    /// <summary>
    /// 点滅処理
    /// </summary>
    IEnumerator BlinkMaterialColor()
    {
        float t = 0;
        m_blinkMaterial.color = Color.black;
        while (true)
        {
            // t increases by one each frame. PingPong(t/20, 1) rises from 0 to 1 over 20 frames
            // and falls back over the next 20, giving a 40-frame cycle.
            Color col = Color.Lerp(Color.black, m_blinkColor, Mathf.PingPong(t /20, 1f));
            m_blinkMaterial.color = col;

            yield return null;

            t++;
        }
    }
}
