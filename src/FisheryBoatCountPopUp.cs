/*
 * Popup opened at a world position; Close only calls the base popup.
 */
using UnityEngine;

public class FisheryBoatCountPopUp : Popup
{
    public void Open(Vector3 worldPosition)
    {
        this.OpenByWorldPosition(worldPosition, false);
    }

    public override void Close()
    {
        base.Close();
    }
}
