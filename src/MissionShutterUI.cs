/*
 * Each frame, enables the button and the listed sprite renderers only while the mission board
 * transform can be found. Nothing is changed when the button is unset or the sprite list is
 * missing or empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class MissionShutterUI : MonoBehaviour {
    [SerializeField]
    private ButtonManager button = null;

    [SerializeField]
    private List<Renderer> sprites = new List<Renderer>();

    private void Update()
    {
        if(button != null && sprites != null && sprites.Count > 0)
        {
            var missionBoardTransform = GameController.GetMissionBoardTransform(ItemList.MISSIONBOARD.ToString());

            bool isVisible = missionBoardTransform != null;

            button.enabled = isVisible;

            foreach (var i in sprites)
            {
                i.enabled = isVisible;
            }
        }
    }
}
