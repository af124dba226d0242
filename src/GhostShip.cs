/*
 * Sets up a two-cell parade decoration that sends boarding characters to the Decoparts_GhostShip
 * state, claiming entry points as bits of used. Start clears every car's ride slots, IsUsable
 * hands out a free point with its move path, and GetCarsPosition mirrors car offsets for turned
 * cars.
 */
using UnityEngine;

public class GhostShip : ParadeBase {
  [SerializeField]
  private Vector3[] m_floorMovePoints;

  [SerializeField]
  private Vector3[] m_topMovePoints;

  /// <summary>船のサイズ</summary>
  readonly int SHIP_SIZE = 2;
  /// <summary>アニメーションの再生時間</summary>
  public float AnimeTime = 1.0f;

  void Start() {
    SetGridSize(SHIP_SIZE);
    SetAnimeTime(AnimeTime);
    SetCharacterState(CharacterState.Decoparts_GhostShip);

    // no runs across all cars: two cars of two seats get 0,1 and then 2,3.
    int no = 0;
    for (int i = 0; i < paradeCars.Length; i++) {
      for (int j = 0; j < paradeCars[i].drarivanPos.Length; ++j) {
        paradeCars[i].SetRideCharaList(null, no, j);
        ++no;
      }
    }
  }

  protected override Param IsUsable(Character chara) {
    if (lockFlag) return null;
    if (state != State.READY) return null;

    Vector3 charaPos = chara.transform.localPosition - transform.localPosition;

    for (int i = 0; i < entryPoints.Length; i++) {
      Vector3 entPos = RevisionTurn(entryPoints[i]);
      int useBit = 1 << i;
      if ((useBit & used) != 0) {
        continue;
      }
      Vector3 pos = entPos - charaPos;
      Vector2 v2 = new Vector2(pos.x, (entPos - charaPos).y);
      var length = v2.sqrMagnitude;
      // Only x and y count; a squared limit of 0.05 is a reach of about 0.22 units.
      if (length > 0.05f) {
        continue;
      }
      used |= useBit;
      CharacterState_Decoparts_GhostShip.RoutineParam p = new CharacterState_Decoparts_GhostShip.RoutineParam();
      p.index = i;
      p.useFlag = useBit;
      p.entryPoint = TransformPoint(entryPoints[i]);
      // Entry points 3 and up take the top path, and lower ones take the floor path.
      p.movePoints = TransformPoint(i >= 3 ? m_topMovePoints : m_floorMovePoints);
      p.actionPoint = TransformPoint(actionPoints[i]);
      return CreateParam(characterState, p);
    }
    return null;
  }

  protected override Vector3 GetCarsPosition(ParadeCarBase parade, Vector3 pos) {
    if (parade.IsHTurn()) {
      pos.x = -pos.x;
    }
    return pos;
  }
}
