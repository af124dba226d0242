/*
 * Base class for the upgrade-event states run by UpgradeEventManager's StateManager. SetUp gives
 * each state the shared model and its owning manager before Enter. Enter immediately calls
 * UpdateState, so a state can switch on entry. Update is called each frame by the manager.
 */
using System;
using UnityEngine;

namespace Drarivan
{
    public abstract class UpgradeEventState : State
    {
        /// <summary> Modelを取得 </summary>
        public UpgradeEventModel model{ get; protected set; }

        /// <summary> このStateを扱っているManagerを取得 </summary> 
        public UpgradeEventManager manager{ get; protected set; }

        /// <summary> UTC基準の現在時刻を取得 </summary>
        public DateTime currentTime
        {
            get
            {
                // Reads the game clock and turns it into a DateTime with FromBinary.
                return DateTime.FromBinary(GameController.GetNowTime());
            }
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <param name="setModel">Set model.</param>
        /// <param name="setManager">Set manager. </param>
        public void SetUp(UpgradeEventModel setModel, UpgradeEventManager setManager)
        {
            model = setModel;
            manager = setManager;
        }

        public override void Enter()
        {
            // Lets a newly entered state move on at once when the model already calls for a
            // different state.
            UpdateState();
        }

        public virtual void Update(){ }

        /// <summary> 対象のイベントが開催期間かを返します。 </summary>
        /// <returns></returns>
        public bool IsActiveEvent()
        {
            // Returns false when no model has been set up.
            return model != null && model.IsActiveEvent();
        }

        public void Enter<T>() where T : UpgradeEventState, new()
        {
            // Goes through the owning manager so the new state gets SetUp with the same model and
            // manager.
            manager.Enter<T>();
        }

        public abstract void OnTap(GameObject hitObj, Vector3 popUpPos, Vector3 growMeterPos);
        public abstract void UpdateState();
    }
}
