/*
 * Replays the default exSpriteAnimation clip after a random delay, then picks a new delay.
 * randomTime starts at zero, so the first Update plays the clip at once.
 */
using UnityEngine;

public class RandomAnimation : MonoBehaviour {

    [SerializeField]
    private float minTime = 10;
    [SerializeField]
    private float maxTime = 30;
    private exSpriteAnimation spriteAnimation;
    private float deltaTime;
    private float randomTime;

    // Use this for initialization
    void Start () {
        spriteAnimation = GetComponent<exSpriteAnimation>();
    }
	
	// Update is called once per frame
	void Update () {

        if(spriteAnimation == null)
        {
            return;
        }
        deltaTime += Time.deltaTime;
	    if(deltaTime >= randomTime)
        {
            spriteAnimation.Play(spriteAnimation.defaultAnimation.name);
            SetRandomTime();
            ReSetDeltaTime();
        }
	}

    void SetRandomTime()
    {
        // The int overload of Range leaves out the maximum, so 10 and 30 give whole-second delays
        // from 10 to 29.
        randomTime = UnityEngine.Random.Range((int)minTime, (int)maxTime);
    }
    void ReSetDeltaTime()
    {
        deltaTime = 0;
    }
}
