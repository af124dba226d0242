/*
 * Runs a queue of characters along waitPoints, with index 0 as the head; moving forward means
 * moving to a lower index. charas mirrors waitPoints slot for slot and holds the character waiting
 * at each point. IsUsable offers a free point near a character and Assign claims it.
 * MoveNextWaitPoint and SkipWaitPoint shift a character toward the head, and ReleaseWaitPointSafe
 * frees its slot. Points are stored locally and mapped to the world through the sibling
 * DecopartsManager, with x mirrored when the object is turned.
 */
using System;
using UnityEngine;

public class QueueSystem : MonoBehaviour {

    private ObjectManager objManager;
    private DecopartsManager decoparts;

    [SerializeField]
    public int lookToDecoparts;
    [SerializeField]
    public int turnParsent;
    [SerializeField]
    public int danceParsent;
    [SerializeField]
    public bool fixedSleepDirection;
    [SerializeField]
    public bool sleepDirection;

    /// <summary>
    /// Counts down in Update. TryAccept answers true only once it is at or below zero.
    /// </summary>
    private float acceptIntervalTimer;

    // 入り口の位置
    [SerializeField]
    public Vector3 entryPoint;
    // ショートカットポイントの位置
    [SerializeField]
    public Vector3[] shortCutPoints;
    // 待機位置
    [SerializeField]
    public Vector3[] waitPoints;

    // 待機中情報
    private CharacterState_Decoparts_QueueSystem[] charas;


    [SerializeField]
    public CharacterState transitionState;

    // 次の待機位置に進んでいるかチェックする時間間隔の最小値
    [SerializeField]
    public float minCheckInterval = 0.1f;
    // 次の待機位置に進んでいるかチェックする時間間隔の最大値
    [SerializeField]
    public float maxCheckInterval = 0.5f;
    // ねている時間の最小値
    [SerializeField]
    public float minSleepTime = 5.0f;
    // ねている時間の最大値
    [SerializeField]
    public float maxSleepTime = 10.0f;
    // 各行動時の間隔
    [SerializeField]
    public float actionInterval = 1.5f;

    // 前后をみる時間の最小値
    [SerializeField]
    public float minLookAround = 3.0f;
    // 前后をみる時間の最大値
    [SerializeField]
    public float maxLookAround = 5.0f;

    // 待機中に寝る確率(%)
    [SerializeField]
    public int sleepParsent = 30;
    // 待機中に寝る代わりに前後をみる確率(%)
    [SerializeField]
    public int lookAroundParsent = 10;
    // ショートカットする確率(%)
    [SerializeField]
    public int skippedParsentOnSkippable = 30;

    // 前のが眠ってると失礼にあたるので起こす確率(%)
    [SerializeField]
    public int wakeupParsentOnSkippable = 30;

    // 頻繁に起きて待ちを管理してるところにいったりこなくするために、許容する頻度を変更する
    [SerializeField]
    public float acceptInterval = 0.8f;

    private void Awake()
    {
        // Sized once here, so slot i always pairs with waitPoints[i].
        charas = new CharacterState_Decoparts_QueueSystem[waitPoints.Length];

        this.objManager = GetComponent<ObjectManager>();
        this.decoparts = GetComponent<DecopartsManager>();
    }

    /// <summary>
    /// ある一定時間、情報を返したキャラクター以外からのアクセスを拒否する。
    /// 一斉にリクエストしたときに頻繁に出入りを繰り返してしまうのを防ぐ
    /// </summary>
    public bool TryAccept()
    {
        if (acceptIntervalTimer > 0)
        {
            return false;
        }
        // The first caller wins: with acceptInterval 0.8, every other call returns false until
        // Update has counted down 0.8 seconds.
        acceptIntervalTimer = acceptInterval;
        return true;
    }

    private void Update()
    {
        if (acceptIntervalTimer > 0)
        {
            acceptIntervalTimer -= Time.deltaTime;
        }
    }

    // 指定したキャラの前のキャラが寝てるかチェック
    public bool IsSleepingPrevChara(CharacterState_Decoparts_QueueSystem chara)
    {
        // Slot index + 1 is the one farther from the head. Returns false when that slot is past
        // the end or empty.
        var nextPointIndex = chara.WaitPointIndex + 1;
        if (charas.Length <= nextPointIndex || charas[nextPointIndex] == null)
        {
            return false;
        }
        return charas[nextPointIndex].Sleeping;
    }

    // 指定したキャラの前のキャラを起こす
    public void WalkupPrevChara(CharacterState_Decoparts_QueueSystem chara)
    {
        var prevPointIndex = chara.WaitPointIndex + 1;
        // Has no bounds or null check, so callers must first see IsSleepingPrevChara return true.
        charas[prevPointIndex].WakeUp();
    }

    // 指定した待機位置に待機してるキャラがいるか
    public bool IsWaited(int index)
    {
        return charas[index] != null;
    }

    // 指定したキャラの待機位置の座標を返す
    public Vector3 GetWaitPointPosition(CharacterState_Decoparts_QueueSystem chara)
    {
        return decoparts.TransformPoint(waitPoints[chara.WaitPointIndex]);
    }

    // 指定したキャラの次の待機位置の座標を返す
    public Vector3 GetNextWaitPointPosition(CharacterState_Decoparts_QueueSystem chara)
    {
        var nextPointIndex = NextWaitPoint(chara.WaitPointIndex);
        return decoparts.TransformPoint(waitPoints[nextPointIndex]);
    }

    // 指定したキャラの前の待機位置の座標を返す
    public Vector3 GetPrevWaitPointPosition(CharacterState_Decoparts_QueueSystem chara)
    {
        var prevPointIndex = PrevWaitPoint(chara.WaitPointIndex);
        return decoparts.TransformPoint(waitPoints[prevPointIndex]);
    }

    // 指定したキャラがショートカットでスキップする位置の座標を返す
    public Vector3 GetSkipPointPosition(CharacterState_Decoparts_QueueSystem chara)
    {
        return decoparts.TransformPoint(shortCutPoints[chara.WaitPointIndex]);
    }

    // 指定したキャラの前のキャラを歩かせる
    public void WalkupNextChara(CharacterState_Decoparts_QueueSystem chara)
    {
        var nextPointIndex = NextWaitPoint(chara.WaitPointIndex);
        // Slot index - 1 is toward the head. The top character must not be passed in, since slot
        // -1 does not exist.
        var nextChara = charas[nextPointIndex];
        if (nextChara != null)
        {
            nextChara.WakeUp();
        }
    }

    // 指定したキャラの次のキャラを返す
    public CharacterState_Decoparts_QueueSystem GetNextChara(CharacterState_Decoparts_QueueSystem chara)
    {
        var prevPointIndex = chara.WaitPointIndex;
        if (prevPointIndex <= 0)
        {
            return null;
        }
        return charas[prevPointIndex - 1];
    }

    // 並び状態を更新する
    public void MoveNextWaitPoint(CharacterState_Decoparts_QueueSystem chara)
    {
        // Postfix decrement: the old slot is cleared first, then the index drops. From index 3,
        // slot 3 becomes null and the character lands in slot 2, replacing whatever was there.
        charas[chara.WaitPointIndex--] = null;
        charas[chara.WaitPointIndex] = chara;
    }

    // 指定したキャラが待機位置じゃない後ろのほうにいた場合クリアしない
    public void ReleaseWaitPointSafe(CharacterState_Decoparts_QueueSystem chara)
    {
        if (chara == null)
        {
            return;
        }
        var index = chara.WaitPointIndex;
        // Clears the slot only while it still holds this character, so a slot another character
        // has taken is left alone.
        if (charas[index] == chara)
        {
            charas[index] = null;
        }
    }

    // 指定したキャラが一番上かチェック
    public bool IsTop(CharacterState_Decoparts_QueueSystem chara)
    {
        return chara.WaitPointIndex == 0;
    }

    // 指定した待機位置の次の待機位置の番号を返す
    public int NextWaitPoint(int index)
    {
        return index - 1;
    }

    // 指定した待機位置の前の待機位置の番号を返す
    public int PrevWaitPoint(int index)
    {
        return index + 1;
    }

    // 指定したキャラがスキップ出来る位置いるかチェック
    public bool IsSkippable(CharacterState_Decoparts_QueueSystem chara)
    {
        var pointIndex = chara.WaitPointIndex;
        // A skip needs two slots ahead, so characters at index 0 or 1 can never skip.
        if (pointIndex <= 1)
        {
            return false;
        }

        // 前のキャラが寝てるか確認する
        var waitCharacter = charas[pointIndex - 1];
        if (waitCharacter == null)
        {
            return false;
        }
        // Example: a character at index 3, with a sleeper in slot 2 and slot 1 empty, may jump to
        // slot 1.
        return waitCharacter.Sleeping && charas[pointIndex - 2] == null;
    }

    // 指定したキャラのショートカットでスキップする
    public void SkipWaitPoint(CharacterState_Decoparts_QueueSystem chara)
    {
        //チタニーを２つ前の配列要素に移す
        charas[chara.WaitPointIndex] = null;
        // Relies on IsSkippable having found a character in this slot. That character is flagged
        // and stays put while the skipper moves two slots ahead.
        charas[chara.WaitPointIndex - 1].BeSkiped = true;
        chara.WaitPointIndex -= 2;
        charas[chara.WaitPointIndex] = chara;
    }

    public bool Assign(CharacterState_Decoparts_QueueSystem chara, RoutineParam param)
    {
        // もし使われてたら使わない
        chara.WaitPointIndex = param.waitPointIndex;
        if (charas[chara.WaitPointIndex] != null)
        {
            return false;
        }
        charas[chara.WaitPointIndex] = chara;
        return true;
    }

    public DecopartsManager.Param IsUsable(Character chara)
    {
        // Mirroring the character's offset gives the same comparison as mirroring every wait
        // point.
        var characterLocalPosition = RevisionTurn(chara.transform.localPosition - transform.localPosition);
        for (var i = 0; i < waitPoints.Length; ++i)
        {
            if (charas[i] != null)
            {
                continue;
            }
            var entryPoint = waitPoints[i];
            var sqrMagnitude = (entryPoint - characterLocalPosition).sqrMagnitude;
            // A squared limit of 0.1 allows about 0.32 units. The first free point in array order
            // wins.
            if (sqrMagnitude > 0.1f)
            {
                continue;
            }


            var parameter = new RoutineParam();
            parameter.waitPointIndex = i;
            parameter.queueSystem = this;

            // The slot is not reserved here; Assign does that later, so two characters can be
            // offered the same point.
            return new DecopartsManager.Param(decoparts, parameter, CharacterState.Decoparts_QueueSystem);
        }

        return null;
    }
    public Vector3[] GetEntryPoints()
    {
        return RevisionTurn(waitPoints);
    }
    public bool Any()
    {
        foreach (var chara in charas)
        {
            if (chara != null)
            {
                return true;
            }
        }
        return false;
    }
    public bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return charas[entryPointIndex] != null;
    }
    public bool IsTurned()
    {
        // Without an ObjectManager this is false, so points are never mirrored.
        return this.objManager != null && this.objManager.HasTurned;
    }

    public Vector3 RevisionTurn(Vector3 p) {
        if (!IsTurned()) {
            return p;
        }

        // Only x is negated; y and z are kept.
        p.x = -p.x;

        return p;
    }

	public Vector3[] RevisionTurn( Vector3[] p ) {
		// Builds a new array and leaves waitPoints unchanged.
		return Array.ConvertAll(p, RevisionTurn);
	}

    /// <summary>
    /// パラメータ格納クラス
    /// </summary>
    public class RoutineParam
    {
        public int waitPointIndex;
        public QueueSystem queueSystem;
    }
}
