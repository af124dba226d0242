/*
 * Runs one pop-up mole, either a small one tapped once or a big one that counts taps, then drops
 * pear rewards and removes itself. In Update, START grows the sprite, WAIT idles for a random 30
 * to 120 seconds, OnTouch switches to TOUCH for a squash, and END shrinks the sprite, grants
 * rewards, updates AnimalController and FunassyiSettings, and starts WaitDestroy. All states share
 * m_DeltaTime, which is zeroed on each change. Drop coroutines raise m_PearAnimationCount so the
 * object waits for them before destroying itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FunassyiMoleAnimationManager : TransientObjectManager
{
    public enum AnimState
    {
        NONE = -1,
        START = 0,
        TOUCH,
        WAIT,
        END,
        WAIT_DESTROY
    }

    private AnimState m_AnimState = AnimState.START;
    public Vector2Int m_Coord;
    public exSprite m_MoleSprite;
    private float m_DeltaTime = 0.0f;

    public bool m_IsBigAnimal = false;
    public ParticleEmitter m_Particle;
    private float m_MoleScale = 0.02f;
    private float m_MoleReturnTime = 1.0f;
    private float m_RandomWait;
    public PearFunassyi m_PearFunassyiPrefab;

    private bool m_IsTouched = false;

    private float m_BigMoleTimer = 0.0f;
    private float m_BigMoleLimit = 5.0f;

    public TextMeshHelper m_Counter;
    private int m_TouchCount = 0;
    private int m_PearAnimationCount = 0;

    void Start()
    {
        m_RandomWait = Random.Range(30f, 120f);
        // Big moles are drawn larger and recover faster: 0.03 scale and 0.2 seconds, against 0.01
        // and 1 second.
        m_MoleScale = m_IsBigAnimal == true ? 0.03f : 0.01f;
        m_MoleReturnTime = m_IsBigAnimal == true ? 0.2f : 1.0f;
        m_BigMoleTimer = 0.0f;
        m_TouchCount = 0;

        if (m_Counter != null)
        {
            m_Counter.gameObject.SetActive(false);
        }
    }

    void Update()
    {
        // A big mole's five-second limit starts at its first tap. After that, the mole is forced
        // to END from any state except END and WAIT_DESTROY.
        if (m_IsBigAnimal && m_IsTouched && m_AnimState != AnimState.END && m_AnimState != AnimState.WAIT_DESTROY)
        {
            m_BigMoleTimer += Time.deltaTime;
            if (m_BigMoleTimer > m_BigMoleLimit)
            {
                m_AnimState = AnimState.END;
            }
        }

        switch (m_AnimState)
        {
            case AnimState.START:
                StartAnimation();
                break;
            case AnimState.WAIT:
                WaitAnimation();
                break;
            case AnimState.TOUCH:
                TouchAnimation();
                break;
            case AnimState.END:
                EndAnimation();
                break;
            case AnimState.WAIT_DESTROY:
                break;
        }
    }

    private void StartAnimation()
    {
        // This step adds a fixed 0.2 per frame, not a time-based amount, so full height comes
        // after about five frames.
        m_DeltaTime += 0.2f;
        m_MoleSprite.scale = Vector2.Lerp(new Vector2(m_MoleScale, 0f), new Vector2(m_MoleScale, m_MoleScale), m_DeltaTime);
        if (1.0f <= m_DeltaTime)
        {
            m_DeltaTime = 0.0f;
            m_AnimState = AnimState.WAIT;
        }
    }

    private void WaitAnimation()
    {
        m_DeltaTime += Time.deltaTime;
        if (m_RandomWait <= m_DeltaTime)
        {
            m_DeltaTime = 0.0f;
            m_AnimState = AnimState.END;
        }
    }

    private void TouchAnimation()
    {
        m_DeltaTime += Time.deltaTime;
        if (2.0f <= m_DeltaTime)
        {
            m_DeltaTime = 0.0f;
            m_MoleSprite.transform.localEulerAngles = Vector3.zero;
            // A big mole still within its limit returns to WAIT, which restarts the random wait
            // because m_DeltaTime was zeroed. All other moles end.
            m_AnimState = m_IsBigAnimal && m_BigMoleTimer <= m_BigMoleLimit ? AnimState.WAIT : AnimState.END;
        }
        else if(m_MoleReturnTime <= m_DeltaTime)
        {
            // Holds full scale from m_MoleReturnTime to the two-second mark, which undoes the
            // squash.
            m_MoleSprite.scale = Vector2.Lerp(new Vector2(m_MoleScale, m_MoleScale), new Vector2(m_MoleScale, m_MoleScale), (m_DeltaTime - m_MoleReturnTime));
        }
		else
		{
			// Squashes to half height within 0.1 seconds, because Lerp clamps once m_DeltaTime *
			// 10 reaches 1.
			m_MoleSprite.scale = Vector2.Lerp(new Vector2(m_MoleScale, m_MoleScale), new Vector2(m_MoleScale, m_MoleScale / 2), m_DeltaTime * 10);
		}
    }

    private void EndAnimation()
    {
        // At triple speed the sprite is flat after about a third of a second, and the reward step
        // runs at 2, about 0.67 seconds in.
        m_DeltaTime += Time.deltaTime * 3f;
        m_MoleSprite.scale = Vector2.Lerp(new Vector2(m_MoleScale, m_MoleScale), new Vector2(m_MoleScale, 0f), m_DeltaTime);
        if (2.0f <= m_DeltaTime)
        {
            if (m_IsBigAnimal)
            {
                AnimalController.sInstance.DecrementFunassyiMoleCount();

                // タッチ数に応じてもらえるフナッシーの数が変わる
                var pearCount = Mathf.Clamp(m_TouchCount / FunassyiSettings.FUNASSYIBIGMOLE_PEARFUNASSYI_RATIO, 0, FunassyiSettings.FUNASSYIBIGMOLE_MAX_COUNT);
                // The pear count is the taps divided by FUNASSYIBIGMOLE_PEARFUNASSYI_RATIO,
                // clamped to 0 through FUNASSYIBIGMOLE_MAX_COUNT. Each pear is drawn separately,
                // so one big mole can drop mixed kinds.
                var pears = new List<Pair<ItemList, int>>();
                for (int j = 0; j < pearCount; j++)
                {
                    // でもらえるフナッシーの種類をランダムで決定
                    pears.Add(FunassyiSettings.I.LotFunassyiBigMoleDropPearFunassyi());
                }
                // With too few taps nothing drops, and neither item counts nor the spawn term
                // change.
                if (pearCount > 0)
                {
                    StartCoroutine(_AnyPears(pears));
                    // 最初に出たスポーンから+1個として処理する(起動時刻から+1日後にはスポーンする)
                    FunassyiSettings.I.SetFunassyiMoleTermCount(FunassyiSettings.I.GetFunassyiMoleDayCount() + 1);
                    PlayerController.AddItemCount (ItemList.PEARFUNASSYI, pearCount);
					PlayerController.AddItemCount (ItemList.PEARFUNASSYITOTAL, pearCount);
                }
            }
            else
            {
                // モグラがタッチされた時だけ抽選
                if (m_IsTouched)
                {
                    // でもらえるフナッシーの種類をランダムで決定
                    var pair = FunassyiSettings.I.LotFunassyiMoleDropPearFunassyi();
                    // 1個くるくる落ちてくる
                    StartCoroutine(_AutoGetPearAnimation(pair));
                    // 最初に出たスポーンから+1個として処理する(起動時刻から+1日後にはスポーンする)
                    FunassyiSettings.I.SetFunassyiMoleTermCount(FunassyiSettings.I.GetFunassyiMoleDayCount() + 1);
                    // A touched small mole already lowered the mole count in OnTouch, so only the
                    // untouched branch lowers it here; each small mole lowers it once.
                    PlayerController.AddItemCount (pair.Key, pair.Value);
					PlayerController.AddItemCount (ItemList.PEARFUNASSYITOTAL, pair.Value);
                }
                else
                {
                    AnimalController.sInstance.DecrementFunassyiMoleCount();
                }
            }
            // WAIT_DESTROY does nothing in Update, so this block runs once.
            AnimalController.sInstance.m_FunassyiMoleLastSpawnTime = Time.time;
            StartCoroutine(WaitDestroy());
            m_AnimState = AnimState.WAIT_DESTROY;
        }
    }

    public override void DestoryObject()
    {
        Destroy(gameObject);
    }

    void OnDestroy()
    {
        // Frees the map coordinate whatever way the object is destroyed.
        MapController.sInstance.UnregisterTransientCoords(m_Coord);
    }
#region
    public void OnTouch()
    {
        if (m_IsBigAnimal)
        {
			if (m_BigMoleTimer > m_BigMoleLimit)
			{
				return;		// 時間切れならたっちしない
			}
            if (m_Particle != null)
            {
                // Taps are counted only when a particle emitter is set, so the reward depends on
                // it.
                m_TouchCount++;

                if (m_TouchCount > 0)
                {
                    // The counter grows with the tally: below 10 it is small and white, from 10 to
                    // 19 medium and yellow, and from 20 up largest in a third colour.
                    m_Counter.GetComponent<TextMesh>().characterSize = m_TouchCount < 20 ? (m_TouchCount < 10 ? 0.2f : 0.3f) : 0.4f;
                    m_Counter.Color = m_TouchCount < 20 ? (m_TouchCount < 10 ? Color.white : Color.yellow) : new Color(249.0f / 255.0f, 70.0f / 255.0f, 111.0f / 255.0f);
                    m_Counter.SetText(m_TouchCount.ToString());
                    m_Counter.GetComponent<Animation>().Play("Counter");
                    m_Counter.gameObject.SetActive(true);
                }
                StartCoroutine(OneShotParticle());
            }
        }
        else
        {
			// ダパったらとまる(これは1個ごとなのでーー）
            if (m_IsTouched) { return; }
            m_MoleSprite.GetComponent<exSpriteAnimation>().Stop();
            AnimalController.sInstance.DecrementFunassyiMoleCount();
        }
        m_IsTouched = true;
        GameController.CreateExpStar (this.gameObject, ItemList.WHEAT);
        // The second roll is independent, so the three sounds play about 10%, 45% and 45% of the
        // time.
        if (Random.value > 0.9f) { EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Funassyi01); }
        else if (Random.value > 0.5f) { EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Funassyi05); }
        else { EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Funassyi06); }
        m_DeltaTime = 0.0f;
        m_AnimState = AnimState.TOUCH;
    }

    IEnumerator OneShotParticle()
    {
        // Emits for 0.3 seconds per tap, and overlapping taps share one emit flag.
        m_Particle.emit = true;
        yield return new WaitForSeconds(0.3f);
        m_Particle.emit = false;
    }


    IEnumerator WaitDestroy()
    {
        var deltatime = 0.0f;
        int count;
        do 
        {
            // Each pass counts ExpStar clones under this object and yields one frame per clone.
            // Once the summed time passes 5 seconds it stops counting, which ends the loop even if
            // clones remain.
            count = 0;
            deltatime += Time.deltaTime;
            if ( deltatime < 5.0f) {
                foreach ( Transform child in this.transform ) {
                    if ( child.name == "ExpStar(Clone)" ) {
                        count++;
                        yield return null;
                    }
                }
            }
        } while ( count != 0 );
        while (m_PearAnimationCount > 0) { yield return null; }
        DestoryObject();
    }

    IEnumerator _AnyPears(List<Pair<ItemList, int>> pears)
    {
        // Raised before the per-pear coroutines start so the counter can't reach zero between
        // them; each child raises its own count at its first step.
        m_PearAnimationCount++;
        foreach (var pear in pears) {
            StartCoroutine(_AutoGetPearAnimation(pear));
            
            yield return new WaitForSeconds(0.3f);
        }
        m_PearAnimationCount--;
    }

    IEnumerator _AutoGetPearAnimation(Pair<ItemList,int> pear)
    {
        m_PearAnimationCount++;
        for (var i = 0; i < pear.Value; ++ i)
        {
            // Spawns pear.Value objects 0.2 seconds apart and gives each one the whole pair.
            var o = (PearFunassyi)Instantiate(m_PearFunassyiPrefab);
            o.transform.parent = GameController.sInstance.m_DropEventItemBox.transform;
            o.transform.position = this.transform.position;
            o.transform.localScale = Vector3.one;
            o.gameObject.SetActive(true);
			// アイテムの状態を設定
            o.SetItem(pear.Key, pear.Value);
			// シャッター画面に向かって飛んでいくアニメーション
            o.StartToShutterAnimation(pear);
            yield return new WaitForSeconds(0.2f);
        }
        m_PearAnimationCount--;
    }

#endregion
}
