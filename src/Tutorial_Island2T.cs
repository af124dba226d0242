/*
 * A tutorial with no states of its own: Update only stores the first instance that updates in
 * sInstance.
 */
using UnityEngine;
using ExTables;

public class Tutorial_Island2T : TutorialBase2<Tutorial_Island2T>
{
	public static Tutorial_Island2T sInstance;

	protected override void Update()
	{
		base.Update();
		if ( sInstance == null ) {
			sInstance = this;
		}
	}

}
