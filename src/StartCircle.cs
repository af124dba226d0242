/*
 * Tracks which Fish colliders are inside the start circle's trigger. Entering adds a fish to a
 * set, but only while FishingController has no target fish. Leaving removes it, and disabling
 * clears the set. ResetEnterList separately empties m_EnterList and restores the circle's scaling
 * and default colour.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//! 釣りスタート時の丸エリア制御
public class StartCircle : MonoBehaviour
{
        const float m_WaitTime = 3.0f;
        public List<GameObject> m_EnterList;

        [SerializeField]
        private Color defaultColor;
        [SerializeField]
        private Color enterColor;

        [SerializeField]
        private float m_HitRate;

        [SerializeField]
        private float m_FeintRate;

        /// <summary>
        /// A HashSet, so a fish that triggers enter more than once is held only once.
        /// </summary>
        private HashSet< Fish > nearFishList = new HashSet< Fish >();

        private void OnDisable()
        {
               UnregisterFish();
        }

        //! 登録した魚の無効化
        public void UnregisterFish()
        {
               this.nearFishList.Clear();
        }

        void OnTriggerEnter( UnityEngine.Collider hitObj )
        {
                Fish fish = hitObj.GetComponent< Fish >();
                if ( null != fish )
                {
                     _EnterFish( fish );
                }
        }

        void _EnterFish( Fish fish )
        {
               // Once a target fish is set, no new fish are registered, but fish already in the
               // set remain.
               if ( FishingController.m_TargetFish != null )
               {
                      return;
               }

               this.nearFishList.Add(fish);
        }
        void _ExitFish( Fish fish )
        {
               if( this.nearFishList.Contains( fish ) )
               {
                      this.nearFishList.Remove( fish );
               }
        }
        void OnTriggerExit( UnityEngine.Collider hitObj )
        {
                Fish fish = hitObj.GetComponent< Fish >();
                if ( null != fish )
                {
                        _ExitFish( fish );
                }                
        }

        public void ResetEnterList()
        {
               m_EnterList.Clear();
               this.GetComponent<CircleFadeout>().SetScaling( false, 1.0f );
               this.GetComponent<exSprite>().color = this.defaultColor;
        }

        void RefleshEnterList()
        {
               // Unity's null comparison treats destroyed objects as null, so entries whose
               // GameObject was destroyed are dropped.
               m_EnterList.RemoveAll( ( fish )=>( fish == null ) );
        }
}
