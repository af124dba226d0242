/// <summary>
/// Places a copy of this hit circle in the world and scores how close a fish's head lands to it.
/// Init clones the object and lays out one to three point children by star count. InFish tests the
/// fish's offset first against the triangles in extendPointArea, then against concentric radii with
/// the vertical distance stretched by radiusAspect. HitCircleAction runs at most once per instance:
/// it sends each active point to a UI icon through PointObject, then starts a chain of iTween
/// callbacks that ends by destroying the object.
/// </summary>
public class FishingCircleController : UnityEngine.MonoBehaviour {
    [UnityEngine.SerializeField]
    private UnityEngine.Transform Points;
    [UnityEngine.SerializeField]
    private PointAnimation PointObject;
    private bool m_AlreadyHit;
    public FightController fightController;
    private UnityEngine.Transform CircleList;
    private UnityEngine.Transform[] circles;
    [UnityEngine.SerializeField]
    private FishingCircleController.FishDifficult[] difficults;
    public UnityEngine.Vector3[] extendPointArea;
    /// <summary>
    /// Starts at 1; Init writes the real value only on the clone it creates, not on the instance it
    /// is called on.
    /// </summary>
    private int m_StarCount = 1;
    [UnityEngine.SerializeField]
    private float radiusAspect = 2f;
    [UnityEngine.SerializeField]
    private float circleRadius = 0.6f;
    /// <summary>
    /// Must be ascending from inner to outer ring, because InFish returns at the first ring that
    /// contains the fish. Start replaces these defaults with the first difficulty's radii.
    /// </summary>
    private float[] radius = new float[]{0.6f, 1.1f, 1.6f};
    public FishingCircleController() {
    }
    private void Start() {
        CircleList = base.transform.Find("CircleList");
        int childCount = CircleList.childCount;
        UnityEngine.Transform[] children = new UnityEngine.Transform[childCount];
        int index = 0;
        foreach (UnityEngine.Transform child in CircleList) {
            children[index] = child;
            index++;
        }
        circles = children;
        {
            // difficults needs at least one entry, or this index throws.
            FishingCircleController.FishDifficult difficult = difficults[0];
            radius = difficult.Radius;
        }
    }
    public void Init(FightController controller, UnityEngine.Transform parent, UnityEngine.Vector3 pos, int starCount = 1) {
        fightController = controller;
        // Everything below configures the clone; fightController is stored on this instance only.
        UnityEngine.GameObject clone = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(base.gameObject);
        FishingCircleController cloneController = clone.GetComponent<FishingCircleController>();
        cloneController.m_StarCount = starCount;
        int index = 0;
        foreach (UnityEngine.Transform point in cloneController.Points) {
            // Children past the star count are hidden. For example, with three stars the x
            // positions are -0.7, 0 and 0.7, and the y positions are -0.1, 0 and -0.1.
            if (index < cloneController.m_StarCount) {
                switch (cloneController.m_StarCount) {
                    case 1:
                        point.localPosition = UnityEngine.Vector3.zero;
                        break;
                    case 2:
                        point.localPosition = new UnityEngine.Vector3((index != 0 ? 0.5f : -0.5f), 0f, 0f);
                        break;
                    case 3:
                        point.localPosition = new UnityEngine.Vector3((index != 0 ? (index != 1 ? 0.7f : 0f) : -0.7f), (index != 1 ? -0.1f : 0f), 0f);
                        break;
                }
                point.gameObject.SetActive(true);
            }
            else {
                point.gameObject.SetActive(false);
            }
            index++;
        }
        clone.SetParent(parent);
        clone.transform.position = pos;
    }
    public void HitCircleAction(System.Action callback) {
        // The flag is never cleared, so any later call returns without running callback.
        if (m_AlreadyHit) {
            return;
        }
        m_AlreadyHit = true;
        FishingCircleController controller = base.transform.GetComponent<FishingCircleController>();
        int index = 0;
        foreach (UnityEngine.Transform point in controller.Points) {
            if (point.gameObject.activeSelf) {
                // index counts every child, hidden ones included, so it is the point's child
                // position. Each point's world position is converted into UI camera space.
                PointObject.Init(FishingFightUI.sInstance.transform.Find("FishGauge/FishIcon"), _GetUIPosition(point), index, callback);
                point.gameObject.SetActive(false);
            }
            index++;
        }
        SetPointAnimation();
        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CoinEnter, -1);
    }
    private void SetPointAnimation() {
        (base.transform.Find("HitParticle")).GetComponent<UnityEngine.ParticleEmitter>().emit = true;
        iTween.ShakePosition(base.gameObject, iTween.Hash("amount", new UnityEngine.Vector3(0f, 0.3f, 0f), "time", 0.2f));
        // The object shakes for 0.2s. After a 0.2s delay the inner Circle shrinks to zero over
        // 0.5s, then _DestroyDelay runs. iTween finds that method by its string name, so renaming
        // it breaks the chain.
        iTween.ScaleTo((base.transform.Find("Circle")).gameObject, iTween.Hash("scale", UnityEngine.Vector3.zero, "time", 0.5f, "delay", 0.2f, "oncomplete", "_DestroyDelay", "oncompletetarget", base.gameObject));
    }
    private void _DestroyDelay() {
        (base.transform.Find("HitParticle")).GetComponent<UnityEngine.ParticleEmitter>().emit = false;
        // Stops the particles, shrinks the whole object over 0.3s, then calls _DestroyThis by
        // name.
        iTween.ScaleTo(base.gameObject, iTween.Hash("scale", UnityEngine.Vector3.zero, "time", 0.3f, "easetype", "easeOutElastic", "oncomplete", "_DestroyThis", "oncompletetarget", base.gameObject));
    }
    private void _DestroyThis() {
        UnityEngine.Object.Destroy(base.gameObject);
    }
    private UnityEngine.Vector3 _GetUIPosition(UnityEngine.Transform obj) {
        // Converts world to screen space through the main camera, then screen to UI world space at
        // depth 0.
        UnityEngine.Vector3 screenPosition = GameController.sInstance.m_MainCamera.WorldToScreenPoint(obj.position);
        return UIController.sInstance.m_UICamera.ScreenToWorldPoint(new UnityEngine.Vector3(screenPosition.x, screenPosition.y, 0f));
    }
    public int GetStarCount(UnityEngine.Transform fish) {
        // The result equals InFish's result in every case, zero included.
        int starCount = InFish((fish).GetComponent<Fish>().GetHeadTransform().position);
        if (InFish((fish).GetComponent<Fish>().GetHeadTransform().position) == 0) {
            return 0;
        }
        return starCount;
    }
    /// <summary>
    /// Ignores z. A point counts as inside only when it lies strictly to the right of every edge,
    /// meaning the vertices wind clockwise with y up. A point on an edge, or any counter-clockwise
    /// triangle, gives false.
    /// </summary>
    private static bool _InTriangle(UnityEngine.Vector3[] triangle, UnityEngine.Vector3 p) {
        UnityEngine.Vector2 point = p;
        for (int i = 0; i < 3; i++) {
            UnityEngine.Vector2 start = triangle[i];
            UnityEngine.Vector2 end = triangle[((i + 1) % 3)];
            UnityEngine.Vector2 edge = (end - start);
            UnityEngine.Vector2 toPoint = (point - start);
            if (((edge.x * toPoint.y) - (edge.y * toPoint.x)) >= 0f) {
                return false;
            }
        }
        return true;
    }
    public int InFish(UnityEngine.Vector3 fishPosition) {
        int i;
        UnityEngine.Vector3[] triangle;
        // Reads the points in groups of three, relative to this transform; a length that is not a
        // multiple of 3 throws. A triangle hit returns 1, the outermost level, before the rings
        // are checked.
        for (i = 0; i < extendPointArea.Length; i += 3) {
            triangle = new UnityEngine.Vector3[]{extendPointArea[i], extendPointArea[(i + 1)], extendPointArea[(i + 2)]};
            if (_InTriangle(triangle, (fishPosition - base.transform.position))) {
                return 1;
            }
        }
        float sqrDistance = _GetSqrDistanceToFish(fishPosition);
        if (radius == null || radius.Length <= 0) {
            return 0;
        }
        // Example with radii {0.6, 1.1, 1.6} and offset (0.5, 0.4): y becomes 0.8, so the squared
        // distance is 0.89. That is over 0.36 but within 1.21, so level 1 matches and 3 - 1 = 2 is
        // returned.
        for (int level = 0; level < radius.Length; level++) {
            if ((radius[level] * radius[level]) >= sqrDistance) {
                return (radius.Length - level);
            }
        }
        return 0;
    }
    public float GetMaxRadius() {
        // Throws when radius is empty.
        return radius[(radius.Length - 1)];
    }
    public float GetRadius(int level) {
        return radius[level];
    }
    private float _GetSqrDistanceToFish(UnityEngine.Vector3 fishPosition) {
        UnityEngine.Vector2 offset = (fishPosition - base.transform.position);
        offset.y = (offset.y * radiusAspect);
        return offset.sqrMagnitude;
    }
    public void ResetCircleParam() {
        if (CircleList == null) {
            CircleList = base.transform.Find("CircleList");
        }
        foreach (UnityEngine.Transform circle in CircleList) {
            // Keeps each ring's z depth but resets its x/y, rotation and scale.
            circle.localPosition = new UnityEngine.Vector3(0f, 0f, (circle.localPosition).z);
            circle.localEulerAngles = UnityEngine.Vector3.zero;
            circle.localScale = UnityEngine.Vector3.one;
        }
    }
    public void PlayDefaultAnimation() {
        // Checking first keeps a running clip from being restarted each call.
        if (!(CircleList).GetComponent<UnityEngine.Animation>().isPlaying) {
            (CircleList).GetComponent<UnityEngine.Animation>().Play("FishingCircle_Default");
        }
    }
    public void HitAnimation(int hitCount) {
        int count = hitCount;
        // A hit count of 3 plays the mid clip and 4 plays the high clip; any other count falls
        // back to the default clip.
        switch (count) {
            case 3:
                (CircleList).GetComponent<UnityEngine.Animation>().Play("FishingCircle_Hit_Mid");
                break;
            case 4:
                (CircleList).GetComponent<UnityEngine.Animation>().Play("FishingCircle_Hit_High");
                break;
            default:
                PlayDefaultAnimation();
                break;
        }
    }
    [System.Serializable]
    private class FishDifficult {
        /// <summary>
        /// Each entry holds its own ring radii, but only the first entry is read, in Start.
        /// </summary>
        public float[] Radius = new float[]{0.6f, 1.1f, 1.6f};
    }
}
