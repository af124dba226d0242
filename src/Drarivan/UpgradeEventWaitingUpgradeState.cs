/*
 * Idle state between upgrades. It shows the enough-items effect while the player holds all
 * required items and opens the upgrade pop-up on tap. It leaves for the upgrading state or the end
 * state as the model changes.
 */
using UnityEngine;

namespace Drarivan
{
    public class UpgradeEventWaitingUpgradeState : UpgradeEventState
    {
        private bool isUpgradingEffect;

        public override void Update()
        {
            base.Update();
            // Toggles the effect only when the result changes, not on every frame.
            if (isUpgradingEffect != manager.IsEnoughUpgradeItem())
            {
                isUpgradingEffect = manager.IsEnoughUpgradeItem();
                manager.SetEnoughItemEffect(isUpgradingEffect);
            }
            UpdateState();
        }

        public override void Leave()
        {
            base.Leave();
            // Turns the effect off so it does not stay visible in the next state.
            if (isUpgradingEffect)
            {
                manager.SetEnoughItemEffect(false);
            }
        }

        public override void OnTap(GameObject hitObj, Vector3 popUpPos, Vector3 growMeterPos)
        {
            UIController.UpgradeEventPopUpOpen(popUpPos, hitObj);
        }

        public override void UpdateState()
        {
            // An upgrade in progress takes priority over the event ending.
            if (model.IsUpgrading())
            {
                Enter<UpgradeEventUpgradingState>();
            }
            else if (!IsActiveEvent())
            {
                Enter<UpgradeEventEndState>();
            }
        }
    }
}
