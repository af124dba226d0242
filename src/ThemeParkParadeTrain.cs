/// <summary>
/// Start sets grid size 2, animation time 2 and the character state, then numbers every seat across
/// all cars in order with a null rider; GetCarsPosition negates x for cars where IsHTurn holds.
/// </summary>
public class ThemeParkParadeTrain : ParadeBase
{
	void Start()
	{
		SetGridSize(2);
		SetAnimeTime(2f);
		SetCharacterState(CharacterState.Decoparts_ThemeParkParadeTrain);
		var sn = 0;

		for(int i = 0; i < paradeCars.Length; i++)
		{
            for (int j = 0; j < paradeCars[i].drarivanPos.Length; j++)
            {
                paradeCars[i].SetRideCharaList(null, sn, j);
                sn++;
            }
        }

	}

    protected override UnityEngine.Vector3 GetCarsPosition(ParadeCarBase parade, UnityEngine.Vector3 pos)
	{
		if(parade.IsHTurn()){pos.x = -pos.x;}
		return pos;
	}
}
