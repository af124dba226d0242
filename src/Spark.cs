/*
 * Moves one pooled firework particle and fades it out, reading timing and scale settings from its
 * parent Fireworks. Reset activates it and sets motion, colors and trail. FixedUpdate integrates
 * velocity, and Update ages the particle, deactivating it and notifying the parent once sparkTime
 * passes. drag defaults to zero, so until Reset runs, each physics step zeroes the velocity.
 */
using UnityEngine;

public class Spark : MonoBehaviour {
	private	float	time;
	[SerializeField]
	private	Fireworks	parent;
	[SerializeField]
	private	SpriteRenderer	bodyRenderer;
	[SerializeField]
	private	TrailRenderer	trailRenderer;
	private	float	startWidth, endWidth;
	private	Color	bodyColor;
	private	Vector3	velocity;
	private	Vector3	gravity	= Vector3.down;
	private	float	drag;
	private GameObject scaleObj;
    private Vector3 scale;
    private Vector3 beginBodyScale = Vector3.one;

    private float trailTime = -1.0f;

#pragma warning disable 0618

    /// <summary>
    /// Caches the unscaled trail widths and inserts a BodyParent object above the body sprite,
    /// starting at the body's scale, so Update can rescale it without touching the sprite's own
    /// transform.
    /// </summary>
    void Awake()
    {
        if(trailRenderer != null) {
            startWidth	= trailRenderer.startWidth;
            endWidth	= trailRenderer.endWidth;

        }
        if (bodyRenderer != null) {
            scaleObj = new GameObject("BodyParent");
            scaleObj.transform.parent = bodyRenderer.transform.parent;
            scaleObj.transform.localPosition = Vector3.zero;
            bodyRenderer.transform.parent = scaleObj.transform;
            scaleObj.transform.localScale = beginBodyScale = bodyRenderer.transform.localScale;
        }
    }

    /// <summary>
    /// drag multiplies velocity once per fixed step: 0.9 leaves 90% of the speed after each step,
    /// and 1 keeps it all.
    /// </summary>
    void FixedUpdate () {
		float	s	= Time.fixedDeltaTime;

		velocity	+= gravity * s;
		velocity	*= drag;

		transform.localPosition	+= velocity * s;
	}

    public void Reset(Vector3 localPosition, Vector3 velocity, float gravityMultiplier, float drag, Vector3 scale, Color color, Color trailColor, float trailTime) {
		gameObject.SetActive (true);

		transform.localPosition	= localPosition;

        this.scale = scale;
        if (trailRenderer != null) {

            float	s	= scale.x;
            trailRenderer.startWidth	= s * startWidth;
            trailRenderer.endWidth	= s * endWidth;

            trailRenderer.material = SimpleColorTexture.GetMaterial(trailRenderer.sharedMaterial, trailColor);
        }
		this.velocity	= velocity;
		this.drag	= drag;

        this.trailTime = trailTime;

        time		= 0.0f;
		bodyColor	= color;
        if (bodyRenderer != null) {
            bodyRenderer.color = color;
        }
        if (trailRenderer != null) {
            trailRenderer.startWidth	= startWidth;
            trailRenderer.endWidth	= endWidth;
            // Trail time is made negative here; the next Update restores trailTime if it is
            // positive.
            trailRenderer.time = -1;
        }

        // Replaces the default Vector3.down with scaled scene gravity.
        gravity = Physics.gravity * gravityMultiplier;
	}

	public void DisableTrail() {
		trailRenderer.enabled	= false;
	}
	
	private void _SetAlpha(float a) {
		Color	ca	= bodyColor;
		ca.a	*= a;
        if (bodyRenderer != null) {
            bodyRenderer.color = ca;
        }
	}
	
	private void Update () {
        if (trailRenderer != null && trailRenderer.time < 0 && trailTime > 0) { 
            trailRenderer.time = trailTime;
	    }
        time	+= Time.deltaTime;

        // Body scale becomes the parent's multiplier times the scale captured in Awake.
        if (parent.enableChangeScaleFromLimit && bodyRenderer != null) {
            scaleObj.transform.localScale = parent.sparkBodySizeScale * beginBodyScale;
        }
        
        if(time> parent.sparkTime)
        {
            // Deactivating stops further Update calls before the parent is told.
            gameObject.SetActive(false);
            parent.NotifySparkInactive();
        }
        else if(time> parent.sparkFadeoutTime)
        {
            // Alpha fades linearly between sparkFadeoutTime and sparkTime. Example: with fadeout
            // 1, sparkTime 2 and time 1.5, a = 0.5, which halves body alpha and sets trail widths
            // to half times scale.x.
            float a = (time - parent.sparkFadeoutTime) / (parent.sparkTime - parent.sparkFadeoutTime);
            a = 1f - Mathf.Clamp01(a);
            _SetAlpha(a);
            if (trailRenderer != null) {
                float s = scale.x;
                trailRenderer.startWidth = startWidth * (a * s);
                trailRenderer.endWidth = endWidth * (a * s);
            }
        }
	}
}
