/*
 * Abstract component base; each subclass supplies its own DestoryObject.
 */
using UnityEngine;

public abstract class TransientObjectManager : MonoBehaviour
{
	public abstract void DestoryObject();
}
