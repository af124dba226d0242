/*
 * Holds what a character command script needs: the command list, an entry point and a position
 * list, callbacks for events, finishing, moving and command lookup, and an opaque user object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharaScript
{
	public enum Type
	{
		WAIT,
		NEXT,
		END,
		MOVE,
		UPDATE_POS,
		JUMP,
		RETURN,
		ANIME,
		LOOK_POS,
		LOOK_AT,
		EVENT,
		Z_CHANGE,
		Z_NORMALIZE,
		ADD_COMMAND,
		WAIT_RANDOM_ANIME,
	}

	public CharaScriptData cmdList;

	public Vector3 entryPoint;

	public List<Vector3> posList;

	public Func<int, bool> recvEvent;

	public Action<object> onFinish;

	public Action<object> onMoving;

	public Func<int, object, CharaScriptData> getCommand;

	public object userData;

	public CharaScript()
	{
	}
}
