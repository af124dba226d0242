/*
 * Handles taps on a facility whose upgrade event is over. A usable decoration part gets a free cat
 * and its tap animation, and TapAction runs whenever the component exists.
 */
using UnityEngine;

namespace Drarivan
{
    public class UpgradeEventEndState : UpgradeEventState
    {
        public override void OnTap(GameObject hitObj, Vector3 popUpPos, Vector3 growMeterPos)
        {
            DecopartsManager decoparts = hitObj.GetComponent<DecopartsManager>();
            if(decoparts != null)
            {
                if(decoparts.CanUsing() && !decoparts.IsPlayingAnimation())
                {
                    CatController.GotoFreeCatToDecoparts(decoparts.GetComponent<ObjectManager>(), false);
                    if(decoparts.IsAnimationEnable()){
                        decoparts.PlayDecopartsTapAnime();
                    }
                }
                decoparts.TapAction();
            }
        }

        /// <summary>
        /// This is empty, so the state never leaves by itself; UpgradeEventManager.SetServerParam
        /// moves it back to waiting when a model returns.
        /// </summary>
        public override void UpdateState()
        {
        }
    }
}
