/*
 * Has a cat hop onto the cloud house, bounce on it and hop off again. DecopartsRoutine derives the
 * entry, step and sit positions from the decoration's local position plus the routine parameter.
 * It plays the decoration's tap animation during the first wait, then runs _JumpTo, three to five
 * _Jump bounces and _JumpFrom in sequence before walking back to the entry point. The bounces
 * share velocity, positionY and basePositon as fields, so each _Jump resumes the motion where the
 * previous one stopped. The shadow child is offset against each bounce, and the decoration is
 * squashed whenever positionY is at or below zero.
 */
using System.Collections;
using ex2D;
using UnityEngine;

public class CharacterState_Decoparts_RideCloudHouse : CharacterState_DecopartsBase
{
    private const string SHADOW_NAME = "Shadow";
    private CloudHouse m_Deco;
    private CloudHouse.RoutineParam m_Param;
    private Vector3 m_BasePos;
    private Vector3 m_EntryPos;
    private Vector3 m_ActionPos;
    private Vector3 m_SitPos;
    private Vector3 shadowLocalPosition;
    private Transform shadow;
    /// <summary>
    /// These are the vertical speed and height of the bounce relative to basePositon. They are
    /// reset before the first bounce and carried across _Jump calls.
    /// </summary>
    private float velocity;
    private float positionY;
    private Vector3 basePositon = Vector3.zero;

    public CharacterState_Decoparts_RideCloudHouse(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_RideCloudHouse)
    {
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        this.RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
        this.animeManager.SetActiveShadow(true);
        this.RestoreShadow();
        this.playing = false;
        yield return null;
    }

    public override void OnFinished()
    {
        base.OnFinished();
        this.animeManager.SetActiveShadow(true);
        this.RestoreShadow();
        if (this.m_Deco != null)
        {
            this.m_Deco.FinishRiding();
        }
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        this.m_Deco = (CloudHouse) this.decoparts;
        this.m_Param = (CloudHouse.RoutineParam) param_;
        this.m_BasePos = this.decoparts.transform.localPosition;
        this.m_EntryPos = this.m_BasePos + this.m_Param.entryPoint;
        this.m_ActionPos = this.m_BasePos + this.m_Param.stepPoint;
        this.m_SitPos = this.m_BasePos + this.m_Param.sitPoint;
        // The character needs a child named Shadow. Transform.Find returns null when there is
        // none, and the next line reads from the result.
        this.shadow = this.character.transform.Find(SHADOW_NAME);
        this.shadowLocalPosition = this.shadow.localPosition;
        this.SetDirection(false);
        this.RunAsyncAndBlockedResume(_FirstStayAnimation(this.m_Param.stayAnimTime), null, null);
        this.animeManager.PlayLoop(CharaAnime.Wait, false);
        yield return null;
        this.WaitForSecond(0.5f);
        yield return null;
        this.animeManager.SetActiveShadow(false);
        this.playing = true;
        this.RunAsyncAndBlockedResume(this._JumpTo(), null, null);
        yield return null;
        // The bounce origin is wherever _JumpTo left the cat, and the motion starts from rest at
        // height zero.
        this.basePositon = base.GetPosition();
        this.positionY = 0f;
        this.velocity = 0f;
        // The int overload of Random.Range excludes 6, giving 3, 4 or 5 bounces. An abort cuts the
        // series short, but _JumpFrom still runs.
        for (int jumpCount = UnityEngine.Random.Range(3, 6); jumpCount > 0; jumpCount--)
        {
            if (this.RequestingAbort())
            {
                break;
            }
            this.RunAsyncAndBlockedResume(this._Jump(), null, null);
            yield return null;
        }
        this.RunAsyncAndBlockedResume(this._JumpFrom(), null, null);
        yield return null;
        this.playing = false;
        this.animeManager.SetActiveShadow(true);
        this.GotoWalkLinerNoNormalize(this.m_EntryPos, null, 1f);
        yield return null;
    }

    private IEnumerator _JumpTo()
    {
        // A quadratic curve from the entry to the step point. Its control point sits at their
        // midpoint raised by twice JumpVector, which forms the arc of the hop.
        Bezier2 bezier = new Bezier2(this.m_EntryPos, ((this.m_EntryPos + this.m_ActionPos) * 0.5f) + (Character.JumpVector * 2f), this.m_ActionPos);
        // Facing comes from whether the house is turned and from which side of the step point the
        // entry lies on.
        if (this.m_Deco.IsTurned())
        {
            this.character.Direction = (this.m_EntryPos.x > this.m_ActionPos.x) ? Character.DIRECTION.BackLeft : Character.DIRECTION.FrontRight;
        }
        else
        {
            this.character.Direction = (this.m_EntryPos.x < this.m_ActionPos.x) ? Character.DIRECTION.BackRight : Character.DIRECTION.FrontLeft;
        }
        this.PlayAnimeAsync(CharaAnime.Jump1, false);
        yield return null;
        if (this.m_Deco.IsTurned())
        {
            this.character.Direction = (this.m_EntryPos.x > this.m_ActionPos.x) ? Character.DIRECTION.BackLeft : Character.DIRECTION.FrontRight;
        }
        else
        {
            this.character.Direction = (this.m_EntryPos.x < this.m_ActionPos.x) ? Character.DIRECTION.BackRight : Character.DIRECTION.FrontLeft;
        }
        base.animeManager.Play(CharaAnime.Jump2, null, false);
        float limit = base.animeManager.GetAnimeLength(CharaAnime.Jump2);
        float now = 0f;
        // Flight time is the Jump2 animation length. now / limit runs from 0 to just under 1, so
        // the cat is snapped to the curve's end afterwards. With a 0.5 s animation, 0.25 s in
        // evaluates the curve at 0.5.
        while (now < limit)
        {
            this.SetPosition(bezier.GetPointAtTime(now / limit));
            now += Time.deltaTime;
            yield return null;
        }
        this.PlayAnimeAsync(CharaAnime.Wait, false);
        this.SetPosition(bezier.GetPointAtTime(1f));
        yield return null;
        this.SetDirection(true);
        this.PlayAnimeAndMoveAsync(CharaAnime.Sitdown, this.m_SitPos, -1f);
        this.WaitForSecond(0.3f);
        yield return null;
    }

    private IEnumerator _JumpFrom()
    {
        // Bouncing moves the cat away from the step point, so it is put back there first. The
        // return curve then mirrors _JumpTo, and each facing is the opposite of the one used
        // there.
        this.SetPosition(this.m_ActionPos);
        Bezier2 bezier = new Bezier2(this.m_ActionPos, ((this.m_ActionPos + this.m_EntryPos) * 0.5f) + (Character.JumpVector * 2f), this.m_EntryPos);
        if (this.m_Deco.IsTurned())
        {
            this.character.Direction = (this.m_EntryPos.x > this.m_ActionPos.x) ? Character.DIRECTION.FrontRight : Character.DIRECTION.BackLeft;
        }
        else
        {
            this.character.Direction = (this.m_EntryPos.x < this.m_ActionPos.x) ? Character.DIRECTION.FrontLeft : Character.DIRECTION.BackRight;
        }
        base.animeManager.Play(CharaAnime.Jump1, null, false);
        yield return null;
        // The take-off animation runs its full length before the cat leaves the house.
        float limit = base.animeManager.GetAnimeLength(CharaAnime.Jump1);
        this.WaitForSecond(limit);
        yield return null;
        if (this.m_Deco.IsTurned())
        {
            this.character.Direction = (this.m_EntryPos.x > this.m_ActionPos.x) ? Character.DIRECTION.FrontRight : Character.DIRECTION.BackLeft;
        }
        else
        {
            this.character.Direction = (this.m_EntryPos.x < this.m_ActionPos.x) ? Character.DIRECTION.FrontLeft : Character.DIRECTION.BackRight;
        }
        base.animeManager.Play(CharaAnime.Jump2, null, false);
        float limit2 = base.animeManager.GetAnimeLength(CharaAnime.Jump2);
        float now = 0f;
        while (now < limit2)
        {
            this.SetPosition(bezier.GetPointAtTime(now / limit2));
            now += Time.deltaTime;
            yield return null;
        }
        this.SetPosition(this.m_EntryPos);
        this.PlayAnimeAsync(CharaAnime.Jump3, false);
        yield return null;
    }

    protected IEnumerator _Jump()
    {
        // Param2 feeds the depth term while the cat sinks, and Param3 the push while it rises
        // below zero.
        this.RunAsyncAndBlockedResume(_Jump(this.m_Deco.Param2, this.m_Deco.Param3), null, null);
        yield return null;
    }

    protected IEnumerator _Jump(float upParam, float downParam)
    {
        bool quit1;
        bool quit2;
        float param1;
        float param2;
        float param3;
        float param4;
        float param5;
        float param6;
        quit1 = false;
        quit2 = false;
        param1 = this.m_Deco.Param1;
        param2 = upParam * Random.Range(0.5f, 0.7f);
        param3 = downParam * Random.Range(0.5f, 0.7f);
        param4 = this.m_Deco.Param4;
        param5 = this.m_Deco.Param5;
        param6 = this.m_Deco.Param6;
        // One frame's delta time is captured once, so every frame of this bounce advances by the
        // same step whatever the real frame time. Each step is split into 16 substeps.
        float dt = Time.deltaTime;
        while (true)
        {
            int partition = 16;
            float dt2 = dt / ((float) partition);
            for (int i = 0; i < partition; i++)
            {
                // Above zero only param1 acts. At or below zero with velocity not positive, param1
                // plus a depth term (positionY * param2) acts. Rising while still below zero uses
                // param3. param2 and param3 are the caller's values times a random 0.5 to 0.7, so
                // each bounce differs.
                if (this.positionY > 0f)
                {
                    this.velocity += param1 * dt2;
                    // quit1 records that the cat has been above zero, and quit2 that it later rose
                    // from below zero. The bounce ends on the first substep that finds the cat
                    // above zero after both flags are set, and the next _Jump picks up from there.
                    quit1 = true;
                    if (quit2)
                    {
                        yield break;
                    }
                }
                else if (this.velocity <= 0f)
                {
                    this.velocity += (param1 + (this.positionY * param2)) * dt2;
                }
                else
                {
                    this.velocity += param3 * dt2;
                    if (quit1)
                    {
                        quit2 = true;
                    }
                }
                this.positionY += this.velocity * dt2;
            }
            Vector3 jump = Character.JumpVector;
            if (this.positionY > 0f)
            {
                this.decoparts.transform.localScale = Vector3.one;
            }
            else
            {
                // The squash ratio is depth over param4, capped at param5. A ratio of 0.1 with
                // param6 of 0.5 gives a scale of (0.95, 0.9, 1). While squashed, the z part of
                // JumpVector is dropped.
                float r = Mathf.Min((float) (this.positionY / param4), param5);
                this.decoparts.transform.localScale = new Vector3(1f - (r * param6), 1f - r, 1f);
                jump.z = 0f;
            }
            Vector3 pos = jump * this.positionY;
            base.SetPosition(pos + this.basePositon);
            // The shadow child is moved by the opposite of the bounce offset, so it keeps its
            // place relative to the base position.
            this.shadow.localPosition = this.shadowLocalPosition - pos;
            yield return null;
        }
    }

    protected IEnumerator _FirstStayAnimation(float animTime)
    {
        CloudHouse decoRide = (CloudHouse) this.decoparts;
        float now = 0f;
        float limit = animTime;
        // After starting the tap animation, this routine only counts off animTime seconds.
        decoRide.PlayTapAnimation();
        while (now < limit)
        {
            now += Time.deltaTime;
            yield return null;
        }
    }
}
