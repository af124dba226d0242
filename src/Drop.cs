/*
 * One droplet spawned and recycled by RippleManager. Setup draws a random lifetime, start offset,
 * velocity and size from the manager's settings. Each frame the drop falls under gravity, lerps
 * color and scale by its life fraction and turns to face its direction of travel. When its life
 * runs out it hands itself back through Release.
 */
using UnityEngine;

public class Drop : MonoBehaviour
{
	[SerializeField]
	exSprite					sprite;

	float						t;
	float						lifeTime;
	float						beginScale;
	float						lastScale;

	Vector3						basePosition;
	Vector3						position;
	Vector3						speed;

	Vector3						beforePosition		= Vector3.zero;

	RippleManager				manager;
	Vector2						baseScale;

	void Awake()
	{
		baseScale				= sprite.scale;
	}

	public void Setup(RippleManager manager)
	{
		this.manager			= manager;

		t						= 0;
		lifeTime				= Random.Range(manager.minLifeTime, manager.maxLifeTime);

		// The origin is captured once, so the drop does not follow the manager after spawning.
		basePosition			= manager.transform.position;

		position				= new Vector3(Random.Range(-manager.beginPositionX, manager.beginPositionX) + manager.beginPositionOffsetX,
											Random.Range(-manager.beginPositionY, manager.beginPositionY) + manager.beginPositionOffsetY,
											0.0f);
		position				= Vector3.Scale(position, manager.transform.lossyScale);

		var rotation			= manager.transform.rotation;

		speed					= rotation * manager.speed + Random.insideUnitSphere * manager.randomRange;

		position				= rotation * position;

		// Flips the sprite vertically for leftward travel so it stays upright when rotated to face
		// its motion.
		baseScale.y				= Mathf.Sign(speed.x) > 0 ? Mathf.Abs(baseScale.y) : -Mathf.Abs(baseScale.y);

		beginScale				= Random.Range(manager.minFirstScale, manager.maxFirstScale);
		lastScale				= beginScale * manager.lastScale;
		// Set one velocity step behind the origin, so the rotation from the first _Update already
		// points roughly along the starting velocity.
		beforePosition			= basePosition - manager.worldRotate * speed;

		_Update(0, 0);
	}

	void _Update(float dt, float a)
	{
		Color color				= Color.Lerp(manager.beginColor, manager.endColor, a);

		sprite.scale			= baseScale * Mathf.Lerp(beginScale, lastScale, a);
		sprite.color			= color;

		speed					+= manager.gravity * dt;
		position				+= speed * dt;

		// Offsets are kept in local space and rotated into world space each frame; the facing
		// comes from the move since the last frame.
		transform.position		= basePosition + manager.worldRotate * position;

		Vector2 diff			= transform.position - beforePosition;

		transform.rotation		= Quaternion.FromToRotation(Vector3.right, diff);

		beforePosition			= transform.position;

	}

	void Update()
	{
		float dt				= Time.deltaTime;
		t						+= dt;

		if (t > lifeTime)
		{
			manager.Release(this);
			return ;
		}

		float a					= t / lifeTime;

		_Update(dt, a);
	}
}
