/*
 * Drives the sprite animations of one facility character: a body animation plus up to five part
 * animations. PlayAnimation maps a facility id to clip names for each assigned part. For ids 3, 8
 * and 10 it also starts PlaySecondAnimation, which waits for the opening body clip to stop and
 * then switches body and parts to their follow-up clips. Each frame Update calls _AsyncAnimation,
 * which copies the body clip's time onto every active part so their frames stay aligned. Update
 * then adds the parent sprite to ObjectManager's sprite list once. AllMaterialActiveOnOff hides or
 * shows the parts, and the sync skips hidden ones.
 */
using System.Collections;
using UnityEngine;

public class FacilityCharaManager : MonoBehaviour
{
    /// <summary>
    /// The body animation; its current clip time is the master value that _AsyncAnimation copies to
    /// the parts, and PlayAnimation starts the second-stage coroutine only when this is set.
    /// </summary>
    public exSpriteAnimation m_ThisAnimation;
    /// <summary>
    /// Part animations 00 to 04 may each be left unassigned; every Play and SetActive call checks
    /// for null, so a facility with fewer parts just leaves the remaining fields empty.
    /// </summary>
    public exSpriteAnimation m_Material_00;
    public exSpriteAnimation m_Material_01;
    public exSpriteAnimation m_Material_02;
    public exSpriteAnimation m_Material_03;
    public exSpriteAnimation m_Material_04;
    /// <summary>
    /// Returned unchanged by GetParentFacility; nothing in this class assigns it, so it holds
    /// whatever was set on the serialized field.
    /// </summary>
    [SerializeField]
    private ProcessingFacilityManager m_ParentFalicity;
    // 製菓機マシン各部品を格納するオブジェクト
    [SerializeField]
    private exSprite m_ParentFacilitySprite;

    // 全てのオブジェクト
    [SerializeField]
    private ObjectManager m_ObjectManager;

    #region Unity event fanctions

    private void Start ()
    {
    }

    /// <summary>
    /// Syncing runs first so the parts match the body's time before the sprite registration check.
    /// </summary>
    private void Update ()
    {
        _AsyncAnimation ();

        // Registration needs both the parent sprite and the ObjectManager; if either is missing,
        // or the list itself is null, nothing is added.
        if (m_ParentFacilitySprite != null && m_ObjectManager != null) {
            // Update runs every frame, so the Contains check keeps the parent sprite from being
            // appended again each frame; it ends up in the list exactly once.
            if (m_ObjectManager.m_ObjectAllSprite != null && !m_ObjectManager.m_ObjectAllSprite.Contains (m_ParentFacilitySprite)) {
                m_ObjectManager.m_ObjectAllSprite.Add (m_ParentFacilitySprite);
            }
        }
    }

    #endregion

    #region Public Method

    /// <summary>
    /// Picks clip names by facility id and plays them on the body and the parts that are assigned.
    /// Any id outside 0 to 27 logs an error and plays nothing. Some ids share identical clip sets,
    /// for example 0 and 2, and 8 and 10. Parts a case does not mention are not touched and keep
    /// their current clip. Example: id 8 plays iceStart on the body, bowlStart on part 00 and
    /// icehandStart on part 01, and its coroutine later switches these to ice, bowl and icehand.
    /// </summary>
    public void PlayAnimation (int facilityId)
    {
        switch (facilityId) {
        case 0:
            if (m_ThisAnimation != null) {
                m_ThisAnimation.Play ("facility00body");
            }
            if (m_Material_00 != null) {
                m_Material_00.Play ("facility00hand");
            }
            if (m_Material_01 != null) {
                m_Material_01.Play ("facility00spatula");
            }
            break;
        case 1:
            if (m_ThisAnimation != null) {
                m_ThisAnimation.Play ("bekary");
            }
            if (m_Material_00 != null) {
                m_Material_00.Play ("bekaryPeel");
            }
            break;
        case 2:
            if (m_ThisAnimation != null) {
                m_ThisAnimation.Play ("facility00body");
            }
            if (m_Material_00 != null) {
                m_Material_00.Play ("facility00hand");
            }
            if (m_Material_01 != null) {
                m_Material_01.Play ("facility00spatula");
            }
            break;
        case 3:
            if (m_ThisAnimation != null) {
                m_ThisAnimation.Play ("flyerStart");
                // The coroutine starts only inside the body null check, because
                // PlaySecondAnimation polls the body's IsPlaying before any null check of its own.
                StartCoroutine (PlaySecondAnimation (facilityId));
            }
            if (m_Material_00 != null) {
                m_Material_00.Play ("flyerNetStart");
            }
            break;
        case 4:
            if (m_ThisAnimation != null) {
                m_ThisAnimation.Play ("smoked");
            }
            if (m_Material_00 != null) {
                m_Material_00.Play ("smokedFan");
            }
            break;
        case 5:
            if (m_ThisAnimation != null) {
                m_ThisAnimation.Play ("grill");
            }
            if (m_Material_00 != null) {
                m_Material_00.Play ("spatula");
            }
            if (m_Material_01 != null) {
                m_Material_01.Play ("grillhand");
            }
            break;
        case 6:
            if (m_ThisAnimation != null) {
                m_ThisAnimation.Play ("mixer");
            }
            if (m_Material_00 != null) {
                m_Material_00.Play ("mixerFoot");
            }
            if (m_Material_01 != null) {
                m_Material_01.Play ("mixerPedal");
            }
            break;
        case 7:
            if (m_ThisAnimation != null) {
                m_ThisAnimation.Play ("stewpan");
            }
            if (m_Material_00 != null) {
                m_Material_00.Play ("wood");
            }
            break;
        case 8:
            if (m_ThisAnimation != null) {
                m_ThisAnimation.Play ("iceStart");
                // Same pattern as id 3: the intro clips play now and the coroutine swaps in the
                // steady clips once iceStart stops.
                StartCoroutine (PlaySecondAnimation (facilityId));
            }
            if (m_Material_00 != null) {
                m_Material_00.Play ("bowlStart");
            }
            if (m_Material_01 != null) {
                m_Material_01.Play ("icehandStart");
            }
            break;
        case 9:
            if (m_ThisAnimation != null) {
                m_ThisAnimation.Play ("cookingbase");
            }
            // Id 9 starts at part 01 and never plays part 00, so part 00 keeps whatever clip it
            // already had; ids 25 and 26 do the same.
            if (m_Material_01 != null) {
                m_Material_01.Play ("hand_right");
            }
            if (m_Material_02 != null) {
                m_Material_02.Play ("knife");
            }
            break;
        case 10:
            if (m_ThisAnimation != null) {
                m_ThisAnimation.Play ("iceStart");
                StartCoroutine (PlaySecondAnimation (facilityId));
            }
            if (m_Material_00 != null) {
                m_Material_00.Play ("bowlStart");
            }
            if (m_Material_01 != null) {
                m_Material_01.Play ("icehandStart");
            }
            break;
        case 11:
            if (m_ThisAnimation != null) {
                m_ThisAnimation.Play ("tofu_main");
            }
            if (m_Material_00 != null) {
                m_Material_00.Play ("bar");
            }
            break;
        case 12:
            if (m_ThisAnimation != null) {
                // Id 12 drives four parts, 00 through 03; part 04 is left alone.
                m_ThisAnimation.Play ("destroy_steamer");
            }
            if (m_Material_00 != null) {
                m_Material_00.Play ("kuwa_steamer");
            }
            if (m_Material_01 != null) {
                m_Material_01.Play ("firewood_back");
            }
            if (m_Material_02 != null) {
                m_Material_02.Play ("firewood_flont");
            }
            if (m_Material_03 != null) {
                m_Material_03.Play ("firewood_scum");
            }
            break;
        case 13:
            if (m_ThisAnimation != null) {
                m_ThisAnimation.Play ("humMain");
            }
            if (m_Material_00 != null) {
                m_Material_00.Play ("hb");
            }
            if (m_Material_01 != null) {
                m_Material_01.Play ("te");
            }
            if (m_Material_02 != null) {
                m_Material_02.Play ("hr");
            }
            break;
        case 14:
            if (m_ThisAnimation != null) {
                m_ThisAnimation.Play ("pancake");
            }
            if (m_Material_00 != null) {
                m_Material_00.Play ("kaiten");
            }
            if (m_Material_01 != null) {
                m_Material_01.Play ("pancakete");
            }
            if (m_Material_02 != null) {
                m_Material_02.Play ("pancake_hera");
            }
            break;
        case 15:
            if (m_ThisAnimation != null) {
                m_ThisAnimation.Play ("smoothie");
            }
            if (m_Material_00 != null) {
                m_Material_00.Play ("smoothie_left");
            }
            if (m_Material_01 != null) {
                m_Material_01.Play ("smoothie_right");
            }
            if (m_Material_02 != null) {
                m_Material_02.Play ("smoothieAnime");
            }
            break;
        case 16:
            if (m_ThisAnimation != null) {
                m_ThisAnimation.Play ("lure");
            }
            if (m_Material_00 != null) {
                m_Material_00.Play ("blush");
            }
            break;
        case 17:
            if (m_ThisAnimation != null) {
                m_ThisAnimation.Play ("nyan");
            }
            if (m_Material_00 != null) {
                m_Material_00.Play ("left");
            }
            if (m_Material_01 != null) {
                m_Material_01.Play ("right");
            }
            if (m_Material_02 != null) {
                m_Material_02.Play ("men");
            }
            if (m_Material_03 != null) {
                m_Material_03.Play ("pan");
            }
            break;
        case 18:
            if (m_ThisAnimation != null) {
                m_ThisAnimation.Play ("bbqbase");
            }
            if (m_Material_00 != null) {
                m_Material_00.Play ("bbqbq");
            }
            if (m_Material_01 != null) {
                m_Material_01.Play ("bbqme");
            }
            if (m_Material_02 != null) {
                m_Material_02.Play ("bbqte");
            }
            break;
        case 19:
            if (m_ThisAnimation != null) {
                m_ThisAnimation.Play ("sushi");
            }
            if (m_Material_00 != null) {
                m_Material_00.Play ("tel");
            }
            if (m_Material_01 != null) {
                m_Material_01.Play ("ter");
            }
            if (m_Material_02 != null) {
                m_Material_02.Play ("net");
            }
            if (m_Material_03 != null) {
                m_Material_03.Play ("sya");
            }
            break;
        case 20:
            if (m_ThisAnimation != null) {
                m_ThisAnimation.Play ("sandwich");
            }
            if (m_Material_00 != null) {
                m_Material_00.Play ("sandwich_cheeseBunch");
            }
            if (m_Material_01 != null) {
                m_Material_01.Play ("sandwich_cheese");
            }
            if (m_Material_02 != null) {
                m_Material_02.Play ("sandwich_handBack");
            }
            if (m_Material_03 != null) {
                m_Material_03.Play ("sandwich_handFront");
            }
            break;
        case 21:
            // Id 21 and id 27 are the only cases that play a clip on all five parts.
            if (m_ThisAnimation != null) {
                m_ThisAnimation.Play ("oden");
            }
            if (m_Material_00 != null) {
                m_Material_00.Play ("oden_chikuwa");
            }
            if (m_Material_01 != null) {
                m_Material_01.Play ("oden_chopsticks");
            }
            if (m_Material_02 != null) {
                m_Material_02.Play ("odenHandBackMask");
            }
            if (m_Material_03 != null) {
                m_Material_03.Play ("odenHandFront");
            }
            if (m_Material_04 != null) {
                m_Material_04.Play ("oden_eyes");
            }
            break;
        case 22:
            if (m_ThisAnimation != null) {
                m_ThisAnimation.Play ("ChoclateFondueBody");
            }
            if (m_Material_00 != null) {
                m_Material_00.Play ("ChoclateFondueHandBackMask");
            }
            if (m_Material_01 != null) {
                m_Material_01.Play ("ChoclateFondueLegFront");
            }
            if (m_Material_02 != null) {
                m_Material_02.Play ("ChocolateaFondueFork");
            }
            if (m_Material_03 != null) {
                m_Material_03.Play ("ChocolateaFondueHandFront");
            }
            break;
        case 23:
            if (m_ThisAnimation != null) {
                m_ThisAnimation.Play ("floristMain");
            }
            if (m_Material_00 != null) {
                m_Material_00.Play ("floristFlower");
            }
            if (m_Material_01 != null) {
                m_Material_01.Play ("floristArmFront");
            }
            if (m_Material_02 != null) {
                m_Material_02.Play ("floristArmBack");
            }
            if (m_Material_03 != null) {
                m_Material_03.Play ("floristLegFront");
            }
            break;
		case 24:
			if( m_ThisAnimation != null ){
				// Id 24 reuses the body, left and right clips of id 17 but plays different clips
				// on parts 02 and 03.
				m_ThisAnimation.Play( "nyan" );
			}
			if( m_Material_00 != null ){
				m_Material_00.Play( "left" );
			}
			if( m_Material_01 != null ){
				m_Material_01.Play( "right" );
			}
			if( m_Material_02 != null ){
				m_Material_02.Play( "plane" );
			}
			if( m_Material_03 != null ){
				m_Material_03.Play( "chip" );
			}
			break;
        case 25:
            if (m_ThisAnimation != null) {
                m_ThisAnimation.Play ("cookingbase");
            }
            if (m_Material_01 != null) {
                m_Material_01.Play ("jewelry_hand_right");
            }
            if (m_Material_02 != null) {
                m_Material_02.Play ("jewelry_hammer");
            }
            break;
        case 26:
            if (m_ThisAnimation != null) {
                m_ThisAnimation.Play ("Ryoutei");
            }
            if (m_Material_01 != null) {
                m_Material_01.Play ("RyouteiSaucer");
            }
            if (m_Material_02 != null) {
                m_Material_02.Play ("RyouteHand");
            }
            if (m_Material_03 != null) {
                m_Material_03.Play ("RyouteiSalt");
            }
            if (m_Material_04 != null) {
                m_Material_04.Play ("RyouteiArm");
            }
            break;
        case 27:
            if (m_ThisAnimation != null) {
                m_ThisAnimation.Play ("Okonomiyaki");
            }
            if (m_Material_00 != null) {
                m_Material_00.Play ("OkonomiyakiArmFront");
            }
            if (m_Material_01 != null) {
                m_Material_01.Play ("OkonomiyakiDough");
            }
            if (m_Material_02 != null) {
                m_Material_02.Play ("OkonomiyakiHandBack");
            }
            if (m_Material_03 != null) {
                m_Material_03.Play ("OkonomiyakiHandFront");
            }
            if (m_Material_04 != null) {
                m_Material_04.Play ("OkonomiyakiLegFront");
            }
            break;
        default:
            Debug.LogError ("!!! FacilityCharaManager. Not Set Animation !!!");
            break;
        }
    }

    /// <summary>
    /// Second stage for the facilities whose first clip is an intro. For ids 3, 8 and 10 it yields
    /// one frame at a time while the intro body clip is still playing, then plays the follow-up
    /// clips on the body and the listed parts. Ids 9 and any other id finish at once without
    /// playing anything. The body must be non-null before the wait loop, which PlayAnimation
    /// guarantees by starting this only when it is set.
    /// </summary>
    public IEnumerator PlaySecondAnimation (int facilityId)
    {
        switch (facilityId) {
        case 8:
            // The loop ends as soon as iceStart is no longer playing on the body, whether it
            // finished or was replaced by another clip.
            while (m_ThisAnimation.IsPlaying("iceStart")) {
                yield return null;
            }
            if (m_ThisAnimation != null) {
                m_ThisAnimation.Play ("ice");
            }
            if (m_Material_00 != null) {
                m_Material_00.Play ("bowl");
            }
            if (m_Material_01 != null) {
                m_Material_01.Play ("icehand");
            }
            break;
        case 9:
            break;
        case 10:
            while (m_ThisAnimation.IsPlaying("iceStart")) {
                yield return null;
            }
            if (m_ThisAnimation != null) {
                m_ThisAnimation.Play ("ice");
            }
            if (m_Material_00 != null) {
                m_Material_00.Play ("bowl");
            }
            if (m_Material_01 != null) {
                m_Material_01.Play ("icehand");
            }
            break;
        case 3:
            // Id 3 moves from flyerStart and flyerNetStart to flyer and flyerNet; only the body
            // and part 00 change.
            while (m_ThisAnimation.IsPlaying("flyerStart")) {
                yield return null;
            }
            if (m_ThisAnimation != null) {
                m_ThisAnimation.Play ("flyer");
            }
            if (m_Material_00 != null) {
                m_Material_00.Play ("flyerNet");
            }
            break;
        default:
            break;
        }
    }

    /// <summary>
    /// Toggles the GameObjects of the five parts only; the body stays as it is. A hidden part is
    /// skipped by _AsyncAnimation because it checks activeSelf. When the part is shown again, it is
    /// re-aligned with the body on the next Update.
    /// </summary>
    public void AllMaterialActiveOnOff (bool flag)
    {
        if (m_Material_00 != null) {
            m_Material_00.gameObject.SetActive (flag);
        }
        if (m_Material_01 != null) {
            m_Material_01.gameObject.SetActive (flag);
        }
        if (m_Material_02 != null) {
            m_Material_02.gameObject.SetActive (flag);
        }
        if (m_Material_03 != null) {
            m_Material_03.gameObject.SetActive (flag);
        }
        if (m_Material_04 != null) {
            m_Material_04.gameObject.SetActive (flag);
        }
    }

    /// <summary>
    /// Copies the body's current clip time onto each part so the parts stay on the body's frame.
    /// Example: body clip at 0.4 seconds puts every active part that has a current clip at 0.4 as
    /// well. The method returns without change when the body is unassigned, its GameObject is
    /// inactive, or it has no current clip. The checks use activeSelf, so a part that is hidden
    /// only through an inactive parent still counts as active.
    /// </summary>
    public void _AsyncAnimation ()
    {
        if (null == m_ThisAnimation || m_ThisAnimation.gameObject.activeSelf == false || m_ThisAnimation.GetCurrentAnimation () == null) {
            return;
        }

        {
            // The array is rebuilt on every call from the current field values, so parts assigned
            // or cleared at runtime are picked up, and null entries are filtered per element
            // below.
            exSpriteAnimation[] materialAnimations = {
                m_Material_00,
                m_Material_01,
                m_Material_02,
                m_Material_03,
                m_Material_04
            };
            // The time is read once before the loop so every part receives the same value.
            float time = m_ThisAnimation.GetCurrentAnimation ().time;
            foreach (exSpriteAnimation anm in materialAnimations) {
                if (null != anm && anm.gameObject.activeSelf == true && anm.GetCurrentAnimation () != null) {
                    anm.GetCurrentAnimation ().time = time;
                }
            }
        }
    }

    /// <summary>
    /// Facilityの親を取得
    /// </summary>
    public ProcessingFacilityManager GetParentFacility ()
    {
        // This is null when the serialized field was never assigned.
        return m_ParentFalicity;
    }

    #endregion
}
