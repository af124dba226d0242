/*
 * Lets characters use a rice cake grill decoration through numbered entry points, tracking claimed
 * points as bits in m_Used and the using characters in m_CharaList. IsUsable claims the first free
 * entry point within reach and hands a RoutineParam with the IN route to CreateParam. Finish later
 * releases that bit, and once no bit is left Clear resets the state and turns the fire display
 * off. Clear also runs on Awake, on position or turn changes, and on every Update while
 * objManager.IsFixed() is false.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


/// <summary>
/// お餅焼き器
/// </summary>
public class RiceCakeGrill : DecopartsManager {

	public enum ActionType
	{
		IN,

		NUM,
	};


	/// <summary>
	/// Per-use data handed to the character state; useFlag holds the single bit claimed in m_Used,
	/// which Finish takes back.
	/// </summary>
	public class RoutineParam
	{
		public Vector3			entryPoint;
		public Vector3			actionPoint;

		public ActionType		actionType;
		
		public float			timeMin;
		public float			timeMax;

		public int				index;
		public int				useFlag;

		public RouteParam		param;
	};

	[Serializable]
	public class RouteParam
	{
		public ActionType		type;
		public Vector3[]		path;
		public int				index;
	};


	public Vector3[]		entryPoints;

	public RouteParam[]		routeParam;


	public exSprite mochi1Sprite;
	public exSprite mochi2Sprite;
	public exSprite fireSprite;
	public exSprite chacoalOnSprite;

	int m_Used;
	int m_PrevUsed;

	List<Character>		m_CharaList = new List<Character>();

	float				m_WaitTime;
	float				m_WaitTimeMax;


	public float		timeMin = 1.5f;
	public float		timeMax = 2.0f;

	void Clear()
	{
		m_Used = 0;
		m_PrevUsed = 0;

		m_WaitTime = 0;
		m_WaitTimeMax = 0;

		m_CharaList.Clear();

		SetActFire(false);
	}

	/// <summary>
	/// Linear search that returns the first route whose type matches, or null when none does or
	/// routeParam is empty.
	/// </summary>
	public RouteParam GetRouteParam(ActionType type)
	{
		for( int i=0; i<routeParam.Length; i++ )
		{
			if( routeParam[i].type == type )
				return routeParam[i];
		}

		return null;

	}

	public bool IsActive(int index)
	{
		// Entry point index maps to bit index, so index 2 tests the mask value 4.
		if( (m_Used&(1<<index)) != 0 )
			return true;

		return false;
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	protected override void Awake ()
	{
		base.Awake ();

		Clear();

	}

	protected override void OnChangePosition ()
	{
		Clear();
	}

	protected override void OnChangeTurn ()
	{
		Clear();
	}

	public void Finish(int useFlag, Character chara, int index)
	{
		// Clears only the bits passed in, so finishing twice with the same flag just clears an
		// already cleared bit.
		m_Used &= ~useFlag;

		if( m_CharaList.Contains(chara) )
		{
			m_CharaList.Remove(chara);
		}

		// Resetting once the grill is idle also turns the fire off and returns both rice cake
		// sprites to their base image.
		if( m_Used == 0 )
			Clear();

	}

	protected override Param IsUsable(Character chara)
	{
		Vector3 p = chara.transform.localPosition - transform.localPosition;

		for( int i=0; i<entryPoints.Length; i++ )
		{
			int index = i;

			Vector3 ep = RevisionTurn( entryPoints[index] );

			int flag = (1<<index);

			if( (flag&m_Used) != 0 )
				continue;

			// Converting to Vector2 drops z, so only x and y count toward the distance.
			Vector2 d = (ep - p);
			float sqr = (d).sqrMagnitude;

			// A free entry point more than 2 units away (squared distance 4) is skipped, and
			// later entry points are still tried.
			if( sqr > 4 )
				continue;

			// The slot is claimed before the param is built, so any later call skips this entry
			// point until Finish or Clear.
			m_Used |= flag;

			RoutineParam param = new RoutineParam();

			param.actionType	= ActionType.IN;
			param.index			= index;
			param.useFlag		= flag;
			param.timeMin		= timeMin;
			param.timeMax		= timeMax;

			param.entryPoint	= TransformPoint( entryPoints[index] );

			param.param			= GetRouteParam(param.actionType);

			if( m_CharaList.Contains(chara) == false )
				m_CharaList.Add(chara);

		
			return CreateParam(CharacterState.Decoparts_RiceCakeGrill, param);
		}

		return null;
	}

	public override void TapAction()
	{
		base.TapAction ();
	}

	protected override void Update ()
	{
		base.Update ();

		if( objManager.IsFixed() == false )
		{
			Clear();
		}

	}

	public void SetActFire( bool act )
	{
		// Turning the fire off resets each rice cake to its base sprite; turning it on leaves them
		// as they are.
		if( mochi1Sprite != null && !act )
		{
			SetMochi1(0);
		}
		if( mochi2Sprite != null && !act )
		{
			SetMochi2(0);
		}

		if( fireSprite != null )
		{
			fireSprite.gameObject.SetActive(act);
		}
		if( chacoalOnSprite != null )
		{
			chacoalOnSprite.gameObject.SetActive(act);
		}
	}

	public void SetMochi1( int index )
	{
		if( mochi1Sprite != null )
		{
			// Index 1 to 3 selects a suffixed sprite name; 0 or any other value selects the
			// unsuffixed one.
			if( index >= 1 && index <= 3 )
			{
				SpriteUtility.SetSpriteFromName(mochi1Sprite, "3917_PRODRICECAKEGRILL_omoti1_"+index, ItemMaterialType.Default);
			}
			else
			{
				SpriteUtility.SetSpriteFromName(mochi1Sprite, "3917_PRODRICECAKEGRILL_omoti1", ItemMaterialType.Default);
			}
		}
	}

	/// <summary>
	/// Same rule as SetMochi1, applied to the second rice cake sprite.
	/// </summary>
	public void SetMochi2( int index )
	{
		if( mochi2Sprite != null )
		{
			if( index >= 1 && index <= 3 )
			{
				SpriteUtility.SetSpriteFromName(mochi2Sprite, "3917_PRODRICECAKEGRILL_omoti2_"+index, ItemMaterialType.Default);
			}
			else
			{
				SpriteUtility.SetSpriteFromName(mochi2Sprite, "3917_PRODRICECAKEGRILL_omoti2", ItemMaterialType.Default);
			}
		}
	}

}
