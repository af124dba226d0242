/*
 * Handles a tap on a fishing spot and shows the first gate the player has not yet passed. If the
 * player's level is below the tutorial unlock level, a caution shows that level and nothing else
 * happens. If map area 0 is not yet extended, a hint caution shows and the tutorial is told about
 * the tap. Otherwise the ExtendBuildingObject on this object decides what opens: a grow meter
 * while it is extending, or the extend dialog when it is not.
 */
using UnityEngine;

public class BrokenFishingObject : MonoBehaviour
{
       public void OnTap()
       {
              // The level check runs first and returns at once, so a player below the unlock level
              // never reaches the tutorial notification below.
              if ( (int)PlayerController.sInstance.m_Level < FishingController.sInstance.m_TutorialParam.UnlockLevel )
              {
                     TouchController.sInstance.CreateFieldCaution( this.transform
                            , string.Format( GameString.GetString( "FIELDCAUTION0" ) , FishingController.sInstance.m_TutorialParam.UnlockLevel )
                            , Color.black
                            , -1
                            );
                     return;
              }
              if ( MapController.sInstance.HasExtendedArea( 0 ) == false )
              {
                     TouchController.sInstance.CreateFieldCaution( this.transform
                            , GameString.GetString( "HINT17" )
                            , Color.black
                            , -1
                            );
                     Tutorial_LetsFishing.OnTapBrokenFishPoint();
                     return;
              }

              ExtendBuildingObject extend = this.transform.GetComponent< ExtendBuildingObject >();
              if ( extend != null )
              {
                     Tutorial_LetsFishing.OnTapBrokenFishPoint();

                     if ( extend.IsExtending() )
                     {
                            // Projects the object through the game camera to screen space and then
                            // into the UI camera's world space, so the meter sits over the object,
                            // shifted 100 left, 20 down and at z -50.
                            Vector3 bPos = GameCamera.Get().WorldToScreenPoint( this.transform.position );
                            Vector3 wPos = UICamera.Get().ScreenToWorldPoint( bPos ); 
                            Vector3 pos = new Vector3( wPos.x - 100.0f , wPos.y - 20.0f , -50.0f );
                            UIController.GrowMeterActiveOn( extend , pos );
                     } else {
                            UIController.OpenFishingExtendDialog( extend );
                     }
              }
       }
}
