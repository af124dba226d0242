/*
 * Tracks the character currently holding the board, with -1 meaning nobody, and a queue of waiting
 * character ids. Callers claim the board with SetChara, queue with AddWaitChara, release with
 * Complete or Cancel, and peek at the head of the queue with GetNextChara. Wait positions come
 * from waitPoints, offset by the board's local position and mirrored on x when the ObjectManager
 * reports HasTurned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HugePoolBoard : MonoBehaviour
{
    [SerializeField]
    private Vector3[] waitPoints;

    private int currentChara = -1;

    private List<int> waitCharas = new List<int>();

    private ObjectManager m_objManager;
    public ObjectManager objManager
    {
        get
        {
            if (m_objManager == null)
            {
                m_objManager = GetComponent<ObjectManager>();
            }
            return m_objManager;
        }
    }

    private Transform m_Trans;
    public Transform CacheTrans
    {
        get
        {
            if (m_Trans == null)
                m_Trans = transform;
            return m_Trans;
        }
    }

    public bool IsUsable()
    {
        return currentChara == -1;
    }

    public int GetCurrentCharacter()
    {
        return currentChara;
    }

    public void Initialize()
    {
        currentChara = -1;
        if(waitCharas != null)
        {
            waitCharas.Clear();
        }
    }

    public void Complete(int chara)
    {
        if(chara == currentChara)
        {
            currentChara = -1;
        }
        // Removes the id from the queue even when it was the current character; List.Remove drops
        // only the first match, so an id added twice stays queued once.
        waitCharas.Remove(chara);
    }

    public void AddWaitChara(int chara)
    {
        waitCharas.Add(chara);
    }

    public void SetChara(int chara)
    {
        currentChara = chara;
    }

    public int GetNextIndex()
    {
        if(waitCharas.Count > 0)
        {
            // Returns Count + 1 when anyone is waiting, e.g. 2 waiting gives 3, and 0 when the
            // queue is empty.
            return waitCharas.Count + 1;
        }else
        {
            return 0;
        }
    }

    public int GetNextChara()
    {
        if(waitCharas.Count > 0)
        {
            return waitCharas[0];
        }else
        {
            return -1;
        }
    }

    public void Cancel(int id)
    {
        waitCharas.Remove(id);
    }

    public bool IsTurned() {
		// Without an ObjectManager on the same GameObject the board counts as not turned.
		return objManager != null && objManager.HasTurned;
	}

    public Vector3 GetNextPoint(int index)
    {
        // An index that is negative or at least waitPoints.Length falls back to waitPoints[0],
        // e.g. index 3 with three points uses point 0.
        if (index < waitPoints.Length && index >= 0)
        {
            return CacheTrans.localPosition + RevisionTurn(waitPoints[index]);
        }else
        {
            return CacheTrans.localPosition + RevisionTurn(waitPoints[0]);
        }
    }

    public Vector3 RevisionTurn( Vector3 p ) {
		if (!IsTurned ()) {
			return p;
		}
		p.x = -p.x;
		return p;
	}
	public Vector3[] RevisionTurn( Vector3[] p ){
		return Array.ConvertAll( p, new Converter<Vector3, Vector3>(RevisionTurn)  );
	}
}
