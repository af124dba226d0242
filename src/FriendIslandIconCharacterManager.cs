/*
 * Spawns CatCount characters from drarivanPrefab under this object, each walking the shared
 * MovePoint route from a random start. It stops or restarts them as the object is disabled or
 * enabled.
 */
using System;
using UnityEngine;

public class FriendIslandIconCharacterManager : MonoBehaviour {
	[SerializeField]
	GameObject drarivanPrefab;

	[SerializeField]
	int CatCount;

	[SerializeField]
	public Vector3[] MovePoint;

	[SerializeField]
	Vector3 MovePointOffset;

	[SerializeField]
	Vector3 CatScale = Vector3.one;

	private Character[] characters;

	// Use this for initialization
	void Start () {
		for (int moveIndex = 0; moveIndex < MovePoint.Length; ++moveIndex) {
			MovePoint[moveIndex] += MovePointOffset;
		}

		characters = new Character[CatCount];
		for (int i = 0; i < CatCount; ++i) {
			GameObject go = Instantiate(drarivanPrefab);
			Character character = go.GetComponent<Character>();
			var routineParam = new CharacterState_IslandIcon.RoutineParam();
			routineParam.MovePoint = this.MovePoint;
			// Integer Random.Range excludes the upper bound, so the start index runs from 0 to
			// Length - 1.
			routineParam.BeginPointIndex = UnityEngine.Random.Range(0, MovePoint.Length);

			character.transform.parent = transform;
			character.transform.localScale = Vector3.Scale(new Vector3(0.3f, 0.3f, 1), CatScale);
			character.transform.localPosition = Vector3.zero;
			// Speeds scale by CatScale.x only, so CatScale.x = 2 doubles both walk and run speed.
			character.WalkSpeed *= CatScale.x;
			character.RunningSpeed *= CatScale.x;
			character.SetStartState(CharacterState.IslandIcon, routineParam);
			characters[i] = character;
		}
	}

	private void _SetActive(bool enable)
	{
		// OnEnable runs before Start on first activation, when characters is still null; this
		// guard skips that call.
		if (characters == null) {
			return;
		}

		foreach (Character character in characters) {
			if (enable) {
				character.Restart(false);
			} else {
				character.Stop();
			}
		}
	}

	private void OnEnable()
	{
		_SetActive(true);
	}

	private void OnDisable()
	{
		_SetActive(false);
	}
}
