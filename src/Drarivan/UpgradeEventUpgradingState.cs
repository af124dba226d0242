/*
 * Drives a facility while its upgrade timer runs and through completion. Each frame, unless the
 * completion animation is playing, CheckFinish covers the building once the timer has elapsed, and
 * UpdateState returns to waiting when the model is no longer upgrading. Tapping a finished upgrade
 * asks the server to finish it and clears the model. It then plays ExtendShopAnimation, which
 * swaps the objects through the manager, and isAnimation keeps the state in place until that
 * coroutine ends.
 */
using UnityEngine;
using System.Collections;
using Drarivan;

namespace Drarivan
{
    public class UpgradeEventUpgradingState : UpgradeEventState
    {
        /// <summary> 箱化のフラグ </summary>
        private bool isBox;

        /// <summary> アニメーション再生のフラグ </summary>
        private bool isAnimation;

        public override void Enter()
        {
            base.Enter();
            // Covers an already finished upgrade right away instead of waiting for the first
            // Update.
            CheckFinish();
        }

        public override void Update()
        {
            base.Update();
            // No finish checks run while the completion animation plays.
            if (!this.isAnimation)
            {
                CheckFinish();
            }
        }

        public override void OnTap(GameObject hitObj, Vector3 popUpPos, Vector3 growMeterPos)
        {
            if (manager.IsUpgradable())
            {
                //開発を終了させる
                WebRequest.sInstance.finishUpgradeBuilding(manager.model,
                    new APISuccess<UpgradeEventUpgradeResModel>(result =>
                    {
                        // Any code other than SUCCESS shows the network error dialog and leaves
                        // the model and objects untouched.
                        if (result.GetErrorCode() != ErrorCode.SUCCESS)
                        {
                            //もしサーバーから変なコード帰ってきたらエラーだす
                            UIController.OpenNetworkErrorDialog();
                            return;
                        }

						var oldObj = hitObj.GetComponent<ObjectManager> ();
						// This must be read before FinishUpgrade, which resets nextId to 0.
						var itemId = (ItemList)manager.model.nextId;

                        //モデルを開発完了状態にする
                        model.FinishUpgrade();
					    var newObj = GameController.sInstance.ReadyUpgradeObject(oldObj, itemId);

						// The coroutine is started on GameController because a State is a plain
						// class and cannot run coroutines itself.
						GameController.sInstance.StartCoroutine(ExtendShopAnimation(hitObj.transform,oldObj,newObj));
                    }),
                    () =>
                    {
                        UIController.OpenNetworkErrorDialog();
                    }
                    );
            }
            else
            {
                // While the timer is still running, a tap shows the grow meter at the given
                // position instead.
                UIController.GrowMeterActiveOn(manager, growMeterPos);
            }
        }

        /// <summary>
        /// リソースが足りててビルド完了しているかないかのチェックを行います。
        /// </summary>
        private void CheckFinish()
        {
            // isBox makes the cover and collider changes happen once per state instance, on the
            // first check that finds the timer elapsed.
            if (!isBox && manager.IsUpgradable())
            {
                isBox = true;
				manager.SetBuildingCover (true);
                //タッチボックスを追従させる
                TouchController.sInstance.ColliderChange(manager.GetComponent<ObjectManager>(), true);
                manager.GetComponent<ObjectManager>().m_freezeChangeCollider = true;
            }

            //もしビルド完了してたら、
            if (manager.IsUpgradable())
            { 
                UIController.GetDialog<UseRubyDialog>("DialogUseRuby").m_FinishTimerFlag = true; //Dialog閉じ忘れ防止
            }

            UpdateState();
        }

		private IEnumerator ExtendShopAnimation(Transform deco, ObjectManager oldObj, ObjectManager newObj)
		{
            // Set first, so UpdateState does not switch to waiting even though the model is
            // already finished.
            isAnimation = true;
            // Touch input stays off until the animation ends.
            TouchController.m_TouchableFlag = false;
            TutorialController.sInstance.SetMoveCamera(deco.position + new Vector3(0, 6, 0), 8f);


            UIController.sInstance.ShowClackerParticle(null);
            // Waits one frame before moving the facility.
            yield return 0;

            // Shifts the facility 300 units along local z; the matching +300 after the wait
            // restores it.
            deco.localPosition += new Vector3(0, 0, -300);

			GameObject effect = GameObject.Instantiate(GameController.sInstance.m_OpenEffectsPrefab);
			effect.transform.parent = deco;
			effect.transform.position = deco.position + new Vector3(0, 3f, 0.1f);
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.DRUMROLL, -1);

			// The drumroll and the effect run for 5.2 seconds.
			yield return new WaitForSeconds(5.2f);

			deco.localPosition += new Vector3(0, 0, 300);

			UIController.InstantiateParticle(UIController.sInstance.m_ColorfulStarParticle, deco, new Vector3(0, 0, 5f), 1.5f);

			UIController.sInstance.HideClackerParticle();
			TouchController.m_TouchableFlag = true;

			GameObject.Destroy (effect);
            
			// Swaps the old object for the prepared new one before the state is released.
			manager.OnUpgrade ( oldObj, newObj);
			isAnimation = false;

            // With isAnimation cleared and the model no longer upgrading, this enters
            // UpgradeEventWaitingUpgradeState.
            UpdateState();
        }

        public override void UpdateState()
        {
            // Returns to waiting once no animation is running and the model has no upgrade in
            // progress.
            if (!isAnimation && !model.IsUpgrading())
            {
                Enter<UpgradeEventWaitingUpgradeState>();
            }
        }
    }
}
