/// <summary>
/// Animates a buoy dropping onto water and then bobbing. Show resets the shadow to transparent and
/// starts the _FallBuoy coroutine. That coroutine drops WaveObject from popHeight to rest while
/// fading the shadow in, spawns ripple objects, then calls StartBobbing. StartBobbing drives
/// _Bobbing through a ping-pong iTween value tween, and Hide stops that tween before deactivating
/// the object.
/// </summary>
public class Buoy : UnityEngine.MonoBehaviour {
    [UnityEngine.SerializeField]
    private UnityEngine.GameObject WaveObject;
    [UnityEngine.SerializeField]
    private UnityEngine.GameObject Shadow;
    [UnityEngine.SerializeField]
    private UnityEngine.GameObject Mask;
    [UnityEngine.SerializeField]
    private UnityEngine.Color StartShadowColor;
    [UnityEngine.SerializeField]
    private UnityEngine.Color EndShadowColor;
    [UnityEngine.SerializeField]
    private UnityEngine.GameObject Ripple;
    [UnityEngine.SerializeField]
    private UnityEngine.Vector3[] RipplePosition;
    [UnityEngine.SerializeField]
    private UnityEngine.GameObject SubRipple;
    [UnityEngine.SerializeField]
    private UnityEngine.Vector3[] SubRipplePosition;
    [UnityEngine.SerializeField]
    private UnityEngine.Vector3[] WaveMotion = new UnityEngine.Vector3[]{new UnityEngine.Vector3(0f, -0.25f, 0f), new UnityEngine.Vector3(0f, -0.5f, 0f)};
    [UnityEngine.SerializeField]
    private float popHeight = 1f;
    [UnityEngine.SerializeField]
    private float fallTime = 0.1f;
    public Buoy() {
    }
    private void Start() {
    }
    public void Show() {
        this.gameObject.SetActive(true);
        this.Mask.SetActive(false);
        this.Shadow.SetActive(true);
        // The shadow starts fully transparent so the fall coroutine can fade it in as the buoy
        // drops.
        exSprite shadowSprite = this.Shadow.GetComponent<exSprite>();
        shadowSprite.color = new UnityEngine.Color(1f, 1f, 1f, 0f);
        SpriteUtility.SetSpriteFromName(shadowSprite, "buoy_shadow", ItemMaterialType.Default);
        // StartBobbing is passed as the callback, so bobbing begins only after the landing and
        // ripples are done.
        this.StartCoroutine(_FallBuoy(new System.Action(this.StartBobbing)));
    }
    private System.Collections.IEnumerator _FallBuoy(System.Action callBack) {
        float diffTime = 0f;
        float value = 0f;
        // If fallTime is zero or negative the loop never runs and the buoy lands at once.
        while (diffTime < this.fallTime) {
            float t = diffTime / this.fallTime;
            // Squaring t gives an ease-in fall. With fallTime 0.1, at 0.05 seconds t is 0.5 and
            // value is 0.25, so with popHeight 1 the buoy sits at height 0.75 and the shadow alpha
            // is 0.25.
            value = t * t;
            this.WaveObject.transform.localPosition = UnityEngine.Vector3.Lerp(new UnityEngine.Vector3(0f, this.popHeight, 0f), new UnityEngine.Vector3(0f, 0f, 0f), value);
            this.Shadow.GetComponent<exSprite>().color = UnityEngine.Color.Lerp(new UnityEngine.Color(1f, 1f, 1f, 0f), new UnityEngine.Color(1f, 1f, 1f, 1f), value);
            diffTime += UnityEngine.Time.deltaTime;
            yield return null;
        }
        this.Mask.SetActive(true);
        // The loop exits before t reaches 1, so the position is snapped to exactly zero here.
        GameObjectExtension.SetlocalPosition(this.WaveObject, UnityEngine.Vector3.zero);
        {
            int i = 0;
            while (i < this.RipplePosition.Length) {
                UnityEngine.GameObject particle = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(this.Ripple);
                // Ripples are parented to the buoy, so RipplePosition entries are local offsets
                // from it.
                particle.transform.parent = this.transform;
                particle.transform.localPosition = this.RipplePosition[i];
                i++;
            }
        }
        {
            int i = 0;
            while (i < this.SubRipplePosition.Length) {
                UnityEngine.GameObject particle = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(this.SubRipple);
                particle.transform.parent = this.transform;
                particle.transform.localPosition = this.SubRipplePosition[i];
                i++;
            }
        }
        callBack.Invoke();
    }
    public void Hide() {
        this.StopBobbing();
        this.gameObject.SetActive(false);
    }
    private void StartBobbing() {
        // The tween runs on this.gameObject and calls _Bobbing each update with a value going 0 to
        // 1 and back every 1.5 seconds.
        iTween.ValueTo(this.gameObject, iTween.Hash(new object[]{"from", 0f, "to", 1f, "time", 1.5f, "easetype", "easeInQuad", "looptype", iTween.LoopType.pingPong, "onupdate", "_Bobbing"}));
    }
    private void _Bobbing(float value) {
        this.WaveObject.transform.localPosition = UnityEngine.Vector3.Lerp(this.WaveMotion[0], this.WaveMotion[1], value);
    }
    private void StopBobbing() {
        iTween.Stop(this.WaveObject);
        // The tween component on this transform is destroyed so that no looping tween remains
        // after the buoy is hidden.
        iTween tween = this.transform.GetComponent<iTween>();
        if (tween != null) {
            UnityEngine.Object.Destroy(this.transform.GetComponent<iTween>());
        }
    }
}
