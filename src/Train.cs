/*
 * Places one train car on a circular track owned by a TrainMini found two levels up the hierarchy,
 * and picks its sprites from its current angle. UpdateTransform moves the car and stores the
 * rotation and angle that GetSitPoint and GetCharaInfo read later. Seats are a bitmask handed out
 * by Assign and freed by Release. A set of current riders decides when the layered child objects
 * are flattened in depth with _Slide. ResetSitParam re-rolls the seat count, speed and handshake
 * chance.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using DynamicAtlas;

public class Train : MonoBehaviour {
    //
    // 最初を向いている角度
    //
    public float firstAngle;

    private Vector3 offset;
    private Transform[] slideObjects;
    private Vector3[] slideObjectPositions;

    private int sitBits;
    private int allSitBits;

    private float sitAngleOffset;
    private float sitAngleInc;
    //
    // 入場限界数
    //
    public int Limits {
        get;
        private set;
    }

    /// <summary>
    /// This is a scratch list shared by all trains and refilled on each Assign call.
    /// </summary>
    private static List<int> tmp = new List<int>();
    //
    // 入場する椅子を割り当てる
    //
    public bool Assign(TrainMini.RoutineParam param)
    {
        if (Full) {
            return false;
        }

        param.train = this;
                
        // This collects the indices of free seats. Full was checked first, so the list is never
        // empty.
        tmp.Clear();
        for (int i = 0; i < Limits;++i) {
            if ((sitBits & (1 << i)) == 0) {
                tmp.Add(i);
            }
        }

        int sitIndex = tmp.RandomElement();
        
        sitBits |= (1 << sitIndex);
        param.sitIndex = sitIndex;
        // The seat angle offset is always reset to 0 here, even though GetSitPoint adds it.
        param.sitAngleOffset = 0;

        return true;
    }
    //
    // 割り当てた椅子から外す
    //
    public void Release(TrainMini.RoutineParam param)
    {
        sitBits &= ~(1 << param.sitIndex);
    }

    //
    // 参加可能人数がいっぱいい
    //
    public bool Full
    {
        get {
            return sitBits == allSitBits;
        }
    }
    //
    // 空席か
    //
    public bool Empty
    {
        get {
            return sitBits == 0;
        }
    }
    //
    // HAND SHAKEの可能性が有る?
    //
    public bool HandshakeEnable
    {
        get;
        private set;
    }

    public void ResetSitParam()
    {
        // The int overload of Random.Range excludes its upper bound, so Limits comes out as 1 and
        // allSitBits as 1.
        Limits = UnityEngine.Random.Range(1, 2);
        
        sitBits = 0;
        allSitBits = (1 << Limits) - 1;
        sitAngleOffset = UnityEngine.Random.Range(0, 360);

        // The speed is one value from trainVelocity, randomly negated to reverse the direction.
        velocity = trainmini.trainVelocity.RandomElement() * Util.SelectRandom(1, -1);
        // A handshake is possible only when the absolute speed is 30 or less and a percent roll
        // against handShakePersent1 succeeds.
        HandshakeEnable = Mathf.Abs(velocity) <= 30 && Util.Percent(trainmini.handShakePersent1);

        if (Util.Percent(50)) {
            sitAngleInc = Mathf.Min(360f, (360 / Limits));
        } else {
            sitAngleInc = 360 / Limits;
        }
    }

    private TrainMini trainmini;
    //
    // 列車が動く速度
    //
    [SerializeField]
    public float velocity = (60F);
    //
    // スプライトの初期スケール
    //
    private Vector2[] defaultScales;

    public exSprite[] sprites;


    //
    // 同時に列車を使用しているキャラクターを示している
    //
    private HashSet<TrainMini.RoutineParam> counter = new HashSet<TrainMini.RoutineParam>();

    [SerializeField]
    private List<Transform> layerObjects;


    private TrainMini.ImageDef beforeDef;
    private float trainAngle;

    private void Awake()
    {
        defaultScales = sprites.Select((sprite) => sprite.scale).ToArray();
        trainmini = transform.parent.parent.GetComponent<TrainMini>();
        // This is the car's resting position on the track: a point at trainMoveRadius, rotated by
        // firstAngle around the y axis.
        offset = Quaternion.AngleAxis(firstAngle, Vector3.up) * new Vector3(trainmini.trainMoveRadius, 0, 0);

        slideObjects = layerObjects.ToArray();
        // The original local positions are cached so that _Slide always scales from them and never
        // compounds.
        slideObjectPositions = slideObjects.Select( (trans) => trans.localPosition ).ToArray();
    }

    private void _Slide(bool enable)
    {
        // When enabled, every layer object's local z is scaled to 0.2 of its original value. When
        // disabled, it goes back to full depth.
        Vector3 scale = enable ? new Vector3(1, 1, 0.2f) : Vector3.one;
        for (int i = 0; i < slideObjects.Length; ++i) {
            slideObjects[i].localPosition = Vector3.Scale(slideObjectPositions[i], scale) ;
        }
    }

    public void StartWork()
    {
        _Slide(false);
        // A train with no assigned seats is reset to speed 30.
        if (sitBits == 0) {
            velocity = 30;
        }
    }

    public void StopWork()
    {
        // The layers are flattened only when no rider is inside.
        if (counter.Count == 0) {
            _Slide(true);
        }
    }

    public void Enter(TrainMini.RoutineParam param)
    {
        // Adding a rider who is already there does nothing, and so does removing one who is
        // absent, so only real changes in the count move the layers.
        if (!counter.Add(param)) {
            return;
        }

        if (counter.Count == 1) {
            _Slide(false);
        }
    }
    public void Leave(TrainMini.RoutineParam param)
    {
        if (!counter.Remove(param)) {
            return;
        }

        if (counter.Count == 0) {
            _Slide(true);
        }
    }
    void Start()
    {
        _SetImage(0);
        _Slide(true);
        trainAngle = firstAngle;
    }

    TrainMini.ImageDef _GetImageDef(float angle)
    {
        int index = 0;

        var defs = trainmini.defs;

        // defs is read as sorted by ascending angle. Angles outside the range clamp to the first
        // or last entry.
        if (angle < defs[0].angle) {
            index = 0;
        } else if (defs[defs.Length - 1].angle < angle) {
            index = defs.Length - 1;
        } else {
            for (int i = 1; i < defs.Length; ++i) {
                float start = defs[i - 1].angle;
                float end = defs[i].angle;
                if (angle < start || end < angle) {
                    continue;
                }

                // The nearer neighbour is chosen by the midpoint. With neighbours at 0 and 90,
                // angle 50 gives 90 < 100 and picks 90, while angle 40 picks 0.
                if (start + end < angle + angle) {
                    index = i;
                } else {
                    index = i - 1;
                }
                break;
            }
        }

        return defs[index];
    }

    public Vector3 GetTrainCenter()
    {
        return transform.localPosition + trainmini.trainCenterOffset + trainmini.transform.localPosition;
    }

    public class CharaInfo {
        public Vector3 position;
        public CharaAnime anime;
        public bool turn;
        public bool front;
    }
    public CharaInfo GetCharaInfo(TrainMini.RoutineParam param)
    {
        CharaInfo info = new CharaInfo();

        float angle = trainAngle ;
        var def = _GetImageDef(angle);

        Quaternion rotate = trainmini.eyeRotate * Quaternion.AngleAxis(angle, Vector3.up);

        // This uses trainAngle from the last UpdateTransform call. The rotated seat offset is
        // scaled, then placed relative to the car and the parent, then shifted by the image's own
        // offset.
        Vector3 position = Vector3.Scale(rotate * trainmini.charaSitOffset, trainmini.charaPositionScale) + transform.localPosition + trainmini.charaPositonOffset + trainmini.transform.localPosition + def.charaOffset;

        info.anime = def.charaAnime;
        info.position = position;
        info.turn = def.left;
        info.front = def.front;
        
        return info;

    }
    public Vector3 GetSitPoint(TrainMini.RoutineParam param)
    {
        // The field rotate comes from the last UpdateTransform, so calling this before any update
        // uses identity.
        Vector3 pos = rotate * offset;
        // The seat direction is the car's angle plus the per-rider offset, wrapped by % 360.
        Quaternion rotate2 = trainmini.eyeRotate * Quaternion.AngleAxis((trainAngle + param.sitAngleOffset) % 360, Vector3.up);
        Vector3 sitoffset = rotate2 * trainmini.charaSitOffset;
        return Vector3.Scale(sitoffset + pos, trainmini.trainPositionScale) + trainmini.rotateCenter;
    }

    private Quaternion rotate = Quaternion.identity;

    public void UpdateTransform(float angle)
    {
        rotate = trainmini.eyeRotate * Quaternion.AngleAxis(angle, Vector3.up);
        transform.localPosition = Vector3.Scale(rotate * offset, trainmini.trainPositionScale) + trainmini.rotateCenter + trainmini.trainOffset;

        // For example, angle 350 with firstAngle 20 gives trainAngle 10. A negative sum would stay
        // negative under C# %.
        trainAngle = (angle + firstAngle) % 360;
        _SetImage(trainAngle);
    }

    private void _SetImage(float angle)
    {
        TrainMini.ImageDef def = _GetImageDef(angle);
        // Reference equality skips rebuilding the sprites while the chosen image stays the same.
        if ((object)beforeDef == (object)def) {
            return;
        }
        beforeDef = def;

        Vector2 reverseX = def.turned ? new Vector2(-1, 1) : new Vector2(1, 1);
        for (int i = 0; i < this.sprites.Length; ++i) {
            exSprite sprite = this.sprites[i];
            if (string.IsNullOrEmpty(def.imageName[i])) {
                sprite.GetComponent<Renderer>().enabled = false;
                // Clearing beforeDef makes the next call reapply all sprites, even if it picks the
                // same definition again.
                beforeDef = null;
                continue;
            }

            sprite.GetComponent<Renderer>().enabled = true;
            sprite.scale = Vector2.Scale(reverseX, defaultScales[i]);
            sprite.transform.localPosition = def.position[i];

            // Any pending load is cancelled before the sprite name changes, and then the new
            // dynamic sprite is loaded.
            sprite.CancelLoad();
            SpriteUtility.SetSpriteFromName( sprite, def.imageName[i], ItemMaterialType.Default );
			sprite.LoadDynamicSprite( DynamicAtlas.ResourceLoader.PRIORITY.PRIORITY_3 );
			DynamicSpriteManager.NotifyBlitComplete(sprite);
        }

    }
}
