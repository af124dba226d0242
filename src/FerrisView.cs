/*
 * Places a Ferris wheel's ring mesh and gondolas for a given rotation angle, and also runs in the
 * editor. Awake caches each gondola's FerrisGondola component and applies a common sprite scale.
 * SetRotate tilts the ring toward the camera, spins it by the angle and sets every gondola's
 * Angle. It then positions each gondola on a circle of ringRadius, mirrored when the parent Ferris
 * is turned.
 */
using UnityEngine;
[ExecuteInEditMode]
public class FerrisView : MonoBehaviour {
    [SerializeField]private exAtlas		ringSpriteAtlas;
    [SerializeField]private string		ringSpriteName;
    [SerializeField]private float		ringRadius = 5.0f;
    [SerializeField]private int			ringParition = 12;
    [SerializeField]private GameObject	ringMeshObject;
    [SerializeField] private GameObject[] gondolas;
    [SerializeField]private float[]		gondolaPositionAngle;
    [SerializeField]private Vector3		gondolaOffset;
    [SerializeField]private float		gondolaZ;
    [SerializeField]private Vector2     gondolaScale = new Vector2 (0.033f,0.033f);
    /// <summary>
    /// Filled in _Initialize with one entry per gondolas element, so it is empty until Awake has
    /// run.
    /// </summary>
    FerrisGondola[]						ferrisGondola;
    Quaternion							eyeRotate;
    Ferris								ferris;

    public FerrisGondola[] GetGondolas() {
        return ferrisGondola;
    }

	void _Initialize() {
        ferris = GetComponent<Ferris>();
		//ゴンドラを管理する配列を確保
        ferrisGondola = new FerrisGondola[gondolas.Length];                        ////ゴンドラ
        
        //ゴンドラオブジェクトを="FerrisGondola"にキャッシュ
        for(int i=0; i<gondolas.Length; i++) {
            ferrisGondola[i] = gondolas[i].GetComponent<FerrisGondola>();
		
            //GetComponentで取得する際にもスプライトが抜けてるっぽいので個別で対策
            if(ferrisGondola[i] != null){
                // Children are searched including inactive ones, so hidden sprites also get the
                // scale.
                ferrisGondola[i].SetSpriteScale(gondolaScale);
            }
        }
		//メッシュオブジェクトのアングルを決める
        ringMeshObject.transform.localRotation = eyeRotate;
    }
    
    //メッシュの角度を決める
    public void SetRotate(float angle) {
        //回転処理
        bool isTurn = ferris.IsTurned();

        // Fixed viewing tilt: 30 degrees about X, then -45 or +45 about Y depending on whether the
        // wheel is turned.
        eyeRotate = Quaternion.Euler(30, 0, 0) *
        ( isTurn==false? Quaternion.Euler(0,-45,0) :
                        Quaternion.Euler(0, 45,0));
        // The spin axis flips to -Z when turned, so the same angle turns the ring the other way on
        // screen.
        Quaternion q = eyeRotate * Quaternion.AngleAxis(angle, isTurn==false? new Vector3(0, 0, 1) : new Vector3(0, 0, -1));
        ringMeshObject.transform.localRotation = q;

        Vector3 offset = ferris.RevisionTurn(gondolaOffset) + ringMeshObject.transform.localPosition;

        // Loops over gondolaPositionAngle and indexes ferrisGondola and gondolas with the same i,
        // so both arrays must be at least that long.
        for(int i=0; i<gondolaPositionAngle.Length; i++) {
            //各ゴンドラの角度を決める
            ferrisGondola[i].Angle = angle + gondolaPositionAngle[i];


            //ゴンドラの位置を決める
            float a = gondolaPositionAngle[i] * Mathf.Deg2Rad;
            // For a gondola at 90 degrees with radius 5, x is about 0 and y is 5. A gondola at 0
            // degrees gets x = 5, or -5 when turned.
            float x = Mathf.Cos(a) * (isTurn==false? ringRadius : -ringRadius);
            float y = Mathf.Sin(a) * ringRadius;
            // Rotating the fixed circle point by q carries the spin angle, so gondolas travel
            // around the ring while their listed angles stay constant.
            Vector3 pos = (q * new Vector3(x, y, 0)) + offset;
            // Depth is replaced with a fixed gondolaZ rather than taken from the rotated position.
            pos.z = gondolaZ; //手抜き
            gondolas[i].transform.localPosition = pos;
        }
    }

    //最初の計算
    void Awake() {
        _Initialize();
    }
}
