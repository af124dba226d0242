/*
 * Animates one short-lived sound-effect sprite in two phases, driven by a list of CUpdate steps.
 * Start picks a random lifetime, swaps the sprite for languages other than Japanese, tilts the
 * travel direction, and fills the list with one step that applies the initial colour and one that
 * grows the sprite's height from zero. Each frame, Update advances the lifetime and runs every
 * step. Once any step reports IsChange, the list is replaced with fade, enlarge and move steps.
 * The object destroys itself after its lifetime or when it is disabled.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/////////////////////////////////////////////////////////////////////
//鳴き声エフェクト
//////////////////////////////////////////////////////////////////////
public class MeowingEffect : MonoBehaviour
{
    public exAtlas FriendAtlas = null;  // 日本語以外で使うアトラス

    exSprite m_Sprite;              //スプライト
    Color m_InitColor = Color.white;//初期色
    float m_DeadTimer;              //経過時間
    Vector3 m_Direction = Vector3.up;//移動方向
    float m_DeadTime = 1.0f;        //終了時間

    /// <summary>
    /// Holds the steps of the current phase; ChangeMovingState clears and refills it, so only one
    /// phase runs at a time.
    /// </summary>
    List<CUpdate> m_Update = new List<CUpdate>();   //更新リスト

    //初期化
    void Start()
    {
        //言語毎にスプライトを規定
        if (Property.LanguageIndex != Property.SYSTEM_LANGUAGE.JAPANESE
        && FriendAtlas != null)
        {
            exSprite sp = GetComponent<exSprite>();
            if (sp != null)
            {
                // The replacement is looked up by name in FriendAtlas, and the swap only happens
                // when this object has an exSprite.
                sp.SetSprite(FriendAtlas, FriendAtlas.GetIndexByName("fr_drarivanVoice_en"), true);
            }
        }
        // The later phases scale with this lifetime: with 3 seconds, the height grows over 0.3
        // seconds and the fade runs over 2.4 seconds.
        m_DeadTime = 2.0f + UnityEngine.Random.value * 2.0f; //終了時間　2.0から4.0の間
        m_DeadTimer = 0.0f;

        m_Sprite = GetComponent<exSprite>();
               
        //色変化
        m_Update.Add(new CSpriteColorBase(m_Sprite, m_InitColor));
        
        //スケール変化
        m_Update.Add(new CScaleFirst(m_Sprite, m_DeadTime));
        //移動方向決める
        InitDir();
    }
    
    //移動の方向を決める
    private void InitDir()
    {
        //ランダムに+-15.1f角度を変える
        float dir = UnityEngine.Random.Range(-15.1f,15.1f);
        // Rotates Vector3.up about the z axis; a 10 degree roll, for example, tilts it toward
        // negative x, and the object is then turned to face the same way.
        m_Direction = Quaternion.Euler(0.0f, 0.0f, dir) * m_Direction;
        m_Direction.Normalize();
        
        //オブジェクトの角度を変える
        transform.localRotation = Quaternion.FromToRotation(Vector3.up, m_Direction);
    }

    //更新
    void Update()
    {
        //生存時間経過
        if (CheckDestroy())
        {
            return;
        }

        //更新処理
        foreach (CUpdate u in m_Update)
        { 
            u.Update();
        }
        
        //次の移動状態へ
        ChangeNextState();
    }
    
    //消えているかの判定
    private bool CheckDestroy()
    {
        //消す
        if(m_DeadTimer > m_DeadTime)
        {
            // The timer is compared before it is advanced, so the object lives until the first
            // frame after the accumulated time exceeds the lifetime.
            GameObject.Destroy(gameObject);
            return true;
        }  
        m_DeadTimer += Time.deltaTime;
        return false;
    }

    //次の移動状態へ
    void ChangeNextState()
    {
        if(IsChange() == false)
        {
            return;
        } 
        ChangeMovingState();
    }    
    
    //移動状態変更するか
    private bool IsChange()
    {
        // Only CScaleFirst overrides IsChange, so no step asks for a change during the moving
        // phase and the list is not rebuilt again.
        foreach (CUpdate u in m_Update)
        {
            if (u.IsChange())
            {
                return true;
            }  
        }
        return false;
    }

    //移動する状態
    private void ChangeMovingState()
    {
        //今の状態削除
        m_Update.Clear();
        
        //色変化
        m_Update.Add(new CSpriteColor(m_Sprite, m_DeadTime));
        //スケール変化
        m_Update.Add(new CScaleSecond(m_Sprite, m_DeadTime));
        //移動
        m_Update.Add(new CMoving(m_Direction, this.transform));
    }

    //破棄
    void OnDisable()
    {
        // Disabling the object destroys it, so it cannot be hidden and shown again later.
        GameObject.Destroy(gameObject);
    }
    
    //色をセット
    public void SetData(Color c)
    {
        // This only takes effect when called before Start, because the colour is applied once in
        // the CSpriteColorBase constructor.
        m_InitColor = c;
    }
    
    ///////////////////////状態更新制御///////////////////////
    class CUpdate
    {
        public virtual bool IsChange()
        {
            return false;
        } 

        public virtual void Update()
        {
            
        } 
    }
    
    //初期色をセット
    class CSpriteColorBase : CUpdate
    { 
        protected exSprite m_Sprite;
        internal CSpriteColorBase(exSprite sp, Color initColor)
        {
            // The colour is set and committed once here; this step has no per-frame work.
            m_Sprite = sp;
            m_Sprite.color = initColor;
            m_Sprite.Commit();
        }
    }

    class CSpriteColor : CUpdate
    {
        protected exSprite m_Sprite;

        public float m_Delta = -1.0f;
        internal CSpriteColor(exSprite sp, float deadTime)
        {
            m_Sprite = sp;
            // Example: alpha 1 and a lifetime of 3 seconds give -1 / 2.4 ≈ -0.42 per second, so
            // the sprite becomes transparent 2.4 seconds after this phase starts.
            m_Delta = -m_Sprite.color.a / (deadTime * 0.8f);
        }
        
        public override void Update()
        {
            Color c = m_Sprite.color;
            c.a += m_Delta * Time.deltaTime;
            m_Sprite.color = c;
            m_Sprite.Commit();
        }    
     }
    
    //スケールベース
    class CScaleBase : CUpdate
    {
        internal float m_InitScale;
        protected float m_DeltaScale;
        protected exSprite m_Sprite;
        internal CScaleBase(exSprite sp)
        {
            m_Sprite = sp;          
        }
    }
    
    //スケールの第一状態
    class CScaleFirst : CScaleBase
    {
        internal CScaleFirst(exSprite sp, float deadTime)
         :base(sp)
        {
            // The random scale runs from 0.9 to 1.4. Width is set at once while height starts at
            // zero, so the sprite opens vertically.
            m_InitScale = 0.9f + UnityEngine.Random.value * 0.5f;
            m_Sprite.scale = new Vector2(m_InitScale, 0.0f);
            // Example: scale 1.2 and a lifetime of 3 seconds give 1.2 / 0.3 = 4 per second,
            // reaching full height after 0.3 seconds.
            m_DeltaScale = m_InitScale / (deadTime * 0.1f);
        }
        
        public override void Update()
        {
            Vector2 s = m_Sprite.scale;
            s.y += m_DeltaScale * Time.deltaTime;
            if(s.y >= m_InitScale)
            {
                m_Sprite.scale = new Vector2(m_InitScale, m_InitScale);
                m_Sprite.Commit();
                return;
            }
             
            m_Sprite.scale = s;
            m_Sprite.Commit();
        }
        
        public override bool IsChange()
        {
            Vector2 s = m_Sprite.scale;
            s.y += m_DeltaScale * Time.deltaTime;
            // This tests the current height plus one more frame's step, so the phase switch can
            // come one frame before Update snaps the height to the target.
            return s.y >= m_InitScale;
        }    
     }
    
    //スケールの第二状態
    class CScaleSecond : CScaleBase
    {
        float m_GoalScale;
        
        internal CScaleSecond(exSprite sp, float deadTime)
         :base(sp)
        {
            m_InitScale = m_Sprite.scale.x;
            m_GoalScale = m_Sprite.scale.x * 2.0f;
            // Example: width 1.2 and a lifetime of 3 seconds give a goal of 2.4 and a rate of 1.2
            // / 2.4 = 0.5 per second; growth does not stop at the goal and lasts until the object
            // is destroyed.
            m_DeltaScale = (m_GoalScale - m_InitScale ) / (deadTime * 0.8f);
        }
        
        public override void Update()
        {
            Vector2 s = m_Sprite.scale;
            s.x += m_DeltaScale * Time.deltaTime;
            s.y += m_DeltaScale * Time.deltaTime;

            m_Sprite.scale = s;
            m_Sprite.Commit();
        }    
     }
    
    //移動する
    class CMoving : CUpdate
    {
        Vector3 m_Direction;
        Vector3 m_DeltaPos;
        Transform m_MoveObj;
        
        float m_Speed = 300.0f;
        internal CMoving(Vector3 dir,Transform movingObj)
        {
            m_MoveObj = movingObj;
            m_Direction = dir;
            // Speed is 300 plus a random value from -30 to 10, which gives 270 to 310 units per
            // second along the normalised direction.
            m_DeltaPos = m_Direction * (m_Speed + UnityEngine.Random.Range(-30.0f,10.0f));
        }  
        
        public override void Update()
        {
            Vector3 pos = m_MoveObj.localPosition;
            pos += m_DeltaPos * Time.deltaTime;
            m_MoveObj.localPosition = pos;
        }
    }
}
