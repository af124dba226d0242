/*
 * Builds the shared, read-only lookup data that every CharacterAnimeManager component reads when
 * it animates a character, all inside the static constructor. It first creates every container,
 * then registers, in order: fixed part colours, a body clip per action (one name, or a front and a
 * back name), part clips per action with a facing, per-frame sound cues, outfit option clips, and
 * accessory placements keyed by body clip name. Each registration helper takes the same kind of
 * data that one table holds, so the order of the groups only matters in that the containers must
 * exist before the first helper runs. Because all of this is static, every component sees the same
 * entries. A failing call stops every registration after it.
 */
using ex2D;
using System.Collections.Generic;
using UnityEngine;

public partial class CharacterAnimeManager : MonoBehaviour
{

    /// <summary>
    /// Type initialiser. The runtime runs it once, before the first use of any static member of
    /// CharacterAnimeManager and before the first instance is created. Every table shared by all
    /// CharacterAnimeManager components is filled here. If any statement throws, such as
    /// Dictionary.Add given a key it already holds, the runtime wraps the error in
    /// TypeInitializationException. Every later use of the type then throws again, so one bad
    /// registration disables the whole class, not just that entry.
    /// </summary>
    static CharacterAnimeManager()
    {
        // All tables and the cache are created first, so they exist before any of the registration
        // calls later in this body.
        anime2names = new Dictionary<CharaAnime, string[]>(CharaAnimeComparer.Default);
        // Keyed by option name with the default string comparer, so 'Apron' matches only that
        // exact ordinal spelling. Each value is a list of pairs rather than a dictionary, so one
        // option can hold entries for many actions. Finding a given action's entry means walking
        // the list, and the list accepts two pairs for the same action where Dictionary.Add would
        // throw. The only option name passed in this constructor is 'Apron', for four actions.
        option2anime = new Dictionary<string, List<KeyValuePair<CharaAnime, string[]>>>();
        // Each action maps to a list, not a single value, because one action drives several parts.
        // Tumble alone receives twelve part calls below: five for Front and seven for Back. A list
        // also accepts the same part more than once for one action. Orihiko, for example,
        // registers two different clips on Head, and the pancake shop registers two on
        // PANCAKESHOP0. Sharing CharaAnimeComparer.Default with the other action-keyed tables
        // means all of them agree on which CharaAnime values are equal.
        anime2toolAnimeDef = new Dictionary<CharaAnime, List<TOOL_ANIME_DEF>>(CharaAnimeComparer.Default);
        // This table gets its own new comparer instance, while the three CharaAnime-keyed tables
        // all share CharaAnimeComparer.Default.
        m_SyncSpecificPartsTable = new Dictionary<SyncSpecificPartKey, string>(new SyncSpecificPartKeyComparer());
        // The field is static, so a single key value is shared by every CharacterAnimeManager
        // component and by every caller that uses it. This constructor only resets it to
        // default(SyncSpecificPartKey). Nothing here fills it in or looks anything up in
        // m_SyncSpecificPartsTable with it.
        s_SearchKey = default(SyncSpecificPartKey);
        // Two levels of lookup: the action, then a frame number, then the effect. The inner table
        // is keyed by frame, so an action holds at most one effect per frame. Chop's three
        // TreeRemove cues need three distinct frames (3, 9 and 15) to coexist. The frame is a
        // plain int, so the type puts no bound on it. The calls at the end use only 0, 3, 6, 9 and
        // 15.
        soundDefTable = new Dictionary<CharaAnime, Dictionary<int, SoundManager.SE>>(CharaAnimeComparer.Default);
        // false is already the default for a bool field, so this only makes the starting value
        // explicit.
        PlayRunningSE = false;
        // Created empty. Because the field is static, every component reads and writes this same
        // dictionary instance. Keys use the default ordinal, case-sensitive string comparer, so
        // two names differing only in case are separate entries. This constructor adds nothing to
        // it.
        s_ChildObjectCache = new Dictionary<string, ChildObjectCache>();
        // The colours go into a local dictionary and are published to fixedColorObjects only after
        // the last Add. Until then the static field keeps its default of null, so it is either
        // null or complete, never half-filled. Dictionary.Add throws ArgumentException on a
        // repeated key, and inside the type initialiser that aborts everything after it.
        Dictionary<string, Color32> dictionary = new Dictionary<string, Color32>();
        // Ten tool and prop entries are opaque white: 255 in every channel, which is 1.0 per
        // channel as a float Color. The keys are the same strings used as part names in the
        // _RegisterToolAnime calls below ('Water', 'pickax', 'kuwa', 'hamme', 'ax', 'smokedFan',
        // 'Torch', 'kumade', 'kine', 'WateringCan'). If a part is renamed there, the key here has
        // to change with it. Keys compare ordinally and case-sensitively, so the 'WATER' part
        // registered for SwimLoop is a different key from 'Water'.
        dictionary.Add("Water", new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue));
        // Two actions drive the 'pickax' part, Pickaxe and PickaxeNoSE, both with the 'pickax'
        // clip. A colour keyed by part name therefore covers both without a separate entry per
        // action.
        dictionary.Add("pickax", new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue));
        // Only Kuwa drives a part named 'kuwa'. The steamer plays a clip called 'kuwa_steamer',
        // but on the STEAMER0 part, and that part name has no entry in this table. These keys are
        // matched against part names, not clip names.
        dictionary.Add("kuwa", new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue));
        // Three actions put clips on the 'hamme' part: Hammer and StarCake_Low_Front_00 with
        // 'hamme', and Facility_JEWELRYSTUDIO with 'jewelry_hammer'. The colour follows the part
        // name, so this one entry applies to all three props whatever clip plays on them.
        dictionary.Add("hamme", new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue));
        dictionary.Add("ax", new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue));
        // Only Smoked drives the 'smokedFan' part. Facility_SMOKING plays the same 'smokedFan'
        // clip on the SMOKING0 part instead, and SMOKING0 has no entry here. The same clip
        // therefore sits on a part with a fixed colour in one action and on a part without one in
        // the other.
        dictionary.Add("smokedFan", new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue));
        // 'Torch' is at once the colour key, the part name and the clip name of the Torch action's
        // prop, registered in the closing block of part calls. Renaming any one of the three
        // breaks its match with the others.
        dictionary.Add("Torch", new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue));
        // Three actions drive the 'kumade' part: Gathering, GatheringFast, and Scooping with its
        // 'Scooping_Poi' clip. One white entry serves all three. StarCake_Low_Front_01 copies
        // Gathering's other parts but not this one.
        dictionary.Add("kumade", new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue));
        // Only the Kine action drives a part named 'kine'. It registers that part alongside its
        // two hand clips, 'kine_HandRight' and 'kine_HandLeft'.
        dictionary.Add("kine", new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue));
        // Four actions drive the WateringCan part: the three watering actions with 'wateringcan',
        // 'wateringcanlong' and 'wateringcanrepeat', and Battledore with 'battledoreBoard'. Since
        // the key is the part name, the same white applies to all four clips.
        dictionary.Add("WateringCan", new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue));
        // Apron is the only entry that is not white. As bytes it is (30, 130, 188, 255). Divided
        // by 255 as a float Color, that is roughly (0.118, 0.510, 0.737, 1.0). 'Apron' is also the
        // option name passed to _RegisterOptionAnime at the end of this constructor, so both
        // spellings must stay identical.
        dictionary.Add("Apron", new Color32(30, 130, 188, byte.MaxValue));
        // Once this runs, the local variable is out of scope, so fixedColorObjects holds the only
        // reference to the eleven entries: ten opaque white and one for Apron.
        fixedColorObjects = dictionary;
        // Body clips, one call per action with one or two clip names. In every two-name call here
        // the second name is the back-facing clip ('waitback', 'backwalk', 'runBack_01',
        // 'SplashEndBack'). Names are used exactly as written, 'waitflont' included. Many actions
        // share a clip, so renaming a clip means updating every action that uses it.
        _RegisterAnime(CharaAnime.Wait, "waitflont", "waitback");
        // Walk and EyeWalk share the back clip 'backwalk'.
        _RegisterAnime(CharaAnime.Walk, "walk", "backwalk");
        // EyeWalk differs from Walk only in its front body clip. Its back clip and all five part
        // clips are exactly Walk's.
        _RegisterAnime(CharaAnime.EyeWalk, "eyewalk", "backwalk");
        // Run's part clips do not share the body clips' '_01' suffix: the hands use 'runFrontHand'
        // and 'runBackHand'. Body and part clip names for this action cannot be derived from one
        // another by a suffix rule. Run is also one of the four actions with an 'Apron' variant.
        _RegisterAnime(CharaAnime.Run, "runFront_01", "runBack_01");
        // The four tumble actions share one layout. Most of their part clips carry the same suffix
        // as the body clip (_00, _01, _02, _Now). Front entries use the Head part and Back entries
        // use HeadBack.
        _RegisterAnime(CharaAnime.Tumble, "tumbleFront_00", "tumbleBack_00");
        _RegisterAnime(CharaAnime.Tumble1, "tumbleFront_01", "tumbleBack_01");
        // Tumble2's back side registers LegMask but no HandMask. Tumble and Tumble1 register both
        // masks on their back side. The four tumble actions are therefore not exact copies of one
        // another with only the suffix changed.
        _RegisterAnime(CharaAnime.Tumble2, "tumbleFront_02", "tumbleBack_02");
        // TumbleNow's back set is HandFrontRight, LegFrontRight, HeadBack, Tail and Water. It has
        // no HandBackLeft and no mask parts, so it has five back entries against seven for Tumble
        // and Tumble1.
        _RegisterAnime(CharaAnime.TumbleNow, "tumbleFront_Now", "tumbleBack_Now");
        // Each sleep phase is its own action with its own clip. SleepingOpenEye further down
        // follows the same pattern.
        _RegisterAnime(CharaAnime.SleepBegin, "sleepBegin_01");
        _RegisterAnime(CharaAnime.SleepEnd, "sleepEnd_01");
        _RegisterAnime(CharaAnime.SleepChairBegin, "sleepChairBegin_01");
        _RegisterAnime(CharaAnime.SleepChairEnd, "sleepChairEnd_01");
        // Sleeping and SleepingOpenEye register only the left hand, the left leg and HandMask. The
        // begin and end phases, in bed and on a chair, register both hands, both legs and the
        // mask, five parts each.
        _RegisterAnime(CharaAnime.Sleeping, "sleeping_01");
        _RegisterAnime(CharaAnime.FarmCare, "farmCare_01");
        // The three watering actions each have their own body clip, hand clips, can clip (on
        // WateringCan) and water clip (on Water, registered further down).
        _RegisterAnime(CharaAnime.Watering, "watering");
        // The can and water clips use the same suffix as the body clip: 'wateringcanlong' goes
        // with 'waterlong', and 'wateringcanrepeat' with 'waterrepeat'. The water clips are
        // registered much later than the can and hand clips, in the closing block of part calls.
        _RegisterAnime(CharaAnime.WateringLong, "wateringlong");
        _RegisterAnime(CharaAnime.WateringRepeat, "wateringrepeat");
        // Pickaxe, PickaxeNoSE and Kuwa all use the 'destroy' body clip.
        _RegisterAnime(CharaAnime.Pickaxe, "destroy");
        // PickaxeNoSE registers the same body clip and the same three part clips as Pickaxe. The
        // only difference in these tables is that Pickaxe gets the RockBreak sound on frame 6 and
        // PickaxeNoSE gets none. Keep the two part lists in step if either changes.
        _RegisterAnime(CharaAnime.PickaxeNoSE, "destroy");
        // Kuwa uses the same body and hand clips as Pickaxe. Its tool is the 'kuwa' part instead
        // of 'pickax', and it has no sound.
        _RegisterAnime(CharaAnime.Kuwa, "destroy");
        // Hammer and HammerNoTool share 'build_02' and the 'buildHand' clip. Only Hammer adds the
        // 'hamme' tool part.
        _RegisterAnime(CharaAnime.Hammer, "build_02");
        // Food's three parts, FoodHand, Food and Rustling, are driven by no other action in this
        // constructor. Changing their clips affects this action alone.
        _RegisterAnime(CharaAnime.Food, "foodbase");
        // Chop drives its own ChopHandRight and ChopHandLeft parts rather than the shared hand
        // parts, plus a HandMask and the 'ax' part. It also carries more sound cues than any other
        // action: three, against one for each of the others that have any.
        _RegisterAnime(CharaAnime.Chop, "chop_02");
        // Three other actions play 'glad_01' as their front body clip: GladMute, GladMute2 and
        // ReflectionGlad. Glad is also one of the four actions with an 'Apron' variant,
        // 'APRON_glad'.
        _RegisterAnime(CharaAnime.Glad, "glad_01");
        // GladMute shares Glad's body clip, its five part clips and its apron variant. No sound is
        // registered for either in this constructor, so these tables hold nothing that tells the
        // two apart.
        _RegisterAnime(CharaAnime.GladMute, "glad_01");
        // Angry and ShortAngry register body clips but no part clips anywhere in this constructor.
        // Their only other entries are the CatTapAngry cues on frame 0.
        _RegisterAnime(CharaAnime.Angry, "angry");
        _RegisterAnime(CharaAnime.ShortAngry, "shortangry");
        _RegisterAnime(CharaAnime.Surprise, "surprise_01");
        // The three jumps animate different numbers of parts. Jump1 has three Front and three Back
        // entries, Jump2 has five Front and three Back, and Jump3 has two of each. Jump3 never
        // touches HandBackLeft.
        _RegisterAnime(CharaAnime.Jump1, "jumpFront01", "jumpBack01");
        _RegisterAnime(CharaAnime.Jump2, "jumpFront02", "jumpBack02");
        _RegisterAnime(CharaAnime.Jump3, "jumpFront03", "jumpBack03");
        // Sit, Sitdown and Situp are front-only. Sit2, Sitdown2 and Situp2 below reuse the same
        // front clips and add back-facing ones.
        _RegisterAnime(CharaAnime.Sit, "sit");
        // Sitdown registers three parts as Both: HandMask, HandFrontRight and LegFrontRight. Situp
        // and Sit register only the hand and the leg, with no mask.
        _RegisterAnime(CharaAnime.Sitdown, "sitdown");
        _RegisterAnime(CharaAnime.Situp, "situp");
        // Dive has the fullest two-facing set: five Front parts and seven Back parts. Its HandMask
        // and LegMask entries exist only on the Back side.
        _RegisterAnime(CharaAnime.Dive, "diveFront", "diveBack");
        // Four actions play 'smoked': Smoked, TontonBack, Facility_SMOKING and
        // StarCake_Low_Back_00. All four give HandFrontRight 'smokedHandFront' and Tail
        // 'smokedTail'. They differ only in the fan: Smoked puts it on 'smokedFan',
        // Facility_SMOKING puts it on SMOKING0, and the other two have none.
        _RegisterAnime(CharaAnime.Smoked, "smoked");
        // FishingWait's body clip is 'FishingWait2'. Its only part entry reuses the front-wait
        // hand clip.
        _RegisterAnime(CharaAnime.FishingStart, "FishingStart");
        _RegisterAnime(CharaAnime.FishingWait, "FishingWait2");
        // Fishing, FishingFailed, FishingCatch, FishingCatch2 and FishingCatching each put an
        // '_HandL' clip on FishingHand and an '_HandR' clip on FishingHandR. FishingSuccess and
        // FishingSuccessWait register a single '_Hand' clip, on FishingHand only.
        _RegisterAnime(CharaAnime.Fishing, "Fishing");
        _RegisterAnime(CharaAnime.Crouch, "crouch");
        _RegisterAnime(CharaAnime.SleepingOpenEye, "sleepingOpenEye_01");
        _RegisterAnime(CharaAnime.FishingFailed, "FishingFailed");
        _RegisterAnime(CharaAnime.FishingSuccess, "FishingSuccess");
        _RegisterAnime(CharaAnime.FishingSuccessWait, "FishingSuccessWait");
        _RegisterAnime(CharaAnime.FishingCatch, "FishingCatch");
        _RegisterAnime(CharaAnime.FishingCatch2, "FishingCatch2");
        _RegisterAnime(CharaAnime.FishingCatching, "FishingCatching");
        // Drum and DrumNoTool share 'drum_body' and both hand clips. Only Drum adds the BachiLeft
        // and BachiRight parts.
        _RegisterAnime(CharaAnime.Drum, "drum_body");
        _RegisterAnime(CharaAnime.DrumNoTool, "drum_body");
        _RegisterAnime(CharaAnime.DrumSet_HH, "drumset_hh_body");
        _RegisterAnime(CharaAnime.DrumSet_HHSN, "drumset_hhsn_body");
        _RegisterAnime(CharaAnime.DrumSet_Move, "drumset_move_body");
        _RegisterAnime(CharaAnime.DrumSet_Fill, "drumset_Fill_body");
        _RegisterAnime(CharaAnime.DrumSet_Flam, "drumset_Flam_body");
        _RegisterAnime(CharaAnime.DrumSet_Pause, "drumset_Pause_body");
        _RegisterAnime(CharaAnime.RepairRod, "repair");
        _RegisterAnime(CharaAnime.FishWait, "fishWait");
        // Heartbroken has only the front wait clip and registers the front-wait hand clips as
        // Both. Heartbroken2, below, carries both facings.
        _RegisterAnime(CharaAnime.Heartbroken, "waitflont");
        // HalfSitting's front side animates the right hand and leg. Its back side animates only
        // the Tail ('halfSittingBackShippo'), which ReflectionHalfSittingBack also uses.
        _RegisterAnime(CharaAnime.HalfSitting, "halfSittingFront", "halfSittingBack");
        // Turn and FastTurn each animate only HandFrontRight, with 'turn_HandFront' and
        // 'turn_fast_HandFront'. Their body clips are 'turn' and 'turn_fast'.
        _RegisterAnime(CharaAnime.Turn, "turn");
        // Sit2's Front entries match Sit's hand and leg clips. Its Back entries add hand, leg,
        // tail and mask clips taken from 'sitback'.
        _RegisterAnime(CharaAnime.Sit2, "sit", "sitback");
        // Sitdown2's Front entries reuse Sitdown's hand and leg clips but not Sitdown's HandMask.
        // Its Back side adds a mask, a tail, and back hand and leg clips from the 'sitdownback'
        // set.
        _RegisterAnime(CharaAnime.Sitdown2, "sitdown", "sitdownback");
        _RegisterAnime(CharaAnime.Situp2, "situp", "situpback");
        // GladMute2's Front entries are Glad's five part clips, here registered as Front rather
        // than Both. Its Back side uses the 'glad_back' set for both hands, the mask and the tail,
        // and animates no legs.
        _RegisterAnime(CharaAnime.GladMute2, "glad_01", "glad_back_01");
        _RegisterAnime(CharaAnime.Gathering, "gathering");
        // GatheringFast registers only the kumade and the right hand, each with a '_fast' clip and
        // each once per facing. It has no HandMask or leg entries, unlike Gathering.
        _RegisterAnime(CharaAnime.GatheringFast, "gathering_fast");
        _RegisterAnime(CharaAnime.HammerNoTool, "build_02");
        // HeartbrokenWalk repeats Walk's registrations in full: both body clips and all five part
        // clips with the same facings.
        _RegisterAnime(CharaAnime.HeartbrokenWalk, "walk", "backwalk");
        // Kine moves both front hands, with 'kine_HandRight' on HandFrontRight and 'kine_HandLeft'
        // on HandFrontLeft, together with the 'kine' prop part, which has a fixed white colour.
        _RegisterAnime(CharaAnime.Kine, "kine");
        // The action named Kone plays the 'pickupAndPut' body clip with its own 'koneHandFront'
        // and 'koneTail' clips. StarCake_Low_Back_01 reuses that body clip and both part clips.
        _RegisterAnime(CharaAnime.Kone, "pickupAndPut");
        // FastDrumNoTool is DrumNoTool with '_fast' clips throughout. The body is
        // 'drum_body_fast', and the same two parts, HandFrontLeft and HandBackRight, get
        // 'drum_leftHand_fast' and 'drum_rightHand_fast'. No fast action carries the BachiLeft or
        // BachiRight parts.
        _RegisterAnime(CharaAnime.FastDrumNoTool, "drum_body_fast");
        _RegisterAnime(CharaAnime.FastTurn, "turn_fast");
        _RegisterAnime(CharaAnime.Touch, "touch");
        // Dance and FastDance put the '..._handback' clip on HandFrontLeft and the '..._handfront'
        // clip on HandFrontRight. Hula and BrideBow pair clips and parts the same way, so a clip
        // with 'Back' in its name does not imply a part with 'Back' in its name.
        _RegisterAnime(CharaAnime.Dance, "dance");
        _RegisterAnime(CharaAnime.FastDance, "dance_fast");
        _RegisterAnime(CharaAnime.Sing, "sing");
        _RegisterAnime(CharaAnime.Piano, "piano");
        _RegisterAnime(CharaAnime.SitShakeBack, "SitShakeBack");
        // Heartbroken2 registers exactly what Wait registers: both wait clips, the front hand and
        // mask clips under Front, and the back hand, mask and tail clips under Back.
        _RegisterAnime(CharaAnime.Heartbroken2, "waitflont", "waitback");
        // SurpriseMute matches Surprise in body clip and in its three part clips. Only Surprise
        // has a sound entry (CatTap on frame 0), so the sound table is what separates them.
        _RegisterAnime(CharaAnime.SurpriseMute, "surprise_01");
        _RegisterAnime(CharaAnime.SitFront, "sit_front");
        _RegisterAnime(CharaAnime.SitBack, "sit_back");
        // SitSide animates four parts: HandFrontRight, LegFrontRight, LegBackLeft and Tail.
        // SitSide_ShakeHand drives the same four parts with the '_shake' version of each clip.
        _RegisterAnime(CharaAnime.SitSide, "sit_side");
        // Sit3 combines SitFront and SitBack. Its front body clip and Front part entries are
        // SitFront's, and its back body clip and Back entries are SitBack's.
        _RegisterAnime(CharaAnime.Sit3, "sit_front", "sit_back");
        _RegisterAnime(CharaAnime.HalloweenPan, "facility00body");
        _RegisterAnime(CharaAnime.SitSide_ShakeHand, "sit_side_shake_hand");
        // The WithoutTail variants register the same clips as SitSide and SitSide_ShakeHand, minus
        // the Tail entry.
        _RegisterAnime(CharaAnime.SitSide_WithoutTail, "sit_side");
        _RegisterAnime(CharaAnime.SitSide_ShakeHandWithoutTail, "sit_side_shake_hand");
        // Tamaire drives its own TamaireTama part together with LegFrontRight, HandMask and both
        // front hands. The clip on HandFrontLeft ends in '_tel' and the one on HandFrontRight ends
        // in '_ter', the same suffixes the tea and eat actions use for the same two parts.
        _RegisterAnime(CharaAnime.Tamaire, "tamaire_body");
        // GladPose moves the same five parts as Glad: HandBackLeft, HandFrontRight, HandMask,
        // LegBackLeft and LegFrontRight. All five use 'glad_pose_' clips and are registered as
        // Both.
        _RegisterAnime(CharaAnime.GladPose, "glad_pose");
        // SwingDownArms and KeepSwingUpArms share one layout. Each has three Front parts
        // (HandBackLeft, HandFrontRight and HandMask) and four Back parts, the same three plus
        // Tail.
        _RegisterAnime(CharaAnime.SwingDownArms, "swingDownArmFront", "swingDownArmBack");
        _RegisterAnime(CharaAnime.KeepSwingUpArms, "KeepSwingUpArmsFront", "KeepSwingUpArmsBack");
        // Of the three tea-pour phases, Begin and End each register a HandMask clip. Middle
        // registers only the two hands.
        _RegisterAnime(CharaAnime.TeaPourBegin, "tea_pour_body_begin");
        _RegisterAnime(CharaAnime.TeaPourMiddle, "tea_pour_body_middle");
        _RegisterAnime(CharaAnime.TeaPourEnd, "tea_pour_body_end");
        // SigPose moves two hands and a mask, while SigPoseReserve moves the same two hands with
        // no mask. ReflectionSigPose and ReflectionSigPoseReserve copy these entries clip for
        // clip.
        _RegisterAnime(CharaAnime.SigPose, "sig_pose");
        _RegisterAnime(CharaAnime.SigPoseReserve, "sig_pose_reserve");
        // SitShake plays the 'tea_shake' body, hand and mask clips. It shares no clip with
        // SitShakeBack, which has its own 'SitShakeBack' body, hand and tail clips.
        _RegisterAnime(CharaAnime.SitShake, "tea_shake_body");
        // Paint, PaintNonBlush and HotWaterItaBack all use 'paint_back'. Paint adds the PaintBrush
        // part, and HotWaterItaBack carries ITABack in its place.
        _RegisterAnime(CharaAnime.Paint, "paint_back");
        // Only the front eat phases register part clips. The back phases (EatBackBegin to
        // EatBackEnd) have body clips only.
        _RegisterAnime(CharaAnime.EatBegin, "eat_body_front_begin");
        _RegisterAnime(CharaAnime.EatMiddle, "eat_body_front_middle");
        // EatEnd and EatWait each register only the right hand and HandMask. EatBegin and
        // EatMiddle also move HandFrontLeft.
        _RegisterAnime(CharaAnime.EatEnd, "eat_body_front_end");
        _RegisterAnime(CharaAnime.EatWait, "eat_body_front_wait");
        _RegisterAnime(CharaAnime.EatBackBegin, "eat_body_back_begin");
        _RegisterAnime(CharaAnime.EatBackMiddle, "eat_body_back_middle");
        _RegisterAnime(CharaAnime.EatBackEnd, "eat_body_back_end");
        // CustomerEatMiddle follows EatMiddle's three parts with 'customer_' clips. It also adds a
        // FacilityFood1 part whose clip has the same name.
        _RegisterAnime(CharaAnime.CustomerEatMiddle, "customer_eat_body_front_middle");
        // BackFlip has a body clip only. No part clip, sound cue or option variant is registered
        // for it in this constructor.
        _RegisterAnime(CharaAnime.BackFlip, "backflip");
        _RegisterAnime(CharaAnime.ShopStop, "shopstop");
        // EatFood and EatFoodWait share the 'bbqbaseNonLoop' body. They differ in the hand clip,
        // and only EatFood also animates the Head.
        _RegisterAnime(CharaAnime.EatFood, "bbqbaseNonLoop");
        _RegisterAnime(CharaAnime.EatFoodWait, "bbqbaseNonLoop");
        _RegisterAnime(CharaAnime.Ride, "ride");
        // RingBell plays 'joya'. The three swing actions play 'joyaBegin', 'joya_pre' and
        // 'joya_performance'. Of the four, only SwingWoodenHammerBegin registers no clip on
        // HandLeftBack.
        _RegisterAnime(CharaAnime.RingBell, "joya");
        // Lay registers four Front parts and five Back parts. Its head goes on Head when facing
        // front and on HeadBack when facing back.
        _RegisterAnime(CharaAnime.Lay, "lay", "layBack");
        _RegisterAnime(CharaAnime.SwingWoodenHammerBegin, "joyaBegin");
        _RegisterAnime(CharaAnime.SwingWoodenHammer, "joya_pre");
        _RegisterAnime(CharaAnime.SwingWoodenHammerAct, "joya_performance");
        // Rickshaw and Standby_Rickshaw register the same three parts as Both: HandFrontRight,
        // LegFrontRight and HandMask. Each uses its own clip names.
        _RegisterAnime(CharaAnime.Rickshaw, "rickshaw_anim");
        _RegisterAnime(CharaAnime.Standby_Rickshaw, "standby_rickshaw");
        // LieProne registers four entries, all under Front, including a Head clip. Nothing is
        // registered for its Back facing.
        _RegisterAnime(CharaAnime.LieProne, "lieprone");
        // Pickup and Put each drive HandFrontRight and Tail. StarCake_Back_03 reuses Put's body
        // clip and both of its part clips.
        _RegisterAnime(CharaAnime.Pickup, "pickup");
        _RegisterAnime(CharaAnime.Put, "put");
        // SkiTurnLeft and SkiTurnRight register the same body clip and the same five part clips,
        // all of them the 'LeftTurn' ones. Nothing in these tables distinguishes the two
        // directions.
        _RegisterAnime(CharaAnime.SkiTurnLeft, "ski_turn");
        _RegisterAnime(CharaAnime.SkiTurnRight, "ski_turn");
        // SkiJump drives the same five ski parts with '...Jump' clips, except SkiBoot, which gets
        // 'skiBootJumpTurn'.
        _RegisterAnime(CharaAnime.SkiJump, "SkiJump");
        // CrawlFront and CrawlBack are separate actions, each with a single body clip. Both
        // animate HandFrontRight and LegFrontRight. CrawlFront also moves Head, and CrawlBack
        // moves Tail.
        _RegisterAnime(CharaAnime.CrawlFront, "crawlFront");
        _RegisterAnime(CharaAnime.CrawlBack, "crawlBack");
        // SkiLeft and SkiRight are likewise identical here: 'ski_left' for the body and the same
        // five part clips each.
        _RegisterAnime(CharaAnime.SkiLeft, "ski_left");
        _RegisterAnime(CharaAnime.SkiRight, "ski_left");
        // RopeClimbing uses back-named limb parts only, HandBackRight and LegBackRight, together
        // with Body and Tail.
        _RegisterAnime(CharaAnime.RopeClimbing, "ropeClimbing");
        _RegisterAnime(CharaAnime.TruckThrow, "truck_Base");
        _RegisterAnime(CharaAnime.TruckBegin, "truck_Base_Begin");
        _RegisterAnime(CharaAnime.TruckEnd, "truck_Base_End");
        // The JumpWithScoop actions reuse the body clips of Jump1 to Jump3, front and back. None
        // of Jump's hand, mask or tail clips are registered for them; their only part entry is
        // TruckScoop.
        _RegisterAnime(CharaAnime.JumpWithScoop1, "jumpFront01", "jumpBack01");
        _RegisterAnime(CharaAnime.JumpWithScoop2, "jumpFront02", "jumpBack02");
        _RegisterAnime(CharaAnime.JumpWithScoop3, "jumpFront03", "jumpBack03");
        // Each Reflection action has a single body clip, with front and back as separate actions.
        // Their part clips are registered as Both, and each also drives a 'Reflection' part
        // further down.
        _RegisterAnime(CharaAnime.ReflectionWaitFront, "waitflont");
        _RegisterAnime(CharaAnime.ReflectionWaitBack, "waitback");
        _RegisterAnime(CharaAnime.ReflectionWalkFront, "walk");
        _RegisterAnime(CharaAnime.ReflectionWalkBack, "backwalk");
        _RegisterAnime(CharaAnime.ReflectionGlad, "glad_01");
        _RegisterAnime(CharaAnime.ReflectionCrouch, "crouch");
        _RegisterAnime(CharaAnime.ReflectionSleepBegin, "sleepBegin_01");
        _RegisterAnime(CharaAnime.ReflectionSleepEnd, "sleepEnd_01");
        _RegisterAnime(CharaAnime.ReflectionSleeping, "sleeping_01");
        _RegisterAnime(CharaAnime.ReflectionSigPose, "sig_pose");
        _RegisterAnime(CharaAnime.ReflectionSigPoseReserve, "sig_pose_reserve");
        _RegisterAnime(CharaAnime.ReflectionJumpFront1, "jumpFront01");
        _RegisterAnime(CharaAnime.ReflectionJumpBack1, "jumpBack01");
        _RegisterAnime(CharaAnime.ReflectionJumpFront2, "jumpFront02");
        _RegisterAnime(CharaAnime.ReflectionJumpBack2, "jumpBack02");
        _RegisterAnime(CharaAnime.ReflectionJumpFront3, "jumpFront03");
        _RegisterAnime(CharaAnime.ReflectionJumpBack3, "jumpBack03");
        _RegisterAnime(CharaAnime.ReflectionHalfSittingBack, "halfSittingBack");
        _RegisterAnime(CharaAnime.RopeHangOnFront, "ropeHangOnFront");
        _RegisterAnime(CharaAnime.RopeHangOnBack, "ropeHangOnBack");
        // SitWithFloat registers everything Sit2 registers, plus a HandTool part
        // ('POOLSTREAM_float') under Both.
        _RegisterAnime(CharaAnime.SitWithFloat, "sit", "sitback");
        // The back-facing body clip and all back part clips come from the 'SplashEndBack' set. The
        // front side uses the 'SitWithBall_Front' clips.
        _RegisterAnime(CharaAnime.SitWithBall, "SitWithBall_Front_body", "SplashEndBack");
        // Both hand-firework phases register body clips only. No part clip or sound is registered
        // for either.
        _RegisterAnime(CharaAnime.HandFireWork_PrePare, "handfirework_prepare");
        _RegisterAnime(CharaAnime.HandFireWork_Active, "handfirework_active");
        // Torch borrows the 'watering' body clip and the watering hand and mask clips. In place of
        // the can and water it carries a 'Torch' part.
        _RegisterAnime(CharaAnime.Torch, "watering");
        // TontonBack uses the 'smoked' body with Smoked's hand and tail clips but no smokedFan
        // part. StarCake_Low_Back_00 registers the same set.
        _RegisterAnime(CharaAnime.TontonBack, "smoked");
        // Trumpet uses 'cookingbase' with the kitchen's two hand clips and none of the KITCHEN
        // prop parts.
        _RegisterAnime(CharaAnime.Trumpet, "cookingbase");
        // The sumo referee actions drive the BBQGRILL0 and BBQGRILL2 parts with their own hand and
        // fan clips, plus a HandMask.
        _RegisterAnime(CharaAnime.SumouReferee, "SumoRefereeBody");
        _RegisterAnime(CharaAnime.SumouRefereeFast, "SumoRefereeFastBody");
        // HotWaterItaFront uses the bread-factory body and hand clips, plus its own ITAFront part.
        _RegisterAnime(CharaAnime.HotWaterItaFront, "breadfactory_nyan");
        _RegisterAnime(CharaAnime.HotWaterItaBack, "paint_back");
        // Funassyi actions register body clips only, except the four Drarivan ones, which add hand,
        // leg or head part clips.
        _RegisterAnime(CharaAnime.FunassyiWaitFront, "FunassyiWaitFront");
        // Each '_Turn' action in this group plays a clip named after the action with the
        // underscore removed. FunassyiWaitFront_Turn, for example, plays 'FunassyiWaitFrontTurn'.
        // Clip names therefore cannot be taken from enum names verbatim.
        _RegisterAnime(CharaAnime.FunassyiWaitFront_Turn, "FunassyiWaitFrontTurn");
        _RegisterAnime(CharaAnime.FunassyiWaitBack, "FunassyiWaitBack");
        _RegisterAnime(CharaAnime.FunassyiWaitBack_Turn, "FunassyiWaitBackTurn");
        _RegisterAnime(CharaAnime.FunassyiWalkFront, "FunassyiWalkFront");
        _RegisterAnime(CharaAnime.FunassyiWalkFront_Turn, "FunassyiWalkFrontTurn");
        _RegisterAnime(CharaAnime.FunassyiWalkBack, "FunassyiWalkBack");
        _RegisterAnime(CharaAnime.FunassyiWalkBack_Turn, "FunassyiWalkBackTurn");
        _RegisterAnime(CharaAnime.FunassyiRunFront, "FunassyiRunFront");
        _RegisterAnime(CharaAnime.FunassyiRunFront_Turn, "FunassyiRunFrontTurn");
        _RegisterAnime(CharaAnime.FunassyiRunBack, "FunassyiRunBack");
        _RegisterAnime(CharaAnime.FunassyiRunBack_Turn, "FunassyiRunBackTurn");
        _RegisterAnime(CharaAnime.FunassyiJump, "FunassyiJump");
        _RegisterAnime(CharaAnime.FunassyiJump_Turn, "FunassyiJumpTurn");
        _RegisterAnime(CharaAnime.FunassyiPose, "FunassyiPose");
        _RegisterAnime(CharaAnime.FunassyiPose_Turn, "FunassyiPoseTurn");
        _RegisterAnime(CharaAnime.FunassyiHeadBanging, "FunassyiHeadBanging");
        _RegisterAnime(CharaAnime.FunassyiHeadBanging_Turn, "FunassyiHeadBangingTurn");
        _RegisterAnime(CharaAnime.FunassyiJumpDrarivan, "FunassyiJumpDrarivan");
        _RegisterAnime(CharaAnime.FunassyiPoseDrarivan, "FunassyiPoseDrarivan");
        _RegisterAnime(CharaAnime.FunassyiHeadBangingDrarivan, "FunassyiHeadBangingDrarivan");
        _RegisterAnime(CharaAnime.FunassyiJumpDrarivanSequence, "FunassyiJumpDrarivanSequence");
        // The Rascal actions have body clips only and no part entries.
        _RegisterAnime(CharaAnime.Rascal_Glad, "RascalGladfront", "RascalGladback");
        _RegisterAnime(CharaAnime.Rascal_Jump, "RascalJumpfront", "RascalJumpback");
        _RegisterAnime(CharaAnime.Rascal_Sitdown, "RascalSitFront");
        _RegisterAnime(CharaAnime.Rascal_Situp, "RascalSitup");
        _RegisterAnime(CharaAnime.Rascal_Wait, "RascalWaitfront", "RascalWaitback");
        _RegisterAnime(CharaAnime.Rascal_Walk, "RascalWalkfront", "RascalWalkback");
        _RegisterAnime(CharaAnime.BrideBow, "BrideBow");
        _RegisterAnime(CharaAnime.CatPlay, "catPlay");
        _RegisterAnime(CharaAnime.RainCoat, "raincort");
        // Orihiko registers two different clips on Head, 'orihikoKira' and 'orihikoStar'. Its
        // '...HandBack' clip goes on HandFrontRight and its '...HandFront' clip on HandFrontLeft.
        _RegisterAnime(CharaAnime.Orihiko, "orihiko");
        // The body clips here are 'Gachamuku', 'Cossack' and 'Handclap', not prefixed with the
        // action name. GachaMukCossack is the only one of the three with a single hand part,
        // HandFrontLeft.
        _RegisterAnime(CharaAnime.GachaMukPose, "Gachamuku");
        _RegisterAnime(CharaAnime.GachaMukCossack, "Cossack");
        _RegisterAnime(CharaAnime.GachaMukHandclap, "Handclap");
        _RegisterAnime(CharaAnime.Balloon, "balloonCat");
        // HipDance animates four parts, one of each kind: HandFrontLeft, Head, LegFrontLeft and
        // Tail.
        _RegisterAnime(CharaAnime.HipDance, "HipDance");
        // The three swim phases each animate an arm, the head and a leg part. SwimLoop drops the
        // leg and adds the 'WATER' part instead.
        _RegisterAnime(CharaAnime.SwimStart, "SwimStart");
        _RegisterAnime(CharaAnime.SwimLoop, "SwimLoop");
        _RegisterAnime(CharaAnime.SwimEnd, "SwimEnd");
        _RegisterAnime(CharaAnime.LegSwing, "LegSwing");
        _RegisterAnime(CharaAnime.Splash, "Splash");
        _RegisterAnime(CharaAnime.SplashScared, "SplashScared");
        _RegisterAnime(CharaAnime.SplashEnd, "SplashEnd");
        // The splash actions form two families: Splash, SplashBegin and SplashMiddle, and their
        // three Scared counterparts. Each gives a hand, the head, a leg and SPLASH_BAR. SplashEnd
        // alone has no head clip and adds HandMask and Tail.
        _RegisterAnime(CharaAnime.SplashBegin, "SplashBegin");
        _RegisterAnime(CharaAnime.SplashMiddle, "SplashMiddle");
        _RegisterAnime(CharaAnime.SplashScaredBegin, "SplashScaredBegin");
        _RegisterAnime(CharaAnime.SplashScaredMiddle, "SplashScaredMiddle");
        _RegisterAnime(CharaAnime.Hula, "Hula");
        // Every roller-coaster phase registers a different subset of parts. Begin has a hand and
        // the right leg, Middle only both legs, and End a hand, the right leg and Tail. All three
        // Scared phases also animate Head.
        _RegisterAnime(CharaAnime.RollerCoasterBegin, "RollerCoasterBegin");
        _RegisterAnime(CharaAnime.RollerCoasterMiddle, "RollerCoasterMiddle");
        _RegisterAnime(CharaAnime.RollerCoasterEnd, "RollerCoasterEnd");
        _RegisterAnime(CharaAnime.RollerCoasterScaredBegin, "RollerCoasterScaredBegin");
        _RegisterAnime(CharaAnime.RollerCoasterScaredMiddle, "RollerCoasterScaredMiddle");
        _RegisterAnime(CharaAnime.RollerCoasterScaredEnd, "RollerCoasterScaredEnd");
        // YukataGoldFish and YukataFireWork share the 'YukataA' body. Their part entries differ
        // only in the YUKATA_FAN_PIC clip, 'YukataFanPicA' against 'YukataFanPicB'.
        _RegisterAnime(CharaAnime.YukataGoldFish, "YukataA");
        _RegisterAnime(CharaAnime.YukataFireWork, "YukataA");
        // Lottery's three part clips, on the right hand, right leg and Tail, are reused unchanged
        // by GiveBamboo. GiveBamboo adds a 'Bamboograss' part to them.
        _RegisterAnime(CharaAnime.Lottery, "Lottery");
        // Mikoshi, MikoshiBegin and MikoshiEnd each drive only HandFrontRight and LegFrontRight.
        // Begin uses the '...Pre' clips and End uses the '...PreEnd' ones.
        _RegisterAnime(CharaAnime.Mikoshi, "Mikoshi");
        // Scooping puts its 'Scooping_Poi' clip on the 'kumade' part, the same part name the
        // gathering actions use. That part name also has an entry in fixedColorObjects.
        _RegisterAnime(CharaAnime.Scooping, "Scooping");
        _RegisterAnime(CharaAnime.MikoshiBegin, "MikoshiBegin");
        _RegisterAnime(CharaAnime.MikoshiEnd, "MikoshiEnd");
        // DestroyNoTool moves HandFrontRight and HandFrontLeft with its own clips. It does not use
        // the DestroyHandRight and DestroyHandLeft parts that Pickaxe and Kuwa use.
        _RegisterAnime(CharaAnime.DestroyNoTool, "DestroyNoTool");
        // Witch's extra prop is the WITCH_OPTION part, registered through _RegisterToolAnime. It
        // is a part name, separate from the option names passed to _RegisterOptionAnime, of which
        // only 'Apron' appears here.
        _RegisterAnime(CharaAnime.Witch, "Witch");
        // BBQPotate matches Facility_BBQGRILL in body clip and in every part except BBQGRILL2,
        // which plays 'bbqpotate' instead of 'bbqbq'.
        _RegisterAnime(CharaAnime.BBQPotate, "bbqbase");
        // CycleMove drives BlenderLegRight and HandFrontLeft with the blender's 'mixerFoot' and
        // 'mixerHandFront' clips.
        _RegisterAnime(CharaAnime.CycleBegin, "CycleBegin");
        _RegisterAnime(CharaAnime.CycleMove, "CycleMove");
        _RegisterAnime(CharaAnime.JumpThrough, "JumpThrough");
        // PaintNonBlush registers Paint's hand and tail clips, 'paint_back_hand' and
        // 'paint_back_tail'. It registers neither the PaintBrush nor the PaintHand part.
        _RegisterAnime(CharaAnime.PaintNonBlush, "paint_back");
        _RegisterAnime(CharaAnime.Battledore, "battledore");
        // StrikeWithHammer drives its own 'Dharma_Hammer' part, not 'hamme'. That part name has no
        // entry in fixedColorObjects.
        _RegisterAnime(CharaAnime.StrikeWithHammer, "strikeWithHammer");
        _RegisterAnime(CharaAnime.PairDance, "PairDance");
        _RegisterAnime(CharaAnime.GiveBamboo, "Bamboo");
        // GiveBambooWait is the Wait set again, plus a BamboograssWait part under Both.
        _RegisterAnime(CharaAnime.GiveBambooWait, "waitflont", "waitback");
        // HalfSittingStrokeBack plays 'smokedNoLoop' with the non-looping hand and tail clips,
        // 'smokedHandFrontNoLoop' and 'smokedTailNoLoop'. StarCake_Low_Back_02 registers exactly
        // the same three clips.
        _RegisterAnime(CharaAnime.HalfSittingStrokeBack, "smokedNoLoop");
        // Each StarCake action reuses another action's body clip and most of that action's part
        // clips, usually without the prop part. For example, StarCake_Back_00 is the bakery
        // without BAKERY0, and StarCake_Front_00 is Battledore without the board.
        // StarCake_Low_Front_00 keeps the 'hamme' part.
        _RegisterAnime(CharaAnime.StarCake_Front_00, "battledore");
        _RegisterAnime(CharaAnime.StarCake_Front_01, "watering");
        // StarCake_Front_02 plays the bread-factory hand clips on HandFrontRight and
        // HandFrontLeft, as HotWaterItaFront does. The scoop factory plays the same clips on
        // SCOOPFACTORY0 and SCOOPFACTORY1 instead.
        _RegisterAnime(CharaAnime.StarCake_Front_02, "breadfactory_nyan");
        _RegisterAnime(CharaAnime.StarCake_Back_01, "lure");
        _RegisterAnime(CharaAnime.StarCake_Back_02, "touch");
        _RegisterAnime(CharaAnime.StarCake_Back_03, "put");
        _RegisterAnime(CharaAnime.StarCake_Front_03, "CandyMakerBase");
        _RegisterAnime(CharaAnime.StarCake_Back_00, "bekary");
        // StarCake_Front_05 keeps the ice-cream maker's ICECREAMMAKER1 hand clip and its mask, but
        // has no ICECREAMMAKER0 'bowl' entry.
        _RegisterAnime(CharaAnime.StarCake_Front_05, "ice");
        _RegisterAnime(CharaAnime.StarCake_Low_Front_00, "build_02");
        // StarCake_Low_Front_01 copies Gathering's per-facing hand, leg and mask entries, each
        // registered once under Front and once under Back. It has no kumade entry.
        _RegisterAnime(CharaAnime.StarCake_Low_Front_01, "gathering");
        // StarCake_Low_Front_02 keeps the smoothie's SMOOTHIE0, SMOOTHIE1 and leg clips. It has no
        // SMOOTHIE2 entry.
        _RegisterAnime(CharaAnime.StarCake_Low_Front_02, "smoothie");
        _RegisterAnime(CharaAnime.StarCake_Low_Back_00, "smoked");
        _RegisterAnime(CharaAnime.StarCake_Low_Back_01, "pickupAndPut");
        _RegisterAnime(CharaAnime.StarCake_Low_Back_02, "smokedNoLoop");
        // The four hammer-throw actions each drive HandFrontLeft with a 'Hand_Both' clip and
        // HandTool with a hammer clip. The fast ones append '_Fast' to the body clip and to both
        // part clips.
        _RegisterAnime(CharaAnime.HammerThrow_Front_Turn, "HammerThrow_Front_Turn");
        _RegisterAnime(CharaAnime.HammerThrow_Front_Turn_Fast, "HammerThrow_Front_Turn_Fast");
        _RegisterAnime(CharaAnime.HammerThrow_Back_Turn, "HammerThrow_Back_Turn");
        _RegisterAnime(CharaAnime.HammerThrow_Back_Turn_Fast, "HammerThrow_Back_Turn_Fast");
        _RegisterAnime(CharaAnime.ToyWorkShopFront, "ToyWorkShopFront");
        // BambooBack_NoTool shares GiveBamboo's 'Bamboo' body clip and registers no part clips at
        // all in this constructor.
        _RegisterAnime(CharaAnime.BambooBack_NoTool, "Bamboo");
        // Facility body clips. Several are shared: 'facility00body' with HalloweenPan, 'ice' with
        // the cake oven, 'breadfactory_nyan' with the scoop factory, 'cookingbase' with the
        // mushroom shop and 'oden' with the gelato shop.
        _RegisterAnime(CharaAnime.Facility_BAKERY, "bekary");
        // Facility_DAIRY and HalloweenPan register identical body and hand clips. The spatula clip
        // sits on DAIRY1 for one and on HALLOWEENPANROD for the other.
        _RegisterAnime(CharaAnime.Facility_DAIRY, "facility00body");
        // FRYER and FRYERStart both drive FRYER0, with 'flyerNet' and 'flyerNetStart'. The running
        // phase adds both front hands, and the start phase only HandFrontLeft.
        _RegisterAnime(CharaAnime.Facility_FRYER, "flyer");
        _RegisterAnime(CharaAnime.Facility_FRYERStart, "flyerStart");
        _RegisterAnime(CharaAnime.Facility_SMOKING, "smoked");
        // The grill's first group of calls drives HandFrontLeft with 'grillhand', HandMask, and
        // GRILL0. GRILL1 also gets 'grillhand', but only in the closing block.
        _RegisterAnime(CharaAnime.Facility_GRILL, "grill");
        // The blender plays 'mixerFoot' on two parts, BlenderLegRight and BLENDER0, and
        // 'mixerPedal' on BLENDER1. CycleMove reuses the BlenderLegRight and hand clips.
        _RegisterAnime(CharaAnime.Facility_BLENDER, "mixer");
        _RegisterAnime(CharaAnime.Facility_POT, "stewpan");
        _RegisterAnime(CharaAnime.Facility_ICECREAMMAKER, "ice");
        _RegisterAnime(CharaAnime.Facility_ICECREAMMAKERStart, "iceStart");
        _RegisterAnime(CharaAnime.Facility_KITCHEN, "cookingbase");
        // The cake oven reuses the ice-cream maker's clips ('ice', 'bowl', 'icehand') under
        // CAKEOVEN0 and CAKEOVEN1 part names.
        _RegisterAnime(CharaAnime.Facility_CAKEOVEN, "ice");
        _RegisterAnime(CharaAnime.Facility_CAKEOVENStart, "iceStart");
        // The tofu factory uses a dedicated TofuHandLeft part for its left hand but the ordinary
        // HandFrontRight for its right, plus LegFrontLeft and TOFUFACTORY0.
        _RegisterAnime(CharaAnime.Facility_TOFUFACTORY, "tofu_main");
        // The steamer's body clip is 'destroy_steamer'. It drives four indexed prop parts,
        // STEAMER0 to STEAMER3, plus both front hands.
        _RegisterAnime(CharaAnime.Facility_STEAMER, "destroy_steamer");
        // The hamburger shop drives three indexed parts, HAMBURGERSHOP0 to HAMBURGERSHOP2, and
        // HandFrontLeft. It has no HandFrontRight entry.
        _RegisterAnime(CharaAnime.Facility_HAMBURGERSHOP, "humMain");
        // PANCAKESHOP1 plays 'pancakete', the same clip as the first of PANCAKESHOP0's two
        // entries. PANCAKESHOP2 plays 'pancake_hera'.
        _RegisterAnime(CharaAnime.Facility_PANCAKESHOP, "pancake");
        _RegisterAnime(CharaAnime.Facility_SMOOTHIE, "smoothie");
        _RegisterAnime(CharaAnime.Facility_FISHBAITFACTORY, "lure");
        _RegisterAnime(CharaAnime.Facility_BREADFACTORY, "breadfactory_nyan");
        _RegisterAnime(CharaAnime.Facility_BBQGRILL, "bbqbase");
        // The sushi shop animates five indexed parts, SUSHISHOP0 to SUSHISHOP4, and no ordinary
        // body part.
        _RegisterAnime(CharaAnime.Facility_SUSHISHOP, "sushi");
        // The sandwich factory animates four indexed parts, SANDWICHFACTORY0 to SANDWICHFACTORY3,
        // and no ordinary body part.
        _RegisterAnime(CharaAnime.Facility_SANDWICHFACTORY, "sandwich");
        // The oden stand also animates Head with 'oden_eyes', a clip the gelato shop reuses. Its
        // two indexed parts are ODENSTAND0 and ODENSTAND1.
        _RegisterAnime(CharaAnime.Facility_ODENSTAND, "oden");
        // 'ChoclateFondueBody' is also the key of one accessory placement at the end, which sends
        // the right hand to HandFrontRight, the part this facility animates with
        // 'ChocolateaFondueHandFront'.
        _RegisterAnime(CharaAnime.Facility_CHOCOLATEFACTORY, "ChoclateFondueBody");
        _RegisterAnime(CharaAnime.Facility_FLORIST, "floristMain");
        // The scoop factory plays the bread-factory hand clips on SCOOPFACTORY0 and SCOOPFACTORY1,
        // not on HandFrontRight and HandFrontLeft.
        _RegisterAnime(CharaAnime.Facility_SCOOPFACTORY, "breadfactory_nyan");
        _RegisterAnime(CharaAnime.Facility_JEWELRYSTUDIO, "jewelry_studio");
        // The ryotei animates four indexed parts, RYOTEI1 to RYOTEI4, and no ordinary body part.
        _RegisterAnime(CharaAnime.Facility_RYOTEI, "Ryoutei");
        // The flour shop's prop parts are named OKONOMIYAKI_*, not FLOURSHOP*, so a part name need
        // not match the facility's enum name. It also moves HandFrontLeft.
        _RegisterAnime(CharaAnime.Facility_FLOURSHOP, "Okonomiyaki");
        _RegisterAnime(CharaAnime.Facility_CANDYMAKER, "CandyMakerBase");
        // The donut shop animates both front hands and both front legs, plus DONUTSHOP_DONUT.
        _RegisterAnime(CharaAnime.Facility_DONUTSHOP, "donutshop_body");
        _RegisterAnime(CharaAnime.Facility_SOUPSHOP, "soupshop_body");
        _RegisterAnime(CharaAnime.Facility_CREPESHOP, "crepeshop_body");
        _RegisterAnime(CharaAnime.Facility_RAMENSHOP, "ramenshop_body");
        // DRESSMAKER_PRE registers the arm and tail with '_Pre' clips and no Head clip. DRESSMAKER
        // registers all three parts.
        _RegisterAnime(CharaAnime.Facility_DRESSMAKER, "DressMaker");
        _RegisterAnime(CharaAnime.Facility_DRESSMAKER_PRE, "DressMaker_Pre");
        // The bento facility uses its own BentoHandBack and BentoHandFront parts, not the shared
        // hand part names.
        _RegisterAnime(CharaAnime.Facility_BENTO, "Bento");
        // The pasta shop's prop part is named 'Ladle'. It also moves HandFrontRight, HandBackRight
        // and LegFrontRight.
        _RegisterAnime(CharaAnime.Facility_PASTASHOP, "PastaShopBody");
        // The gelato shop uses the oden body, hand and eye clips, and adds a HandTool part.
        _RegisterAnime(CharaAnime.Facility_GELATOSHOP, "oden");
        // The mushroom shop follows the kitchen layout: the same body and hand clips, with
        // MUSHROOM0 to MUSHROOM2 in place of KITCHEN2 to KITCHEN4.
        _RegisterAnime(CharaAnime.Facility_MUSHROOMSHOP, "cookingbase");
        // Part clips: action, part name, part clip, facing. Front entries and Back entries belong
        // to one facing each, while Both entries apply whichever way the character faces. An
        // action can carry many entries, and the same part may appear again for the other facing.
        // Wait splits its hands by facing, and only its Back side animates the Tail.
        _RegisterToolAnime(CharaAnime.Wait, "HandFrontRight", "waitFrontHandFront", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Wait, "HandMask", "waitFrontHandBackMask", ToolAnimeType.Front);
        // ShopStop has part entries for the Front facing only. Its body entry is a single clip.
        _RegisterToolAnime(CharaAnime.ShopStop, "HandFrontRight", "shopstopHandFront", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.ShopStop, "HandMask", "shopstopHandBackMask", ToolAnimeType.Front);
        // Wait's Back entries come after ShopStop's, so one action's entries are not contiguous in
        // these calls. Wait's five entries are split into two groups.
        _RegisterToolAnime(CharaAnime.Wait, "HandFrontRight", "waitBackHandFront", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Wait, "HandMask", "waitBackHandBackMask", ToolAnimeType.Back);
        // Tail clips appear only under Back for Wait, Walk, EyeWalk and Run. The front-facing
        // registrations for these actions leave the tail untouched.
        _RegisterToolAnime(CharaAnime.Wait, "Tail", "waitBackTail", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Walk, "HandFrontRight", "walkHandFront", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Walk, "HandMask", "walkHandBackMask", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Walk, "HandFrontRight", "backwalkHandFront", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Walk, "HandMask", "backwalkHandBackMask", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Walk, "Tail", "backwalkTail", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.EyeWalk, "HandFrontRight", "walkHandFront", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.EyeWalk, "HandMask", "walkHandBackMask", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.EyeWalk, "HandFrontRight", "backwalkHandFront", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.EyeWalk, "HandMask", "backwalkHandBackMask", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.EyeWalk, "Tail", "backwalkTail", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Run, "HandFrontRight", "runFrontHand", ToolAnimeType.Front);
        // On the run's front side the rear hand gets its own clip on HandBackLeft. The back side
        // has no HandBackLeft entry and adds a Tail instead.
        _RegisterToolAnime(CharaAnime.Run, "HandBackLeft", "runFrontHandBackFront", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Run, "HandMask", "runFrontHandBackMask", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Run, "HandFrontRight", "runBackHand", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Run, "HandMask", "runBackHandBackMask", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Run, "Tail", "runBackTail", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Tumble, "HandBackLeft", "tumbleFrontHandLeft_00", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Tumble, "HandFrontRight", "tumbleFrontHandRight_00", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Tumble, "LegFrontRight", "tumbleFrontLegRight_00", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Tumble, "Head", "tumbleFrontHeadFront_00", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Tumble, "Tail", "tumbleFrontTail_00", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Tumble1, "HandBackLeft", "tumbleFrontHandLeft_01", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Tumble1, "HandFrontRight", "tumbleFrontHandRight_01", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Tumble1, "LegFrontRight", "tumbleFrontLegRight_01", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Tumble1, "Head", "tumbleFrontHeadFront_01", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Tumble1, "Tail", "tumbleFrontTail_01", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Tumble2, "HandBackLeft", "tumbleFrontHandLeft_02", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Tumble2, "HandFrontRight", "tumbleFrontHandRight_02", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Tumble2, "LegFrontRight", "tumbleFrontLegRight_02", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Tumble2, "Head", "tumbleFrontHeadFront_02", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Tumble2, "Tail", "tumbleFrontTail_02", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.TumbleNow, "HandBackLeft", "tumbleFrontHandLeft_Now", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.TumbleNow, "HandFrontRight", "tumbleFrontHandRight_Now", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.TumbleNow, "LegFrontRight", "tumbleFrontLegRight_Now", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.TumbleNow, "Head", "tumbleFrontHeadFront_Now", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.TumbleNow, "Tail", "tumbleFrontTail_Now", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.TumbleNow, "HandFrontRight", "tumbleBackHandRight_Now", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.TumbleNow, "LegFrontRight", "tumbleBackLegRight_Now", ToolAnimeType.Back);
        // Back-facing head clips go on HeadBack, and front-facing ones on Head. This split recurs
        // for Dive and Lay.
        _RegisterToolAnime(CharaAnime.TumbleNow, "HeadBack", "tumbleBackHeadFront_Now", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.TumbleNow, "Tail", "tumbleBackTail_Now", ToolAnimeType.Back);
        // TumbleNow's back side animates a 'Water' part. 'Water' has a fixed white colour above.
        _RegisterToolAnime(CharaAnime.TumbleNow, "Water", "tumbleBackWater_Now", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Tumble, "HandBackLeft", "tumbleBackHandLeft_00", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Tumble, "HandFrontRight", "tumbleBackHandRight_00", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Tumble, "LegFrontRight", "tumbleBackLegRight_00", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Tumble, "HeadBack", "tumbleBackHeadFront_00", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Tumble, "Tail", "tumbleBackTail_00", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Tumble, "HandMask", "tumbleBack_HandBackMask_00", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Tumble, "LegMask", "tumbleBackHeadMask_00", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Tumble1, "HandBackLeft", "tumbleBackHandLeft_01", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Tumble1, "HandFrontRight", "tumbleBackHandRight_01", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Tumble1, "LegFrontRight", "tumbleBackLegRight_01", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Tumble1, "HeadBack", "tumbleBackHeadFront_01", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Tumble1, "Tail", "tumbleBackTail_01", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Tumble1, "HandMask", "tumbleBack_HandBackMask_01", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Tumble1, "LegMask", "tumbleBackHeadMask_01", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Tumble2, "HandBackLeft", "tumbleBackHandLeft_02", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Tumble2, "HandFrontRight", "tumbleBackHandRight_02", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Tumble2, "LegFrontRight", "tumbleBackLegRight_02", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Tumble2, "HeadBack", "tumbleBackHeadFront_02", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Tumble2, "Tail", "tumbleBackTail_02", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Tumble2, "LegMask", "tumbleBackHeadMask_02", ToolAnimeType.Back);
        // The sleep actions register all their part clips as Both. Their bodies are single clips,
        // so there is no separate back-facing set.
        _RegisterToolAnime(CharaAnime.SleepBegin, "HandFrontLeft", "sleepHandLeftBegin", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SleepBegin, "HandFrontRight", "sleepHandRightBegin", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SleepBegin, "LegFrontLeft", "sleepLegLeftBegin", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SleepBegin, "LegFrontRight", "sleepLegRightBegin", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SleepBegin, "HandMask", "sleepBeginHandBackMask_01", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SleepEnd, "HandFrontLeft", "sleepHandLeftEnd", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SleepEnd, "HandFrontRight", "sleepHandRightEnd", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SleepEnd, "LegFrontLeft", "sleepLegLeftEnd", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SleepEnd, "LegFrontRight", "sleepLegRightEnd", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SleepEnd, "HandMask", "sleepEndHandBackMask_01", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SleepChairBegin, "HandFrontLeft", "sleepHandLeftChairBegin", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SleepChairBegin, "HandFrontRight", "sleepHandRightChairBegin", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SleepChairBegin, "LegFrontLeft", "sleepLegLeftChairBegin", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SleepChairBegin, "LegFrontRight", "sleepLegRightChairBegin", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SleepChairBegin, "HandMask", "sleepChairBeginHandBackMask_01", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SleepChairEnd, "HandFrontLeft", "sleepHandLeftChairEnd", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SleepChairEnd, "HandFrontRight", "sleepHandRightChairEnd", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SleepChairEnd, "LegFrontLeft", "sleepLegLeftChairEnd", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SleepChairEnd, "LegFrontRight", "sleepLegRightChairEnd", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SleepChairEnd, "HandMask", "sleepChairEndHandBackMask_01", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Sleeping, "HandFrontLeft", "sleepingHandLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Sleeping, "LegFrontLeft", "sleepingLegLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Sleeping, "HandMask", "sleepingHandBackMask_01", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SleepingOpenEye, "HandFrontLeft", "sleepingOpenEyeHandLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SleepingOpenEye, "LegFrontLeft", "sleepingOpenEyeLegLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SleepingOpenEye, "HandMask", "sleepingOpenEyeHandBackMask_01", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FarmCare, "HandFrontRight", "farmCareHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FarmCare, "HandMask", "farmCareHandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Watering, "HandMask", "wateringHandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Watering, "HandFrontRight", "wateringHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Watering, "WateringCan", "wateringcan", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.WateringLong, "HandMask", "wateringlongHandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.WateringLong, "HandFrontRight", "wateringlongHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.WateringLong, "WateringCan", "wateringcanlong", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.WateringRepeat, "HandMask", "wateringrepeatHandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.WateringRepeat, "HandFrontRight", "wateringrepeatHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.WateringRepeat, "WateringCan", "wateringcanrepeat", ToolAnimeType.Both);
        // The destroy actions use DestroyHandRight and DestroyHandLeft, parts separate from
        // HandFrontRight and HandFrontLeft. RopeHangOnFront reuses these two parts.
        _RegisterToolAnime(CharaAnime.Pickaxe, "DestroyHandRight", "destroyHandRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Pickaxe, "DestroyHandLeft", "destroyHandLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Pickaxe, "pickax", "pickax", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Kuwa, "kuwa", "kuwa", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Kuwa, "DestroyHandRight", "destroyHandRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Kuwa, "DestroyHandLeft", "destroyHandLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Kine, "HandFrontRight", "kine_HandRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Kine, "HandFrontLeft", "kine_HandLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Kine, "kine", "kine", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.HeartbrokenWalk, "HandFrontRight", "walkHandFront", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.HeartbrokenWalk, "HandMask", "walkHandBackMask", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.HeartbrokenWalk, "HandFrontRight", "backwalkHandFront", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.HeartbrokenWalk, "HandMask", "backwalkHandBackMask", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.HeartbrokenWalk, "Tail", "backwalkTail", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Hammer, "HandFrontRight", "buildHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Hammer, "hamme", "hamme", ToolAnimeType.Both);
        // Food animates three parts: FoodHand, Food and Rustling. FoodHand is also where both
        // hands' accessories go for 'foodBase'.
        _RegisterToolAnime(CharaAnime.Food, "FoodHand", "foodhand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Food, "Food", "food", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Food, "Rustling", "rustling", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Chop, "ChopHandRight", "chopHandRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Chop, "ChopHandLeft", "chopHandLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Chop, "HandMask", "chopHandLeftMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Chop, "ax", "ax", ToolAnimeType.Both);
        // Glad puts its left hand on HandBackLeft and its left leg on LegBackLeft, and its right
        // limbs on HandFrontRight and LegFrontRight. GladMute, GladPose and ReflectionGlad use the
        // same mapping.
        _RegisterToolAnime(CharaAnime.Glad, "HandBackLeft", "gladHandLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Glad, "HandFrontRight", "gladHandRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Glad, "HandMask", "gladHandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Glad, "LegBackLeft", "gladLegLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Glad, "LegFrontRight", "gladLegRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.GladMute, "HandBackLeft", "gladHandLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.GladMute, "HandFrontRight", "gladHandRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.GladMute, "HandMask", "gladHandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.GladMute, "LegBackLeft", "gladLegLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.GladMute, "LegFrontRight", "gladLegRight", ToolAnimeType.Both);
        // Surprise moves HandFrontLeft, not HandBackLeft as Glad does, so the two actions animate
        // different left-hand parts.
        _RegisterToolAnime(CharaAnime.Surprise, "HandFrontLeft", "surpriseHandLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Surprise, "HandFrontRight", "surpriseHandRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Surprise, "LegFrontRight", "surpriseLegRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Jump1, "HandMask", "jumpFront01_HandBackMask", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Jump1, "HandFrontRight", "jumpFront01_HandRight", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Jump1, "HandBackLeft", "jumpFront01_HandLeft", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Jump1, "HandFrontRight", "jumpBack01_HandRight", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Jump1, "HandBackLeft", "jumpBack01_HandLeft", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Jump1, "Tail", "jumpBack01_Tail", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Jump2, "HandMask", "jumpFront02_HandBackMask", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Jump2, "HandBackLeft", "jumpFront02_HandLeft", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Jump2, "HandFrontRight", "jumpFront02_HandRight", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Jump2, "LegBackLeft", "jumpFront02_LegLeft", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Jump2, "LegFrontRight", "jumpFront02_LegRight", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Jump2, "HandFrontRight", "jumpBack02_HandRight", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Jump2, "HandBackLeft", "jumpBack02_HandLeft", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Jump2, "Tail", "jumpBack02_Tail", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Jump3, "HandMask", "jumpFront03_HandBackMask", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Jump3, "HandFrontRight", "jumpFront03_HandRight", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Jump3, "HandFrontRight", "jumpBack03_HandRight", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Jump3, "Tail", "jumpBack03_Tail", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Sitdown, "HandMask", "sitdownHandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Sitdown, "HandFrontRight", "sitdownHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Sitdown, "LegFrontRight", "sitdownLegFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Situp, "HandFrontRight", "situpHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Situp, "LegFrontRight", "situpLegFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Sit, "HandFrontRight", "sitHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Sit, "LegFrontRight", "sitLegFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Dive, "HandBackLeft", "diveFront_HandLeft", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Dive, "HandFrontRight", "diveFront_HandRight", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Dive, "LegFrontRight", "diveFront_LegRight", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Dive, "Head", "diveFront_HeadFront", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Dive, "Tail", "diveFront_Tail", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Dive, "HandBackLeft", "diveBack_HandLeft", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Dive, "HandFrontRight", "diveBack_HandRight", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Dive, "LegFrontRight", "diveBack_LegRight", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Dive, "HeadBack", "diveBack_HeadFront", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Dive, "Tail", "diveBack_Tail", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Dive, "HandMask", "diveBack_HandBackMask", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Dive, "LegMask", "diveBack_BackHeadMask", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Smoked, "Tail", "smokedTail", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Smoked, "HandFrontRight", "smokedHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Smoked, "smokedFan", "smokedFan", ToolAnimeType.Both);
        // The fishing actions hold the rod with FishingHand and FishingHandR rather than the
        // ordinary hand parts. RepairRod and FishWait use the same two parts.
        _RegisterToolAnime(CharaAnime.FishingStart, "FishingHand", "FishingStart_Hand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FishingStart, "HandFrontLeft", "FishingStart_HandLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Fishing, "FishingHand", "Fishing_HandL", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FishingFailed, "FishingHand", "FishingFailed_HandL", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FishingSuccess, "FishingHand", "FishingSuccess_Hand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FishingSuccessWait, "FishingHand", "FishingSuccessWait_Hand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FishingCatch, "FishingHand", "FishingCatch_HandL", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FishingCatch2, "FishingHand", "FishingCatch2_HandL", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FishingCatching, "FishingHand", "FishingCatching_HandL", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Fishing, "FishingHandR", "Fishing_HandR", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FishingFailed, "FishingHandR", "FishingFailed_HandR", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FishingFailed, "LegFrontLeft", "FishingFailed_LegFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FishingFailed, "LegBackRight", "FishingFailed_LegBack", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FishingCatch, "FishingHandR", "FishingCatch_HandR", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FishingCatch2, "FishingHandR", "FishingCatch2_HandR", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FishingCatching, "FishingHandR", "FishingCatching_HandR", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FishWait, "FishingHand", "fishWaitHandR", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FishWait, "FishingHandR", "fishWaitHandL", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Crouch, "HandFrontRight", "crouch_Hand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Drum, "BachiLeft", "BachiLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Drum, "BachiRight", "BachiRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Drum, "HandFrontLeft", "drum_leftHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Drum, "HandBackRight", "drum_rightHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.DrumNoTool, "HandFrontLeft", "drum_leftHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.DrumNoTool, "HandBackRight", "drum_rightHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RepairRod, "FishingHand", "repairLeftHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RepairRod, "FishingHandR", "repairRightHand", ToolAnimeType.Both);
        // RepairRod adds a 'repairRod' part for the pole, on top of the two fishing hands.
        _RegisterToolAnime(CharaAnime.RepairRod, "repairRod", "repairPole", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Heartbroken, "HandMask", "waitFrontHandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Heartbroken, "HandFrontRight", "waitFrontHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.HalfSitting, "HandFrontRight", "halfSittingFrontHandRight", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.HalfSitting, "LegFrontRight", "halfSittingFrontLegRight", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.HalfSitting, "Tail", "halfSittingBackShippo", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Turn, "HandFrontRight", "turn_HandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FastTurn, "HandFrontRight", "turn_fast_HandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Sit2, "HandFrontRight", "sitHandFront", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Sit2, "LegFrontRight", "sitLegFront", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Sit2, "HandFrontRight", "sitbackHandFront", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Sit2, "LegFrontRight", "sitbackLegFront", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Sit2, "Tail", "sitbackTail", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Sit2, "HandMask", "sitbackHandBackMask", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Sitdown2, "HandMask", "sitdownbackHandBackMask", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Sitdown2, "LegFrontRight", "sitdownbackLegFront", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Sitdown2, "HandFrontRight", "sitdownbackHandFront", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Sitdown2, "Tail", "sitdownbackTail", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Sitdown2, "HandFrontRight", "sitdownHandFront", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Sitdown2, "LegFrontRight", "sitdownLegFront", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Situp2, "HandMask", "situpbackHandBackMask", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Situp2, "LegFrontRight", "situpbackLegFront", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Situp2, "HandFrontRight", "situpbackHandFront", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Situp2, "Tail", "situpbackTail", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Situp2, "HandMask", "situpbackHandBackMask", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Situp2, "HandFrontRight", "situpHandFront", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Situp2, "LegFrontRight", "situpLegFront", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.GladMute2, "HandBackLeft", "gladHandLeft", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.GladMute2, "HandFrontRight", "gladHandRight", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.GladMute2, "HandMask", "gladHandBackMask", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.GladMute2, "LegBackLeft", "gladLegLeft", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.GladMute2, "LegFrontRight", "gladLegRight", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.GladMute2, "HandBackLeft", "glad_back_HandLeft", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.GladMute2, "HandFrontRight", "glad_back_HandRight", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.GladMute2, "HandMask", "glad_back_Mask", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.GladMute2, "Tail", "glad_back_Tail", ToolAnimeType.Back);
        // Gathering registers each part once for Front and once for Back with the same clip,
        // rather than once as Both.
        _RegisterToolAnime(CharaAnime.Gathering, "kumade", "kumade", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Gathering, "kumade", "kumade", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Gathering, "HandMask", "sand_kumaHandBackMask", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Gathering, "HandMask", "sand_kumaHandBackMask", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Gathering, "LegFrontRight", "sand_kumaLegFront", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Gathering, "LegFrontRight", "sand_kumaLegFront", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Gathering, "HandFrontRight", "sand_te", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Gathering, "HandFrontRight", "sand_te", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.GatheringFast, "kumade", "kumade_fast", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.GatheringFast, "kumade", "kumade_fast", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.GatheringFast, "HandFrontRight", "sand_te_fast", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.GatheringFast, "HandFrontRight", "sand_te_fast", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.HammerNoTool, "HandFrontRight", "buildHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Kone, "HandFrontRight", "koneHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Kone, "Tail", "koneTail", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Touch, "HandFrontRight", "touch_HandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Touch, "Tail", "touch_Tail", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FastDrumNoTool, "HandFrontLeft", "drum_leftHand_fast", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FastDrumNoTool, "HandBackRight", "drum_rightHand_fast", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Dance, "HandFrontLeft", "dance_handback", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Dance, "HandFrontRight", "dance_handfront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FastDance, "HandFrontLeft", "dance_fast_handback", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FastDance, "HandFrontRight", "dance_fast_handfront", ToolAnimeType.Both);
        // Sing, Piano and SitShakeBack use the same per-facing pattern: identical clips under
        // Front and under Back.
        _RegisterToolAnime(CharaAnime.Sing, "HandFrontLeft", "singHandLeft", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Sing, "HandFrontLeft", "singHandLeft", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Sing, "HandFrontRight", "singHandRight", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Sing, "HandFrontRight", "singHandRight", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Piano, "HandFrontRight", "pianoHandFront", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Piano, "HandFrontRight", "pianoHandFront", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Piano, "Tail", "pianoTail", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Piano, "Tail", "pianoTail", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.SitShakeBack, "HandFrontRight", "SitShakeBackHandFront", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.SitShakeBack, "HandFrontRight", "SitShakeBackHandFront", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.SitShakeBack, "Tail", "SitShakeBackTail", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.SitShakeBack, "Tail", "SitShakeBackTail", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Heartbroken2, "HandMask", "waitFrontHandBackMask", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Heartbroken2, "HandFrontRight", "waitFrontHandFront", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Heartbroken2, "HandMask", "waitBackHandBackMask", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Heartbroken2, "HandFrontRight", "waitBackHandFront", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Heartbroken2, "Tail", "waitBackTail", ToolAnimeType.Back);
        // DrumSet_HH is the only drum-set action that animates LegFrontLeft. The others register
        // sticks and hands, and Fill and Flam add a HandMask.
        _RegisterToolAnime(CharaAnime.DrumSet_HH, "LegFrontLeft", "drumset_hh_legfront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.DrumSet_HH, "DrumSetStickLeft", "drumset_hh_stl", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.DrumSet_HH, "DrumSetStickRight", "drumset_hh_str", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.DrumSet_HH, "HandFrontLeft", "drumset_hh_tel", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.DrumSet_HH, "HandBackRight", "drumset_hh_ter", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.DrumSet_HHSN, "DrumSetStickLeft", "drumset_hhsn_stl", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.DrumSet_HHSN, "DrumSetStickRight", "drumset_hhsn_str", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.DrumSet_HHSN, "HandFrontLeft", "drumset_hhsn_tel", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.DrumSet_HHSN, "HandBackRight", "drumset_hhsn_ter", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.DrumSet_Move, "DrumSetStickLeft", "drumset_move_stl", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.DrumSet_Move, "DrumSetStickRight", "drumset_move_str", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.DrumSet_Move, "HandFrontLeft", "drumset_move_tel", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.DrumSet_Move, "HandBackRight", "drumset_move_ter", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.DrumSet_Fill, "HandMask", "drumset_Fill_Mask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.DrumSet_Fill, "DrumSetStickRight", "drumset_Fill_str", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.DrumSet_Fill, "HandFrontLeft", "drumset_Fill_tel", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.DrumSet_Fill, "HandBackRight", "drumset_Fill_ter", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.DrumSet_Fill, "DrumSetStickLeft", "drumset_Fill_stl", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.DrumSet_Flam, "HandMask", "drumset_Flam_Mask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.DrumSet_Flam, "DrumSetStickRight", "drumset_Flam_str", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.DrumSet_Flam, "HandFrontLeft", "drumset_Flam_tel", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.DrumSet_Flam, "HandBackRight", "drumset_Flam_ter", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.DrumSet_Flam, "DrumSetStickLeft", "drumset_Flam_stl", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SurpriseMute, "HandFrontLeft", "surpriseHandLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SurpriseMute, "HandFrontRight", "surpriseHandRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SurpriseMute, "LegFrontRight", "surpriseLegRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.DrumSet_Pause, "DrumSetStickLeft", "drumset_Pause_stl", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.DrumSet_Pause, "DrumSetStickRight", "drumset_Pause_str", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.DrumSet_Pause, "HandFrontLeft", "drumset_Pause_tel", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.DrumSet_Pause, "HandBackRight", "drumset_Pause_ter", ToolAnimeType.Both);
        // SitFront puts its hand clip 'sit_frontBodyHandFront' on HandFrontLeft and animates both
        // front legs. It has no Tail entry. When the two are combined in Sit3, SitBack supplies
        // the tail.
        _RegisterToolAnime(CharaAnime.SitFront, "LegFrontLeft", "sit_front_leg_left", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SitFront, "LegFrontRight", "sit_front_leg_right", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SitFront, "HandFrontLeft", "sit_frontBodyHandFront", ToolAnimeType.Both);
        // SitBack animates the 'Body' part itself, alongside the tail. RopeClimbing does the same.
        _RegisterToolAnime(CharaAnime.SitBack, "Body", "sit_back_body", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SitBack, "Tail", "sit_back_tail", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SitSide, "HandFrontRight", "sit_side_hand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SitSide, "LegFrontRight", "sit_side_leg", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SitSide, "LegBackLeft", "sit_side_leg_back", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SitSide, "Tail", "sit_side_tail", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Sit3, "LegFrontLeft", "sit_front_leg_left", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Sit3, "LegFrontRight", "sit_front_leg_right", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Sit3, "HandFrontLeft", "sit_frontBodyHandFront", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Sit3, "Body", "sit_back_body", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Sit3, "Tail", "sit_back_tail", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.SitWithFloat, "HandFrontRight", "sitHandFront", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.SitWithFloat, "LegFrontRight", "sitLegFront", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.SitWithFloat, "HandFrontRight", "sitbackHandFront", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.SitWithFloat, "LegFrontRight", "sitbackLegFront", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.SitWithFloat, "Tail", "sitbackTail", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.SitWithFloat, "HandMask", "sitbackHandBackMask", ToolAnimeType.Back);
        // HandTool carries unrelated props across many actions: the pool float and ball, the
        // hammer-throw hammers, the bell and swing ropes, and the gelato shop's
        // 'GELATOSHOP_icedisher'. The part name alone does not say which prop is shown; the clip
        // does.
        _RegisterToolAnime(CharaAnime.SitWithFloat, "HandTool", "POOLSTREAM_float", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SitWithBall, "HandFrontRight", "SitWithBall_Front_hand_right", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.SitWithBall, "HandFrontLeft", "SitWithBall_Front_hand_left", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.SitWithBall, "HandTool", "POOLSTREAM_ball_front", ToolAnimeType.Front);
        // The Water part has a different clip per facing ('SitWithBall_Front_Water' and
        // 'SitWithBall_Back_Water').
        _RegisterToolAnime(CharaAnime.SitWithBall, "Water", "SitWithBall_Front_Water", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.SitWithBall, "HandFrontLeft", "SplashEndBack_HandFront", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.SitWithBall, "LegFrontLeft", "SplashEndBack_LegFront", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.SitWithBall, "Tail", "SplashEndBack_Tail", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.SitWithBall, "HandTool", "POOLSTREAM_ball_back", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.SitWithBall, "Water", "SitWithBall_Back_Water", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.HalloweenPan, "HandFrontLeft", "facility00hand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.HalloweenPan, "HandBackLeft", "facility00HandBack", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.HalloweenPan, "HandMask", "facility00handBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.HalloweenPan, "HandFrontRight", "facility00HandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.PickaxeNoSE, "DestroyHandRight", "destroyHandRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.PickaxeNoSE, "DestroyHandLeft", "destroyHandLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.PickaxeNoSE, "pickax", "pickax", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SitSide_ShakeHand, "HandFrontRight", "sit_side_hand_shake", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SitSide_ShakeHand, "LegBackLeft", "sit_side_leg_back_shake", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SitSide_ShakeHand, "LegFrontRight", "sit_side_leg_shake", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SitSide_ShakeHand, "Tail", "sit_side_tail_shake", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SitSide_WithoutTail, "HandFrontRight", "sit_side_hand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SitSide_WithoutTail, "LegFrontRight", "sit_side_leg", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SitSide_WithoutTail, "LegBackLeft", "sit_side_leg_back", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SitSide_ShakeHandWithoutTail, "HandFrontRight", "sit_side_hand_shake", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SitSide_ShakeHandWithoutTail, "LegFrontRight", "sit_side_leg_shake", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SitSide_ShakeHandWithoutTail, "LegBackLeft", "sit_side_leg_back_shake", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Tamaire, "LegFrontRight", "tamaire_legfront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Tamaire, "HandMask", "tamaire_mask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Tamaire, "HandFrontLeft", "tamaire_tel", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Tamaire, "HandFrontRight", "tamaire_ter", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Tamaire, "TamaireTama", "tamaire_tm", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.GladPose, "HandBackLeft", "glad_pose_HandLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.GladPose, "HandFrontRight", "glad_pose_HandRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.GladPose, "HandMask", "glad_pose_HandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.GladPose, "LegBackLeft", "glad_pose_LegLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.GladPose, "LegFrontRight", "glad_pose_LegRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SwingDownArms, "HandBackLeft", "swingDownArmFront_HandLeft", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.SwingDownArms, "HandFrontRight", "swingDownArmFront_HandRight", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.SwingDownArms, "HandMask", "swingDownArmFront_HandBackMask", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.SwingDownArms, "HandBackLeft", "swingDownArmBack_HandLeft", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.SwingDownArms, "HandFrontRight", "swingDownArmBack_HandRight", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.SwingDownArms, "HandMask", "swingDownArmBack_Mask", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.SwingDownArms, "Tail", "swingDownArmBack_Tail", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.KeepSwingUpArms, "HandBackLeft", "KeepSwingUpArmsFront_HandLeft", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.KeepSwingUpArms, "HandFrontRight", "KeepSwingUpArmsFront_HandRight", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.KeepSwingUpArms, "HandMask", "KeepSwingUpArmsFront_HandBackMask", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.KeepSwingUpArms, "HandBackLeft", "KeepSwingUpArmsBack_HandLeft", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.KeepSwingUpArms, "HandFrontRight", "KeepSwingUpArmsBack_HandRight", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.KeepSwingUpArms, "HandMask", "KeepSwingUpArmsBack_Mask", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.KeepSwingUpArms, "Tail", "KeepSwingUpArmsBack_Tail", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.TeaPourBegin, "HandFrontRight", "tea_pour_ter_begin", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.TeaPourBegin, "HandFrontLeft", "tea_pour_tel_begin", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.TeaPourBegin, "HandMask", "tea_mask_body_begin", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.TeaPourMiddle, "HandFrontRight", "tea_pour_ter_middle", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.TeaPourMiddle, "HandFrontLeft", "tea_pour_tel_middle", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.TeaPourEnd, "HandFrontRight", "tea_pour_ter_end", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.TeaPourEnd, "HandFrontLeft", "tea_pour_tel_end", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.TeaPourEnd, "HandMask", "tea_mask_body_end", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SigPose, "HandFrontRight", "sig_pose_front", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SigPose, "HandBackLeft", "sig_pose_back", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SigPose, "HandMask", "sig_pose_mask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SigPoseReserve, "HandFrontRight", "sig_pose_reserve_front", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SigPoseReserve, "HandBackLeft", "sig_pose_reserve_back", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SitShake, "HandFrontLeft", "tea_shake_tel", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SitShake, "HandFrontRight", "tea_shake_ter", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SitShake, "HandMask", "tea_shake_mask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Paint, "PaintBrush", "paint_back_brush", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Paint, "HandFrontRight", "paint_back_hand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Paint, "Tail", "paint_back_tail", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.EatBegin, "HandFrontRight", "eat_ter_front_begin", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.EatBegin, "HandFrontLeft", "eat_tel_front_begin", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.EatBegin, "HandMask", "eat_mask_front_begin", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.EatEnd, "HandFrontRight", "eat_ter_front_end", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.EatEnd, "HandMask", "eat_mask_front_end", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.EatMiddle, "HandFrontRight", "eat_ter_front_middle", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.EatMiddle, "HandFrontLeft", "eat_tel_front_middle", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.EatMiddle, "HandMask", "eat_mask_front_middle", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.CustomerEatMiddle, "HandFrontRight", "customer_eat_ter_front_middle", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.CustomerEatMiddle, "HandFrontLeft", "customer_eat_tel_front_middle", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.CustomerEatMiddle, "HandMask", "customer_eat_mask_front_middle", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.CustomerEatMiddle, "FacilityFood1", "FacilityFood1", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.TontonBack, "Tail", "smokedTail", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.TontonBack, "HandFrontRight", "smokedHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.EatWait, "HandFrontRight", "eat_ter_front_wait", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.EatWait, "HandMask", "eat_mask_front_wait", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.EatFood, "HandFrontRight", "bbqteNonLoop", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.EatFood, "Head", "bbqmeNonLoop", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.EatFoodWait, "HandFrontRight", "bbqteWait", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Ride, "HandFrontLeft", "ride_hand_left", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Ride, "HandFrontRight", "ride_hand_right", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Lay, "HandBackLeft", "lay_HandLeft", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Lay, "HandFrontRight", "lay_HandRight", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Lay, "LegFrontRight", "lay_LegRight", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Lay, "Head", "lay_HeadFront", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Lay, "HandFrontRight", "layBack_HandRight", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Lay, "LegFrontRight", "layBack_LegRight", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Lay, "HeadBack", "layBack_HeadFront", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Lay, "Tail", "layBack_Tail", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Lay, "HandMask", "layBack_HeadMask", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Rickshaw, "HandFrontRight", "rickshaw_handbackfront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Rickshaw, "LegFrontRight", "rickshaw_legfront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Rickshaw, "HandMask", "rickshaw_handbackmask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Standby_Rickshaw, "HandFrontRight", "standby_rickshaw_HandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Standby_Rickshaw, "LegFrontRight", "standby_rickshaw_LegFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Standby_Rickshaw, "HandMask", "standby_rickshaw_HandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.LieProne, "HandBackLeft", "lieprone_HandLeft", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.LieProne, "HandFrontRight", "lieprone_HandRight", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.LieProne, "LegFrontRight", "lieprone_LegRight", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.LieProne, "Head", "lieprone_HeadFront", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Pickup, "HandFrontRight", "pickup_HandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Pickup, "Tail", "pickup_Tail", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Put, "HandFrontRight", "put_HandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Put, "Tail", "put_Tail", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.CrawlFront, "HandFrontRight", "crawlFrontHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.CrawlFront, "Head", "crawlFrontHead", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.CrawlFront, "LegFrontRight", "crawlFrontLeg", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.CrawlBack, "HandFrontRight", "crawlBackHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.CrawlBack, "Tail", "crawlBackTail", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.CrawlBack, "LegFrontRight", "crawlBackLeg", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RopeClimbing, "Body", "ropeClimbingBody", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RopeClimbing, "HandBackRight", "ropeClimbingHandBack", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RopeClimbing, "LegBackRight", "ropeClimbingLegBack", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RopeClimbing, "Tail", "ropeClimbingTail", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.JumpWithScoop3, "TruckScoop", "truck_Scoop", ToolAnimeType.Both);
        // ReflectionWaitFront takes exactly Wait's two Front entries, the hand and the mask.
        // ReflectionWaitBack takes Wait's three Back entries, hand, mask and tail. Both are
        // registered as Both.
        _RegisterToolAnime(CharaAnime.ReflectionWaitFront, "HandFrontRight", "waitFrontHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionWaitFront, "HandMask", "waitFrontHandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionWaitBack, "HandFrontRight", "waitBackHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionWaitBack, "HandMask", "waitBackHandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionWaitBack, "Tail", "waitBackTail", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionWalkFront, "HandFrontRight", "walkHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionWalkFront, "HandMask", "walkHandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionWalkBack, "HandFrontRight", "backwalkHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionWalkBack, "HandMask", "backwalkHandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionWalkBack, "Tail", "backwalkTail", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionGlad, "HandBackLeft", "gladHandLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionGlad, "HandFrontRight", "gladHandRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionGlad, "HandMask", "gladHandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionGlad, "LegBackLeft", "gladLegLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionGlad, "LegFrontRight", "gladLegRight", ToolAnimeType.Both);
        // The reflection sleep actions copy the limb clips of their sources but not the HandMask
        // clip that each sleep phase registers. ReflectionSleepBegin, for example, has four
        // entries against SleepBegin's five.
        _RegisterToolAnime(CharaAnime.ReflectionSleepBegin, "HandFrontLeft", "sleepHandLeftBegin", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionSleepBegin, "HandFrontRight", "sleepHandRightBegin", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionSleepBegin, "LegFrontLeft", "sleepLegLeftBegin", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionSleepBegin, "LegFrontRight", "sleepLegRightBegin", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionSleepEnd, "HandFrontLeft", "sleepHandLeftEnd", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionSleepEnd, "HandFrontRight", "sleepHandRightEnd", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionSleepEnd, "LegFrontLeft", "sleepLegLeftEnd", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionSleepEnd, "LegFrontRight", "sleepLegRightEnd", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionSleeping, "HandFrontLeft", "sleepingHandLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionSleeping, "LegFrontLeft", "sleepingLegLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionSigPose, "HandFrontRight", "sig_pose_front", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionSigPose, "HandBackLeft", "sig_pose_back", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionSigPose, "HandMask", "sig_pose_mask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionSigPoseReserve, "HandFrontRight", "sig_pose_reserve_front", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionSigPoseReserve, "HandBackLeft", "sig_pose_reserve_back", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionJumpFront1, "HandMask", "jumpFront01_HandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionJumpFront1, "HandFrontRight", "jumpFront01_HandRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionJumpFront1, "HandBackLeft", "jumpFront01_HandLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionJumpBack1, "HandFrontRight", "jumpBack01_HandRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionJumpBack1, "HandBackLeft", "jumpBack01_HandLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionJumpBack1, "Tail", "jumpBack01_Tail", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionJumpFront2, "HandMask", "jumpFront02_HandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionJumpFront2, "HandBackLeft", "jumpFront02_HandLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionJumpFront2, "HandFrontRight", "jumpFront02_HandRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionJumpFront2, "LegBackLeft", "jumpFront02_LegLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionJumpFront2, "LegFrontRight", "jumpFront02_LegRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionJumpBack2, "HandFrontRight", "jumpBack02_HandRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionJumpBack2, "HandBackLeft", "jumpBack02_HandLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionJumpBack2, "Tail", "jumpBack02_Tail", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionJumpFront3, "HandMask", "jumpFront03_HandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionJumpFront3, "HandFrontRight", "jumpFront03_HandRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionJumpBack3, "HandFrontRight", "jumpBack03_HandRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionJumpBack3, "Tail", "jumpBack03_Tail", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionHalfSittingBack, "Tail", "halfSittingBackShippo", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FunassyiJumpDrarivan, "HandFrontRight", "FunassyiJumpDrarivanFrontHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FunassyiJumpDrarivan, "LegFrontRight", "FunassyiJumpDrarivanFrontLeg", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FunassyiJumpDrarivan, "Head", "FunassyiJumpDrarivanHead", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FunassyiPoseDrarivan, "HandFrontRight", "FunassyiPoseDrarivanFrontHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FunassyiPoseDrarivan, "HandFrontLeft", "FunassyiPoseDrarivanBackHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FunassyiPoseDrarivan, "LegFrontRight", "FunassyiPoseDrarivanFrontLeg", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FunassyiHeadBangingDrarivan, "HandBackLeft", "FunassyiHeadbangingDrarivanBackHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FunassyiHeadBangingDrarivan, "HandFrontRight", "FunassyiHeadbangingDrarivanFrontHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FunassyiHeadBangingDrarivan, "LegFrontRight", "FunassyiHeadbangingDrarivanFrontLeg", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FunassyiHeadBangingDrarivan, "Head", "FunassyiHeadbangingDrarivanHead", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FunassyiJumpDrarivanSequence, "HandFrontRight", "FunassyiJumpDrarivanFrontHandSequence", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FunassyiJumpDrarivanSequence, "Head", "FunassyiJumpDrarivanHeadSequence", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.BrideBow, "HandFrontRight", "BrideBow_HandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.BrideBow, "HandFrontLeft", "BrideBow_HandBack", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.BrideBow, "LegFrontRight", "BrideBow_LegFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.CatPlay, "HandMask", "catPlayHandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.CatPlay, "HandFrontRight", "catPlayHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.CatPlay, "LegFrontLeft", "catPlayLegFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RainCoat, "HandMask", "raincortHandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RainCoat, "HandFrontRight", "raincortHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RainCoat, "LegFrontRight", "raincortLegFront", ToolAnimeType.Both);
        // The rain coat drives two umbrella parts, RAINCOAT0 and RAINCOAT1, with separate clips.
        _RegisterToolAnime(CharaAnime.RainCoat, "RAINCOAT0", "raincortUmbrellaColor", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RainCoat, "RAINCOAT1", "raincortUmbrellaWhite", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RainCoat, "HandFrontLeft", "raincortHandBack", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Orihiko, "HandFrontRight", "orihikoHandBack", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Orihiko, "HandMask", "orihikoHandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Orihiko, "HandFrontLeft", "orihikoHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Orihiko, "Head", "orihikoKira", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Orihiko, "LegFrontRight", "orihikoLegFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Orihiko, "Head", "orihikoStar", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FishingWait, "HandFrontRight", "waitFrontHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.GachaMukPose, "HandFrontLeft", "GachamukuArmBack", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.GachaMukPose, "HandFrontRight", "GachamukuArmFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.GachaMukPose, "Head", "GachamukuHead", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.GachaMukPose, "LegFrontRight", "GachamukuRegFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.GachaMukCossack, "HandFrontLeft", "CossackArmFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.GachaMukCossack, "Head", "CossackHead", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.GachaMukCossack, "LegFrontLeft", "CossackLegFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.GachaMukHandclap, "HandFrontLeft", "HandclapArmBack", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.GachaMukHandclap, "HandFrontRight", "HandclapArmFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.GachaMukHandclap, "LegFrontRight", "HandclapLegFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Balloon, "HandFrontRight", "balloonHandRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Balloon, "HandFrontLeft", "balloonHandLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.HipDance, "HandFrontLeft", "HipDanceArmFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.HipDance, "Head", "HipDanceHead", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.HipDance, "LegFrontLeft", "HipDanceLegFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.HipDance, "Tail", "HipDanceTail", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SwimStart, "HandFrontLeft", "SwimStartArmFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SwimStart, "Head", "SwimStartHead", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SwimStart, "LegFrontLeft", "SwimStartLegFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SwimLoop, "HandFrontLeft", "SwimLoopArmFront", ToolAnimeType.Both);
        // SwimLoop's water part is 'WATER' in capitals, a different key from the 'Water' part used
        // by watering.
        _RegisterToolAnime(CharaAnime.SwimLoop, "WATER", "SwimLoopWater", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SwimLoop, "Head", "SwimLoopHead", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SwimEnd, "HandFrontLeft", "SwimEndArmFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SwimEnd, "LegFrontLeft", "SwimEndLegFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SwimEnd, "Head", "SwimEndHead", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.LegSwing, "HandFrontLeft", "LegSwingArmFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.LegSwing, "LegFrontLeft", "LegSwingLegFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Splash, "HandFrontLeft", "SplashHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Splash, "Head", "SplashHead", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Splash, "LegFrontLeft", "SplashLeg", ToolAnimeType.Both);
        // The splash actions carry the safety bar on SPLASH_BAR, except SplashEnd, which uses
        // SPLASH_BAR_END.
        _RegisterToolAnime(CharaAnime.Splash, "SPLASH_BAR", "SplashSafetyBar", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SplashScared, "HandFrontLeft", "SplashScaredHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SplashScared, "Head", "SplashScaredHead", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SplashScared, "LegFrontLeft", "SplashScaredLeg", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SplashScared, "SPLASH_BAR", "SplashScaredSafetyBar", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SplashEnd, "HandMask", "SplashEndHandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SplashEnd, "HandFrontLeft", "SplashEndHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SplashEnd, "LegFrontLeft", "SplashEndLegFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SplashEnd, "Tail", "SplashEndTail", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SplashEnd, "SPLASH_BAR_END", "SplashEndSafetyBar", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SplashBegin, "HandFrontLeft", "SplashBeginHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SplashBegin, "Head", "SplashBeginHead", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SplashBegin, "LegFrontLeft", "SplashBeginLeg", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SplashBegin, "SPLASH_BAR", "SplashBeginSafetyBar", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SplashMiddle, "HandFrontLeft", "SplashMiddleHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SplashMiddle, "Head", "SplashMiddleHead", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SplashMiddle, "LegFrontLeft", "SplashMiddleLeg", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SplashMiddle, "SPLASH_BAR", "SplashMiddleSafetyBar", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SplashScaredBegin, "HandFrontLeft", "SplashScaredBeginHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SplashScaredBegin, "Head", "SplashScaredBeginHead", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SplashScaredBegin, "LegFrontLeft", "SplashScaredBeginLeg", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SplashScaredBegin, "SPLASH_BAR", "SplashScaredBeginSafetyBar", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SplashScaredMiddle, "HandFrontLeft", "SplashScaredMiddleHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SplashScaredMiddle, "Head", "SplashScaredMiddleHead", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SplashScaredMiddle, "LegFrontLeft", "SplashScaredMiddleLeg", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SplashScaredMiddle, "SPLASH_BAR", "SplashScaredMiddleSafetyBar", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Hula, "HandFrontLeft", "HulaBackHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Hula, "HandFrontRight", "HulaFrontHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Hula, "LegFrontRight", "HulaFrontLeg", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.PairDance, "HandFrontLeft", "PairDanceArmFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.PairDance, "HandFrontRight", "PairDanceArmBack", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.PairDance, "LegFrontRight", "PairDanceLegFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RollerCoasterBegin, "HandFrontLeft", "RollerCoasterBegin_HandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RollerCoasterBegin, "LegFrontRight", "RollerCoasterBegin_LegFrontRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RollerCoasterMiddle, "LegFrontLeft", "RollerCoasterMiddle_LegFrontLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RollerCoasterMiddle, "LegFrontRight", "RollerCoasterMiddle_LegFrontRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RollerCoasterEnd, "HandFrontRight", "RollerCoasterEnd_HandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RollerCoasterEnd, "LegFrontRight", "RollerCoasterEnd_LegFrontRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RollerCoasterEnd, "Tail", "RollerCoasterEnd_Tail", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RollerCoasterScaredBegin, "HandFrontLeft", "RollerCoasterScaredBegin_HandFrontLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RollerCoasterScaredBegin, "LegFrontRight", "RollerCoasterScaredBegin_LegFrontRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RollerCoasterScaredBegin, "Head", "RollerCoasterScaredBegin_Head", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RollerCoasterScaredMiddle, "HandFrontLeft", "RollerCoasterScaredMiddle_HandFrontLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RollerCoasterScaredMiddle, "HandFrontRight", "RollerCoasterScaredMiddle_HandFrontRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RollerCoasterScaredMiddle, "LegFrontLeft", "RollerCoasterScaredMiddle_LegFrontLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RollerCoasterScaredMiddle, "LegFrontRight", "RollerCoasterScaredMiddle_LegFrontRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RollerCoasterScaredMiddle, "Head", "RollerCoasterScaredMiddle_Head", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RollerCoasterScaredEnd, "HandFrontRight", "RollerCoasterScaredEnd_HandFrontRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RollerCoasterScaredEnd, "LegFrontRight", "RollerCoasterScaredEnd_LegFrontRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RollerCoasterScaredEnd, "Tail", "RollerCoasterScaredEnd_Tail", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RollerCoasterScaredEnd, "Head", "RollerCoasterScaredEnd_Head", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.YukataGoldFish, "YUKATA_FAN_COLOR", "YukataFanColor", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.YukataGoldFish, "YUKATA_FAN_PIC", "YukataFanPicA", ToolAnimeType.Both);
        // Both yukata actions put 'YukataHandBack' on HandBackRight. That part is otherwise used
        // only by the drum actions, RopeClimbing and the pasta shop.
        _RegisterToolAnime(CharaAnime.YukataGoldFish, "HandBackRight", "YukataHandBack", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.YukataGoldFish, "HandMask", "YukataHandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.YukataGoldFish, "HandFrontRight", "YukataHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.YukataGoldFish, "LegFrontLeft", "YukataLegFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.YukataFireWork, "YUKATA_FAN_COLOR", "YukataFanColor", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.YukataFireWork, "YUKATA_FAN_PIC", "YukataFanPicB", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.YukataFireWork, "HandBackRight", "YukataHandBack", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.YukataFireWork, "HandMask", "YukataHandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.YukataFireWork, "HandFrontRight", "YukataHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.YukataFireWork, "LegFrontLeft", "YukataLegFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Lottery, "HandFrontRight", "LotteryHandFrontRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Lottery, "LegFrontRight", "LotteryLegFrontRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Lottery, "Tail", "LotteryTail", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Mikoshi, "HandFrontRight", "MikoshiHandFrontRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Mikoshi, "LegFrontRight", "MikoshiLegFrontRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Scooping, "HandFrontRight", "Scooping_Hand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Scooping, "kumade", "Scooping_Poi", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.MikoshiBegin, "HandFrontRight", "MikoshiHandFrontRightPre", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.MikoshiBegin, "LegFrontRight", "MikoshiLegFrontRightPre", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.MikoshiEnd, "HandFrontRight", "MikoshiHandFrontRightPreEnd", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.MikoshiEnd, "LegFrontRight", "MikoshiLegFrontRightPreEnd", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.DestroyNoTool, "HandFrontRight", "DestroyNoTool_HandRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.DestroyNoTool, "HandFrontLeft", "DestroyNoTool_HandLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Witch, "HandFrontLeft", "WitchHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Witch, "HandMask", "WitchHandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Witch, "LegFrontLeft", "WitchLegFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Witch, "WITCH_OPTION", "WitchOption", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.BBQPotate, "BBQGRILL0", "bbqte", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.BBQPotate, "BBQGRILL1", "bbqme", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.BBQPotate, "BBQGRILL2", "bbqpotate", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.BBQPotate, "HandMask", "bbqhandbackmask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.CycleBegin, "BlenderLegRight", "CycleBeginFoot", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.CycleBegin, "HandFrontLeft", "CycleBeginHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.CycleMove, "BlenderLegRight", "mixerFoot", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.CycleMove, "HandFrontLeft", "mixerHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.JumpThrough, "HandFrontLeft", "JumpThrough_HandFrontLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.JumpThrough, "HandFrontRight", "JumpThrough_HandFrontRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.JumpThrough, "LegFrontRight", "JumpThrough_LegFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.JumpThrough, "Head", "JumpThrough_Head", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.PaintNonBlush, "HandFrontRight", "paint_back_hand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.PaintNonBlush, "Tail", "paint_back_tail", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Battledore, "HandMask", "battledoreHandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Battledore, "HandFrontRight", "battledoreHandFront", ToolAnimeType.Both);
        // Battledore puts its board clip on the 'WateringCan' part, which has a fixed white colour
        // above.
        _RegisterToolAnime(CharaAnime.Battledore, "WateringCan", "battledoreBoard", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.StrikeWithHammer, "HandFrontRight", "strikeWithHammer_HandRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.StrikeWithHammer, "HandFrontLeft", "strikeWithHammer_HandLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.StrikeWithHammer, "HandMask", "strikeWithHammer_HandLeftMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.StrikeWithHammer, "Dharma_Hammer", "Dharma_Hammer", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.GiveBamboo, "HandFrontRight", "LotteryHandFrontRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.GiveBamboo, "LegFrontRight", "LotteryLegFrontRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.GiveBamboo, "Tail", "LotteryTail", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.GiveBamboo, "Bamboograss", "Bamboograss", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.GiveBambooWait, "HandFrontRight", "waitFrontHandFront", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.GiveBambooWait, "HandMask", "waitFrontHandBackMask", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.GiveBambooWait, "HandFrontRight", "waitBackHandFront", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.GiveBambooWait, "HandMask", "waitBackHandBackMask", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.GiveBambooWait, "Tail", "waitBackTail", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.GiveBambooWait, "BamboograssWait", "BamboograssWait", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.HalfSittingStrokeBack, "HandFrontRight", "smokedHandFrontNoLoop", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.HalfSittingStrokeBack, "Tail", "smokedTailNoLoop", ToolAnimeType.Both);
        // StarCake part clips, copied from the actions whose body clips are reused above.
        _RegisterToolAnime(CharaAnime.StarCake_Front_00, "HandMask", "battledoreHandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.StarCake_Front_00, "HandFrontRight", "battledoreHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.StarCake_Front_01, "HandMask", "wateringHandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.StarCake_Front_01, "HandFrontRight", "wateringHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.StarCake_Front_02, "HandFrontRight", "breadfactory_right", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.StarCake_Front_02, "HandFrontLeft", "breadfactory_left", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.StarCake_Back_01, "HandFrontLeft", "lureHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.StarCake_Back_01, "Tail", "lureTail", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.StarCake_Back_02, "HandFrontRight", "touch_HandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.StarCake_Back_02, "Tail", "touch_Tail", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.StarCake_Back_03, "HandFrontRight", "put_HandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.StarCake_Back_03, "Tail", "put_Tail", ToolAnimeType.Both);
        // StarCake_Front_03 drives the candy maker's arm and head parts but not CANDYMAKER_CANDY.
        _RegisterToolAnime(CharaAnime.StarCake_Front_03, "CANDYMAKER_ARM_RIGHT", "CandyMakerArmRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.StarCake_Front_03, "CANDYMAKER_ARM_LEFT", "CandyMakerArmLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.StarCake_Front_03, "CANDYMAKER_HEAD", "CandyMakerHead", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.StarCake_Back_00, "HandFrontRight", "bekaryHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.StarCake_Back_00, "Tail", "bekaryTail", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.StarCake_Front_05, "ICECREAMMAKER1", "icehand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.StarCake_Front_05, "HandMask", "icehandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.StarCake_Low_Back_00, "Tail", "smokedTail", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.StarCake_Low_Back_00, "HandFrontRight", "smokedHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.StarCake_Low_Front_00, "HandFrontRight", "buildHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.StarCake_Low_Front_00, "hamme", "hamme", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.StarCake_Low_Front_01, "HandMask", "sand_kumaHandBackMask", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.StarCake_Low_Front_01, "HandMask", "sand_kumaHandBackMask", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.StarCake_Low_Front_01, "LegFrontRight", "sand_kumaLegFront", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.StarCake_Low_Front_01, "LegFrontRight", "sand_kumaLegFront", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.StarCake_Low_Front_01, "HandFrontRight", "sand_te", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.StarCake_Low_Front_01, "HandFrontRight", "sand_te", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.StarCake_Low_Back_01, "HandFrontRight", "koneHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.StarCake_Low_Back_01, "Tail", "koneTail", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.StarCake_Low_Back_02, "HandFrontRight", "smokedHandFrontNoLoop", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.StarCake_Low_Back_02, "Tail", "smokedTailNoLoop", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.StarCake_Low_Front_02, "SMOOTHIE0", "smoothie_right", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.StarCake_Low_Front_02, "SMOOTHIE1", "smoothie_left", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.StarCake_Low_Front_02, "LegFrontRight", "smoothie_legfront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.HammerThrow_Front_Turn, "HandFrontLeft", "HammerThrow_Front_Turn_Hand_Both", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.HammerThrow_Front_Turn, "HandTool", "HammerThrow_Front_Turn_Hammer", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.HammerThrow_Back_Turn, "HandFrontLeft", "HammerThrow_Back_Turn_Hand_Both", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.HammerThrow_Back_Turn, "HandTool", "HammerThrow_Back_Turn_Hammer", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.HammerThrow_Front_Turn_Fast, "HandFrontLeft", "HammerThrow_Front_Turn_Hand_Both_Fast", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.HammerThrow_Front_Turn_Fast, "HandTool", "HammerThrow_Front_Turn_Hammer_Fast", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.HammerThrow_Back_Turn_Fast, "HandFrontLeft", "HammerThrow_Back_Turn_Hand_Both_Fast", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.HammerThrow_Back_Turn_Fast, "HandTool", "HammerThrow_Back_Turn_Hammer_Fast", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Trumpet, "HandFrontLeft", "hand_left", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Trumpet, "HandFrontRight", "hand_right", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SumouReferee, "BBQGRILL0", "SumoRefereeHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SumouReferee, "BBQGRILL2", "SumoRefereeFan", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SumouReferee, "HandMask", "SumoRefereeHandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SumouRefereeFast, "BBQGRILL0", "SumoRefereeFastHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SumouRefereeFast, "BBQGRILL2", "SumoRefereeFastFan", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SumouRefereeFast, "HandMask", "SumoRefereeFastHandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.HotWaterItaFront, "ITAFront", "HotSpring16HotWaterItaFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.HotWaterItaFront, "HandFrontRight", "breadfactory_right", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.HotWaterItaFront, "HandFrontLeft", "breadfactory_left", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.HotWaterItaBack, "ITABack", "HotSpring16HotWaterItaBack", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.HotWaterItaBack, "HandFrontRight", "paint_back_hand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.HotWaterItaBack, "Tail", "paint_back_tail", ToolAnimeType.Both);
        // HotWaterItaBack gives the same clip to both HandFrontRight and PaintHand, as Paint does.
        _RegisterToolAnime(CharaAnime.HotWaterItaBack, "PaintHand", "paint_back_hand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ToyWorkShopFront, "HandMask", "ToyWorkShopFrontHandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ToyWorkShopFront, "HandFrontRight", "ToyWorkShopFrontHandFront", ToolAnimeType.Both);
        // Facility props use part names made of the facility name and an index (BAKERY0, DAIRY1,
        // FRYER0...). Other actions reuse some of them, such as BBQGRILL0 for the sumo referee.
        _RegisterToolAnime(CharaAnime.Facility_BAKERY, "HandFrontRight", "bekaryHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_BAKERY, "Tail", "bekaryTail", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_BAKERY, "BAKERY0", "bekaryPeel", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_DAIRY, "HandFrontLeft", "facility00hand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_DAIRY, "HandBackLeft", "facility00HandBack", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_DAIRY, "HandMask", "facility00handBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_DAIRY, "HandFrontRight", "facility00HandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_DAIRY, "DAIRY1", "facility00spatula", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_FRYER, "HandFrontRight", "flyerHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_FRYER, "HandFrontLeft", "flyerHandBack", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_FRYER, "FRYER0", "flyerNet", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_FRYERStart, "FRYER0", "flyerNetStart", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_FRYERStart, "HandFrontLeft", "flyerStartHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_SMOKING, "HandFrontRight", "smokedHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_SMOKING, "Tail", "smokedTail", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_SMOKING, "SMOKING0", "smokedFan", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_GRILL, "HandFrontLeft", "grillhand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_GRILL, "HandMask", "grillhandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_GRILL, "GRILL0", "spatula", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_BLENDER, "BlenderLegRight", "mixerFoot", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_BLENDER, "HandFrontLeft", "mixerHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_BLENDER, "BLENDER0", "mixerFoot", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_BLENDER, "BLENDER1", "mixerPedal", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_POT, "HandMask", "stewpanHandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_POT, "HandFrontLeft", "stewpanHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_POT, "Tail", "stewpanTail", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_POT, "POT0", "wood", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_ICECREAMMAKER, "ICECREAMMAKER0", "bowl", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_ICECREAMMAKER, "ICECREAMMAKER1", "icehand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_ICECREAMMAKER, "HandMask", "icehandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_ICECREAMMAKERStart, "ICECREAMMAKER0", "bowlStart", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_ICECREAMMAKERStart, "HandFrontLeft", "icehandStart", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_ICECREAMMAKERStart, "HandMask", "icehandStartBackMask", ToolAnimeType.Both);
        // The start variants of the ice-cream maker and cake oven use a separate
        // 'HandFrontRightStart' part.
        _RegisterToolAnime(CharaAnime.Facility_ICECREAMMAKERStart, "HandFrontRightStart", "icehandStart1", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_KITCHEN, "HandFrontLeft", "hand_left", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_KITCHEN, "HandFrontRight", "hand_right", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_KITCHEN, "KITCHEN2", "potato_back", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_KITCHEN, "KITCHEN3", "knife", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_KITCHEN, "KITCHEN4", "potato_flont", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_CAKEOVEN, "CAKEOVEN0", "bowl", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_CAKEOVEN, "CAKEOVEN1", "icehand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_CAKEOVEN, "HandMask", "icehandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_CAKEOVENStart, "CAKEOVEN0", "bowlStart", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_CAKEOVENStart, "HandFrontLeft", "icehandStart", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_CAKEOVENStart, "HandMask", "icehandStartBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_CAKEOVENStart, "HandFrontRightStart", "icehandStart1", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_TOFUFACTORY, "TofuHandLeft", "tofu_mainHandLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_TOFUFACTORY, "HandFrontRight", "tofu_mainHandRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_TOFUFACTORY, "LegFrontLeft", "tofu_mainLegLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_TOFUFACTORY, "TOFUFACTORY0", "bar", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_STEAMER, "HandFrontLeft", "destroy_steamer_HandLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_STEAMER, "HandFrontRight", "destroy_steamer_HandRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_STEAMER, "STEAMER0", "kuwa_steamer", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_STEAMER, "STEAMER1", "firewood_back", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_STEAMER, "STEAMER2", "firewood_flont", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_STEAMER, "STEAMER3", "firewood_scum", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_HAMBURGERSHOP, "HAMBURGERSHOP0", "hb", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_HAMBURGERSHOP, "HAMBURGERSHOP1", "te", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_HAMBURGERSHOP, "HAMBURGERSHOP2", "hr", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_HAMBURGERSHOP, "HandFrontLeft", "te_left", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_PANCAKESHOP, "PANCAKESHOP0", "pancakete", ToolAnimeType.Both);
        // PANCAKESHOP0 gets two clips, 'pancakete' and 'kaiten'.
        _RegisterToolAnime(CharaAnime.Facility_PANCAKESHOP, "PANCAKESHOP0", "kaiten", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_PANCAKESHOP, "PANCAKESHOP1", "pancakete", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_PANCAKESHOP, "PANCAKESHOP2", "pancake_hera", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_SMOOTHIE, "SMOOTHIE0", "smoothie_right", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_SMOOTHIE, "SMOOTHIE1", "smoothie_left", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_SMOOTHIE, "SMOOTHIE2", "smoothieAnime", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_SMOOTHIE, "LegFrontRight", "smoothie_legfront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_FISHBAITFACTORY, "HandFrontLeft", "lureHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_FISHBAITFACTORY, "Tail", "lureTail", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_FISHBAITFACTORY, "FISHBAITFACTORY0", "blush", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_BREADFACTORY, "BREADFACTORY0", "pan", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_BREADFACTORY, "BREADFACTORY1", "men", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_BREADFACTORY, "HandFrontRight", "breadfactory_right", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_BREADFACTORY, "HandFrontLeft", "breadfactory_left", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_BBQGRILL, "BBQGRILL0", "bbqte", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_BBQGRILL, "BBQGRILL1", "bbqme", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_BBQGRILL, "BBQGRILL2", "bbqbq", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_BBQGRILL, "HandMask", "bbqhandbackmask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_SUSHISHOP, "SUSHISHOP0", "ter", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_SUSHISHOP, "SUSHISHOP1", "tel_Work", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_SUSHISHOP, "SUSHISHOP2", "net", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_SUSHISHOP, "SUSHISHOP3", "sya", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_SUSHISHOP, "SUSHISHOP4", "tel_Wait", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_SANDWICHFACTORY, "SANDWICHFACTORY0", "sandwich_cheese", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_SANDWICHFACTORY, "SANDWICHFACTORY1", "sandwich_cheeseBunch", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_SANDWICHFACTORY, "SANDWICHFACTORY2", "sandwich_handBack", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_SANDWICHFACTORY, "SANDWICHFACTORY3", "sandwich_handFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_ODENSTAND, "ODENSTAND0", "oden_chikuwa", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_ODENSTAND, "ODENSTAND1", "oden_chopsticks", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_ODENSTAND, "HandMask", "odenHandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_ODENSTAND, "HandFrontRight", "odenHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_ODENSTAND, "Head", "oden_eyes", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_CHOCOLATEFACTORY, "HandMask", "ChoclateFondueHandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_CHOCOLATEFACTORY, "LegFrontRight", "ChoclateFondueLegFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_CHOCOLATEFACTORY, "CHOCOLATEFACTORY2", "ChocolateaFondueFork", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_CHOCOLATEFACTORY, "HandFrontRight", "ChocolateaFondueHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_FLORIST, "FLORIST0", "floristFlower", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_FLORIST, "HandFrontRight", "floristArmFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_FLORIST, "HandBackLeft", "floristArmBack", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_FLORIST, "LegFrontRight", "floristLegFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_SCOOPFACTORY, "SCOOPFACTORY0", "breadfactory_right", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_SCOOPFACTORY, "SCOOPFACTORY1", "breadfactory_left", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_SCOOPFACTORY, "SCOOPFACTORY2", "plane", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_SCOOPFACTORY, "SCOOPFACTORY3", "chip", ToolAnimeType.Both);
        // The jewelry studio puts 'jewelry_hammer' on the 'hamme' part. It shares that part name,
        // and its fixed white entry, with Hammer.
        _RegisterToolAnime(CharaAnime.Facility_JEWELRYSTUDIO, "hamme", "jewelry_hammer", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_JEWELRYSTUDIO, "HandFrontLeft", "hand_left", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_JEWELRYSTUDIO, "HandFrontRight", "jewelry_hand_right", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_RYOTEI, "RYOTEI1", "RyouteiSaucer", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_RYOTEI, "RYOTEI2", "RyouteiHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_RYOTEI, "RYOTEI3", "RyouteiSalt", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_RYOTEI, "RYOTEI4", "RyouteiArm", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_FLOURSHOP, "HandFrontLeft", "OkonomiyakiArmFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_FLOURSHOP, "OKONOMIYAKI_DOUGH", "OkonomiyakiDough", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_FLOURSHOP, "OKONOMIYAKI_HAND2", "OkonomiyakiHandBack", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_FLOURSHOP, "OKONOMIYAKI_HAND1", "OkonomiyakiHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_FLOURSHOP, "OKONOMIYAKI_TERNER", "OkonomiyakiTerner", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_FLOURSHOP, "OKONOMIYAKI_TERNER2", "OkonomiyakiTerner2", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_CANDYMAKER, "CANDYMAKER_ARM_RIGHT", "CandyMakerArmRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_CANDYMAKER, "CANDYMAKER_ARM_LEFT", "CandyMakerArmLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_CANDYMAKER, "CANDYMAKER_HEAD", "CandyMakerHead", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_CANDYMAKER, "CANDYMAKER_CANDY", "CandyMakerCandy", ToolAnimeType.Both);
        // The soup shop has its own body clip but reuses the dairy's four hand clips and its
        // DAIRY1 spatula part.
        _RegisterToolAnime(CharaAnime.Facility_SOUPSHOP, "HandFrontLeft", "facility00hand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_SOUPSHOP, "HandBackLeft", "facility00HandBack", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_SOUPSHOP, "HandMask", "facility00handBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_SOUPSHOP, "HandFrontRight", "facility00HandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_SOUPSHOP, "DAIRY1", "facility00spatula", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_CREPESHOP, "HandFrontRight", "crepeshop_hand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_CREPESHOP, "CREPESHOP_CREPE", "crepeshop_crepe", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_CREPESHOP, "CREPESHOP_SPREADER", "crepeshop_spreader", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_RAMENSHOP, "HandFrontLeft", "ramenshop_handback", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_RAMENSHOP, "HandFrontRight", "ramenshop_handfront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_RAMENSHOP, "LegFrontRight", "ramenshop_legfront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_RAMENSHOP, "RAMENSHOP_SIEVE", "ramenshop_sieve", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_RAMENSHOP, "RAMENSHOP_SIEVESPLASH", "ramenshop_sievesplash", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_DONUTSHOP, "DONUTSHOP_DONUT", "donutshop_donut", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_DONUTSHOP, "HandFrontLeft", "donutshop_armback", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_DONUTSHOP, "HandFrontRight", "donutshop_armfront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_DONUTSHOP, "LegFrontLeft", "donutshop_legback", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_DONUTSHOP, "LegFrontRight", "donutshop_legfront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_DRESSMAKER, "HandFrontRight", "DressMakerArmFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_DRESSMAKER, "Head", "DressMakerHead", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_DRESSMAKER, "Tail", "DressMakerTail", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_DRESSMAKER_PRE, "HandFrontRight", "DressMakerArmFront_Pre", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_DRESSMAKER_PRE, "Tail", "DressMakerTail_Pre", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_BENTO, "BentoHandBack", "Bento_handBack", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_BENTO, "BentoHandFront", "Bento_handFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_PASTASHOP, "HandFrontRight", "PastaShopArmFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_PASTASHOP, "HandBackRight", "PastaShopArmBack", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_PASTASHOP, "LegFrontRight", "PastaShopLegFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_PASTASHOP, "Ladle", "PastaShopOtama", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_GELATOSHOP, "HandFrontRight", "odenHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_GELATOSHOP, "Head", "oden_eyes", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_GELATOSHOP, "HandTool", "GELATOSHOP_icedisher", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_MUSHROOMSHOP, "HandFrontLeft", "hand_left", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_MUSHROOMSHOP, "HandFrontRight", "hand_right", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_MUSHROOMSHOP, "MUSHROOM0", "mushroom_back", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_MUSHROOMSHOP, "MUSHROOM1", "knife", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_MUSHROOMSHOP, "MUSHROOM2", "mushroom_flont", ToolAnimeType.Both);
        // The Water part clips for the three watering actions. Each matches its action's variant
        // ('water', 'waterlong', 'waterrepeat').
        _RegisterToolAnime(CharaAnime.Watering, "Water", "water", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.WateringLong, "Water", "waterlong", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.WateringRepeat, "Water", "waterrepeat", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Pickaxe, "pickax", "pickax", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.PickaxeNoSE, "pickax", "pickax", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Kuwa, "kuwa", "kuwa", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Hammer, "hamme", "hamme", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Chop, "ax", "ax", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Smoked, "smokedFan", "smokedFan", ToolAnimeType.Both);
        // This is Torch's prop entry, 'Torch' on the 'Torch' part. Its hand and mask entries come
        // later, near the end of the part registrations.
        _RegisterToolAnime(CharaAnime.Torch, "Torch", "Torch", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Gathering, "kumade", "kumade", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.GatheringFast, "kumade", "kumade_fast", ToolAnimeType.Both);
        // This is the only HALLOWEENPANROD entry. HalloweenPan's spatula is registered here, in
        // the closing block, not next to its four hand clips.
        _RegisterToolAnime(CharaAnime.HalloweenPan, "HALLOWEENPANROD", "facility00spatula", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Paint, "PaintBrush", "paint_back_brush", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Paint, "PaintHand", "paint_back_hand", ToolAnimeType.Both);
        // The bell actions use part names spelled 'HandRightFront', 'HandLeftBack', 'LegFront' and
        // 'TailBack'. These are distinct strings from 'HandFrontRight' and 'Tail' used elsewhere.
        _RegisterToolAnime(CharaAnime.RingBell, "HandRightFront", "joyaHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RingBell, "HandLeftBack", "joyaHandBack", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RingBell, "LegFront", "joyaLegFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RingBell, "TailBack", "joyaTail", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RingBell, "HandTool", "joyaRope", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SwingWoodenHammerBegin, "HandRightFront", "joyaBeginHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SwingWoodenHammerBegin, "LegFront", "joyaBeginLegFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SwingWoodenHammerBegin, "TailBack", "joyaBeginTail", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SwingWoodenHammerBegin, "HandTool", "joyaBeginRope", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SwingWoodenHammer, "HandRightFront", "joya_preHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SwingWoodenHammer, "HandLeftBack", "joya_preHandBack", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SwingWoodenHammer, "LegFront", "joya_preLegFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SwingWoodenHammer, "TailBack", "joya_preTail", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SwingWoodenHammer, "HandTool", "joya_preRope", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SwingWoodenHammerAct, "HandRightFront", "joyaHandFront_performance", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SwingWoodenHammerAct, "HandLeftBack", "joyaHandBack_performance", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SwingWoodenHammerAct, "LegFront", "joyaLegFront_performance", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SwingWoodenHammerAct, "TailBack", "joyaTail_performance", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SwingWoodenHammerAct, "HandTool", "joyaRope_performance", ToolAnimeType.Both);
        // Each ski action drives the same five ski parts.
        _RegisterToolAnime(CharaAnime.SkiTurnLeft, "SkiPlate", "skiPlateLeftTurn", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SkiTurnLeft, "SkiBoot", "skiBootLeftTurn", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SkiTurnLeft, "SkiArmFront", "skiArmFrontLeftTurn", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SkiTurnLeft, "SkiStickBack", "skiStickBackTurn", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SkiTurnLeft, "SkiStickFront", "skiStickFrontTurn", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SkiTurnRight, "SkiPlate", "skiPlateLeftTurn", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SkiTurnRight, "SkiBoot", "skiBootLeftTurn", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SkiTurnRight, "SkiArmFront", "skiArmFrontLeftTurn", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SkiTurnRight, "SkiStickBack", "skiStickBackTurn", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SkiTurnRight, "SkiStickFront", "skiStickFrontTurn", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SkiJump, "SkiPlate", "skiPlateJump", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SkiJump, "SkiBoot", "skiBootJumpTurn", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SkiJump, "SkiArmFront", "skiArmFrontJump", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SkiJump, "SkiStickBack", "skiStickBackJump", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SkiJump, "SkiStickFront", "skiStickFrontJump", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SkiLeft, "SkiPlate", "skiPlateLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SkiLeft, "SkiBoot", "skiBootLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SkiLeft, "SkiArmFront", "skiArmFrontLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SkiLeft, "SkiStickBack", "skiStickBack", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SkiLeft, "SkiStickFront", "skiStickFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SkiRight, "SkiPlate", "skiPlateLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SkiRight, "SkiBoot", "skiBootLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SkiRight, "SkiArmFront", "skiArmFrontLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SkiRight, "SkiStickBack", "skiStickBack", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SkiRight, "SkiStickFront", "skiStickFront", ToolAnimeType.Both);
        // The truck actions use their own Truck* parts. TruckEnd registers hand, leg and ear clips
        // but no TruckTail.
        _RegisterToolAnime(CharaAnime.TruckThrow, "TruckHand", "truck_FrontHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.TruckThrow, "TruckLeg", "truck_FrontLeg", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.TruckThrow, "TruckTail", "truck_Tail", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.TruckThrow, "TruckEar", "truck_Ear", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.TruckBegin, "TruckHand", "truck_FrontHand_Begin", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.TruckBegin, "TruckLeg", "truck_FrontLeg_Begin", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.TruckBegin, "TruckTail", "truck_Tail_Begin", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.TruckBegin, "TruckEar", "truck_Ear_Begin", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.TruckEnd, "TruckHand", "truck_FrontHand_End", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.TruckEnd, "TruckLeg", "truck_FrontLeg_End", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.TruckEnd, "TruckEar", "truck_Ear_End", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.JumpWithScoop1, "TruckScoop", "truck_Scoop", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.JumpWithScoop2, "TruckScoop", "truck_Scoop", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.JumpWithScoop3, "TruckScoop", "truck_Scoop", ToolAnimeType.Both);
        // Clips for the 'Reflection' part. Their names are separate strings from the body clips,
        // such as 'jumpfront1' against 'jumpFront01', so each must match its own clip.
        _RegisterToolAnime(CharaAnime.ReflectionWaitFront, "Reflection", "waitflont", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionWaitBack, "Reflection", "waitback", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionWalkFront, "Reflection", "walk", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionWalkBack, "Reflection", "backwalk", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionGlad, "Reflection", "glad_reflection", ToolAnimeType.Both);
        // ReflectionCrouch has a hand clip like Crouch, and its Reflection clip is
        // 'crouch_with_hand'.
        _RegisterToolAnime(CharaAnime.ReflectionCrouch, "HandFrontRight", "crouch_Hand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionCrouch, "Reflection", "crouch_with_hand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionSleepBegin, "Reflection", "sleepBegin", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionSleepEnd, "Reflection", "sleepEnd", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionSleeping, "Reflection", "sleeping", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionSigPose, "Reflection", "sig_pose", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionSigPoseReserve, "Reflection", "sig_pose_reserve", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionJumpFront1, "Reflection", "jumpfront1", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionJumpBack1, "Reflection", "jumpback1", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionJumpFront2, "Reflection", "jumpfront2", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionJumpBack2, "Reflection", "jumpback2", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionJumpFront3, "Reflection", "jumpfront3", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionJumpBack3, "Reflection", "jumpback3", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionHalfSittingBack, "Reflection", "halfSittingBack", ToolAnimeType.Both);
        // Only the front rope-hang action has part entries, on the destroy hand parts.
        // RopeHangOnBack has a body clip only.
        _RegisterToolAnime(CharaAnime.RopeHangOnFront, "DestroyHandRight", "ropeHangOnFrontHandRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RopeHangOnFront, "DestroyHandLeft", "ropeHangOnFrontHandLeft", ToolAnimeType.Both);
        // These are Watering's hand and mask clips, reused for Torch.
        _RegisterToolAnime(CharaAnime.Torch, "HandMask", "wateringHandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Torch, "HandFrontRight", "wateringHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_SMOKING, "SMOKING0", "smokedFan", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_GRILL, "GRILL0", "spatula", ToolAnimeType.Both);
        // GRILL1 is registered only here. It plays 'grillhand', the same clip the grill plays on
        // HandFrontLeft.
        _RegisterToolAnime(CharaAnime.Facility_GRILL, "GRILL1", "grillhand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_BLENDER, "BLENDER0", "mixerFoot", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_BLENDER, "BLENDER1", "mixerPedal", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_POT, "POT0", "wood", ToolAnimeType.Both);
        // Sound cues: action, frame, effect. Only the seven calls here create entries, so every
        // other action, including the '...Mute' and '...NoSE' twins, has no entry in
        // soundDefTable. Both Angry and ShortAngry start CatTapAngry on frame 0, the first frame.
        _RegisterPlaySound(CharaAnime.Angry, 0, SoundManager.SE.CatTapAngry);
        _RegisterPlaySound(CharaAnime.ShortAngry, 0, SoundManager.SE.CatTapAngry);
        _RegisterPlaySound(CharaAnime.Surprise, 0, SoundManager.SE.CatTap);
        // Pickaxe is the only one of the three 'destroy' actions with a sound: RockBreak on frame
        // 6. PickaxeNoSE and Kuwa use the same body clip and get nothing here.
        _RegisterPlaySound(CharaAnime.Pickaxe, 6, SoundManager.SE.RockBreak);
        // Chop fires TreeRemove three times, on frames 3, 9 and 15, six frames apart. Each frame
        // is its own key in Chop's inner table. Registering another sound on one of these frames
        // for Chop would collide with the existing key rather than add a fourth cue.
        _RegisterPlaySound(CharaAnime.Chop, 3, SoundManager.SE.TreeRemove);
        _RegisterPlaySound(CharaAnime.Chop, 9, SoundManager.SE.TreeRemove);
        _RegisterPlaySound(CharaAnime.Chop, 15, SoundManager.SE.TreeRemove);
        // Outfit variants: action, option name, variant clip. Only four actions get an 'Apron'
        // variant, and every other action has no entry under that option. The option name must
        // match the 'Apron' colour key above exactly.
        _RegisterOptionAnime(CharaAnime.Wait, "Apron", "APRON_waitfront");
        // Each option call passes a single clip name, 'APRON_waitfront' for Wait and
        // 'APRON_runBack' for Run, even though both actions register a front and a back body clip.
        _RegisterOptionAnime(CharaAnime.Run, "Apron", "APRON_runBack");
        _RegisterOptionAnime(CharaAnime.Glad, "Apron", "APRON_glad");
        // GladMute points at the same apron clip as Glad, just as it shares Glad's body clip.
        _RegisterOptionAnime(CharaAnime.GladMute, "Apron", "APRON_glad");
        // Accessory placement: body clip name, which hand, and the part that carries the
        // accessory. The first argument is a body clip name, not a CharaAnime, so it is not tied
        // to one action. 'repair' maps the left hand to FishingHand and the right hand to
        // FishingHandR, the same two parts that RepairRod animates with 'repairLeftHand' and
        // 'repairRightHand'.
        _RegisterAccessorySpecificSprite("repair", Accessory.SpecificPartType.LeftHand, "FishingHand");
        _RegisterAccessorySpecificSprite("repair", Accessory.SpecificPartType.RightHand, "FishingHandR");
        // 'sit_side_shake_hand' is the body clip of both SitSide_ShakeHand and
        // SitSide_ShakeHandWithoutTail. Both animate HandFrontRight with 'sit_side_hand_shake', so
        // this one entry fits both.
        _RegisterAccessorySpecificSprite("sit_side_shake_hand", Accessory.SpecificPartType.RightHand, "HandFrontRight");
        // 'farmCare_01' is FarmCare's body clip. This maps the right hand to HandFrontRight, the
        // part FarmCare animates with 'farmCareHandFront'.
        _RegisterAccessorySpecificSprite("farmCare_01", Accessory.SpecificPartType.RightHand, "HandFrontRight");
        // 'build_02' is the body clip of Hammer, HammerNoTool and StarCake_Low_Front_00. All three
        // animate HandFrontRight with 'buildHand'.
        _RegisterAccessorySpecificSprite("build_02", Accessory.SpecificPartType.RightHand, "HandFrontRight");
        // Both hands map to the single FoodHand part, which Food animates with 'foodhand'.
        // Whatever is placed for the left hand and for the right hand therefore lands on the same
        // part.
        _RegisterAccessorySpecificSprite("foodBase", Accessory.SpecificPartType.RightHand, "FoodHand");
        _RegisterAccessorySpecificSprite("foodBase", Accessory.SpecificPartType.LeftHand, "FoodHand");
        // 'oden' is the body clip of both Facility_ODENSTAND and Facility_GELATOSHOP. Both animate
        // HandFrontRight with 'odenHandFront', so this one entry covers both.
        _RegisterAccessorySpecificSprite("oden", Accessory.SpecificPartType.RightHand, "HandFrontRight");
        // 'ChoclateFondueBody' is the body clip of Facility_CHOCOLATEFACTORY only. That facility
        // animates HandFrontRight with 'ChocolateaFondueHandFront'.
        _RegisterAccessorySpecificSprite("ChoclateFondueBody", Accessory.SpecificPartType.RightHand, "HandFrontRight");
        // For 'bbqbase' the right hand is the BBQGRILL0 part, not HandFrontRight. Both actions
        // using this body clip, Facility_BBQGRILL and BBQPotate, drive BBQGRILL0 with 'bbqte' and
        // register no HandFrontRight clip.
        _RegisterAccessorySpecificSprite("bbqbase", Accessory.SpecificPartType.RightHand, "BBQGRILL0");
        // The non-looping clip uses HandFrontRight instead. EatFood and EatFoodWait animate that
        // part with 'bbqteNonLoop' and 'bbqteWait'.
        _RegisterAccessorySpecificSprite("bbqbaseNonLoop", Accessory.SpecificPartType.RightHand, "HandFrontRight");
        // 'cookingbase' serves Trumpet, Facility_KITCHEN and Facility_MUSHROOMSHOP. Each of them
        // animates HandFrontLeft with 'hand_left' and HandFrontRight with 'hand_right'.
        _RegisterAccessorySpecificSprite("cookingbase", Accessory.SpecificPartType.LeftHand, "HandFrontLeft");
        _RegisterAccessorySpecificSprite("cookingbase", Accessory.SpecificPartType.RightHand, "HandFrontRight");
        // Only this studio's right hand has its own clip ('jewelry_hand_right'). The left hand
        // reuses 'hand_left' from the cooking actions.
        _RegisterAccessorySpecificSprite("jewelry_studio", Accessory.SpecificPartType.LeftHand, "HandFrontLeft");
        _RegisterAccessorySpecificSprite("jewelry_studio", Accessory.SpecificPartType.RightHand, "HandFrontRight");
    }
}
