/*
 * Runs an intro scene in which a star character flies in, speaks seven captions over a horizontal
 * strip of story pictures, and later falls away. SetupPictureStory must run first, because it
 * fills the caption list and textures that PictureStory reads. PlayPictureStory then starts that
 * coroutine. It waits on taps and drives the strip through _SetPictureStory, which takes one
 * fractional progress value from -1 (intro) up to the last picture index. Each caption adds to
 * starSayTime, which Update drains to keep the star's talk animation running. Holding a press
 * doubles the speed of caption fades, picture moves and the talk timer. Callers poll
 * IsPictureStoryPlaying and IsFalling to learn when each phase ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OpeningSecond : MonoBehaviour
{
	/// <summary>
	/// exSprite of each entry in stories, in the same order, so index i means the same picture in
	/// both arrays.
	/// </summary>
	private exSprite[] storySprites;
	private AsyncOperation loadingAsyncOperation;
	/// <summary>
	/// Star's local position captured in Awake; _Reset puts the star back there.
	/// </summary>
	private Vector3 starFirstPosition;

	[SerializeField]
	private Color32 pictureFadeInColor;

	[SerializeField]
	private Color32[] colorTable;

	[SerializeField]
	private Color skyColorUp;

	[SerializeField]
	private Color skyColorBottom;

	[SerializeField]
	private TextMesh textMesh;

	[SerializeField]
	private ShootingStarManager shootingStarManager;

	[SerializeField]
	private Transform sky;

	[SerializeField]
	private MeshFilter bgMeshFilter;

	[SerializeField]
	private Transform storyBox;

	[SerializeField]
	private Transform[] stories;

	[SerializeField]
	private Transform objects;

	[SerializeField]
	private GameObject hoshiPrefab;

	[SerializeField]
	private Transform star;

	[SerializeField]
	private exSpriteAnimation starAnime;

	[SerializeField]
	private Transform storyBoxStartPosition;

	/// <summary>
	/// Last value passed to _SetPictureStory, stored before clamping.
	/// </summary>
	[SerializeField]
	private float pictureStoryProgress = -1f;

	[SerializeField]
	private float stopEmitShootingStar = 3.5f;

	[SerializeField]
	private float starOutTime = 3f;

	[SerializeField]
	private float starInTime = 2f;

	[SerializeField]
	private iTween.EaseType starOutEaseType = iTween.EaseType.linear;

	[SerializeField]
	private iTween.EaseType starInEaseType = iTween.EaseType.linear;

	[SerializeField]
	private float changeTime = 0.5f;

	[SerializeField]
	private int hoshiCount = 50;

	[SerializeField]
	private float hoshiFreqMin = 1f;

	[SerializeField]
	private float hoshiFreqMax = 3f;

	[SerializeField]
	private float hoshiSizeMin = 0.7f;

	[SerializeField]
	private float hoshiSizeMax = 2f;

	[SerializeField]
	private float hoshiA = 1f;

	[SerializeField]
	private float textFadeTime = 0.5f;

	[SerializeField]
	private Transform m_starRoot;

	[SerializeField]
	private Renderer m_bgRenderer;

	private List<string> m_talkTextList = new List<string>();

	[SerializeField]
	private Transform m_cloudRoot;

	[SerializeField]
	private List<Renderer> m_storyPictureList;

	[SerializeField]
	private Star m_star;

	/// <summary>
	/// Background width in local units; Awake derives the height from it and the screen aspect.
	/// </summary>
	private readonly float BG_BASE_POS_X = 1600f;

	private readonly float CLOUD_BASE_POS_X = 782f;

	private readonly float CLOUD_BASE_POS_Y = 504f;

	[SerializeField]
	private Material m_FriendMaterial;

	/// <summary>
	/// Seconds of talk animation still owed: _StarSay adds to it and _SetStarAnime counts it down.
	/// </summary>
	private float starSayTime;

	/// <summary>
	/// Whether the previous _Tap call saw a touch or mouse press, used for edge detection.
	/// </summary>
	private bool beforeTouched;

	/// <summary>
	/// Number of consecutive _Skip calls that saw a press held.
	/// </summary>
	private int downCount;

	public bool IsPictureStoryPlaying
	{
		get;
		private set;
	}

	public bool IsFalling
	{
		get;
		private set;
	}

	public float FallingProgress
	{
		get;
		private set;
	}

	public OpeningSecond()
	{
	}

	private void Awake()
	{
		// Keeps the background 1600 wide with the screen's aspect: on a 1920x1080 screen the
		// height is 1600 / 1920 * 1080 = 900.
		this.m_bgRenderer.transform.localScale = new Vector3(this.BG_BASE_POS_X, this.BG_BASE_POS_X / (float)Screen.width * (float)Screen.height, 1f);
		// Cloud height shrinks with the aspect the same way, e.g. 504 * 1080 / 1920 = 283.5.
		this.m_cloudRoot.localPosition = new Vector3(this.CLOUD_BASE_POS_X, this.CLOUD_BASE_POS_Y * ((float)Screen.height / (float)Screen.width), 1f);
		this.storyBox.gameObject.SetActive(false);
		this.textMesh.gameObject.SetActive(false);
		this.starFirstPosition = this.star.localPosition;
		this.star.gameObject.SetActive(false);
		this._SetTextAlpha(0f);
		// Every entry in stories needs an exSprite, or the tint loop below throws on null.
		this.storySprites = Array.ConvertAll<Transform, exSprite>(this.stories, (Transform trans) => {
			return trans.GetComponent<exSprite>();
		});
		exSprite[] sprites = this.storySprites;
		for (int i = 0; i < sprites.Length; i++)
		{
			// Pictures start tinted with pictureFadeInColor; _SetPictureStory later fades the
			// current one to white.
			sprites[i].color = this.pictureFadeInColor;
		}
	}

	public void SetupPictureStory(Camera _cam, List<ResourceHolder> _texList, ResourceHolder _bgTex)
	{
		this.m_star.SetCamera(_cam);
		this.m_star.GetComponent<exSprite>().renderCamera = _cam;
		this.m_talkTextList.Clear();
		// Seven captions, one for each entry of sceneTable in PictureStory; _StarSay indexes this
		// list directly.
		this.m_talkTextList.Add(GameString.GetString("ISLAND2_OPENING1", false, true));
		this.m_talkTextList.Add(GameString.GetString("ISLAND2_OPENING2", false, true));
		this.m_talkTextList.Add(GameString.GetString("ISLAND2_OPENING3", false, true));
		this.m_talkTextList.Add(GameString.GetString("ISLAND2_OPENING4", false, true));
		this.m_talkTextList.Add(GameString.GetString("ISLAND2_OPENING5", false, true));
		this.m_talkTextList.Add(GameString.GetString("ISLAND2_OPENING6", false, true));
		this.m_talkTextList.Add(GameString.GetString("ISLAND2_OPENING7", false, true));
		// sharedMaterial changes the material asset itself, so every renderer using it gets this
		// texture and colour.
		this.m_bgRenderer.sharedMaterial.mainTexture = (Texture)_bgTex.Resource;
		this.m_bgRenderer.sharedMaterial.color = Color.white;
		int textureIndex = 0;
		// Textures go to pictures in list order. If there are fewer textures than pictures, the
		// remaining pictures keep what they had, and surplus textures are ignored.
		// Renderer.material gives each picture its own material instance.
		using (List<Renderer>.Enumerator enumerator = this.m_storyPictureList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Renderer picture = enumerator.Current;
				if (textureIndex >= _texList.Count)
				{
					break;
				}
				picture.material.mainTexture = (Texture)_texList[textureIndex].Resource;
				textureIndex++;
			}
		}
		this.storyBox.gameObject.SetActive(true);
		this.textMesh.gameObject.SetActive(true);
		this.star.gameObject.SetActive(true);
		this.sky.localPosition = Vector3.zero;
		// Progress -1 puts the box at storyBoxStartPosition with the first picture still tinted.
		this._SetPictureStory(-1f, true);
	}

	public void SetupPictureStoryReset()
	{
		this.storyBox.gameObject.SetActive(false);
		this.textMesh.gameObject.SetActive(false);
		this.star.gameObject.SetActive(false);
		this.sky.localPosition = Vector3.zero;
		this._SetPictureStory(-1f, true);
	}

	public void PlayPictureStory()
	{
		// Story music starts only after the current BGM has faded out over one second, and all
		// sound effects are cut at that moment.
		SoundManager.GetInstance().FadeoutBGM(1f, () => {
			SoundManager.GetInstance().StopAllSE();
			SoundManager.GetInstance().FadeinBGM(1f, BGMClips.BGM_Opening_Island2_DL, null);
		});
		this.IsPictureStoryPlaying = true;
		this.m_starRoot.localPosition = new Vector3(5000f, 5000f, -600f);
		base.StartCoroutine(this.PictureStory());
	}

	/// <summary>
	/// IsFalling stays true and FallingProgress stays 0 until Fall finishes, when they become false
	/// and 1; no in-between progress is reported.
	/// </summary>
	public void PlayFall(bool first)
	{
		this.FallingProgress = 0f;
		this.IsFalling = true;
		base.StartCoroutine(this.Fall(first));
	}

	private void _SetStarAnime()
	{
		// The talk animation runs only while the star is active and starSayTime is positive.
		if (!this.star.gameObject.activeSelf)
		{
			return;
		}
		if (this.starSayTime <= 0f)
		{
			this.starSayTime = 0f;
			// Waits for frame index 0 before stopping, so a running cycle reaches that frame
			// first.
			if (this.starAnime.IsPlaying() && this.starAnime.GetCurFrameIndex() == 0)
			{
				this.starAnime.Stop();
			}
			return;
		}
		// Counts down twice as fast while a press is held, matching the sped-up captions.
		this.starSayTime -= Time.deltaTime * this._SkipTimeScale();
		if (!this.starAnime.IsPlaying())
		{
			this.starAnime.Play("StarAnime");
			this.star.GetComponent<Animation>().Blend("StarWait", 0.5f);
			this.star.GetComponent<Animation>().Blend("StarTap", 0.5f);
		}
	}

	private void Update()
	{
		this._SetStarAnime();
		// Writes hoshiA into the static Hoshi.ColorA every frame, so every reader of that static
		// sees this component's value.
		Hoshi.ColorA = this.hoshiA;
	}

	private void _Reset()
	{
		this.star.localPosition = this.starFirstPosition;
		this._SetTextAlpha(0f);
		this.textMesh.gameObject.SetActive(true);
		this._SetPictureStory(-1f, true);
	}

	private void _SetTextAlpha(float a)
	{
		Color color = this.textMesh.color;
		color.a = a;
		this.textMesh.color = color;
	}

	private void ChangeBGM()
	{
		SoundManager.GetInstance().FadeoutBGM(3f, delegate
		{
			SoundManager.GetInstance().FadeinBGM(2f, SoundManager.GetMainBGM(), null);
		});
	}

	private void _SetEmitStarParticle(bool enabled)
	{
		// Needs a child named starDustParticle with a ParticleEmitter; if it is absent, Find
		// returns null and this line throws.
		this.star.transform.Find("starDustParticle").gameObject.GetComponent<ParticleEmitter>().emit = enabled;
	}

	private IEnumerator Fall(bool first)
	{
		string playAnime = (!first ? "Fall2" : "Fall");
		// Waits one frame before starting the moves.
		yield return null;
		if (this.star.gameObject.activeSelf)
		{
			// Turns tapping off and the dust trail on for the exit along the StarFall path.
			this._SetStarEnabledTap(false);
			this._SetEmitStarParticle(true);
			iTween.MoveTo(this.star.gameObject, iTween.Hash(new object[] { "path", iTweenPath.GetPath("StarFall"), "time", this.starOutTime, "easetype", this.starOutEaseType }));
		}
		float t = 0f;
		float len = base.GetComponent<Animation>()[playAnime].length;
		// Uses plain Time.deltaTime, so holding a press does not shorten the fall; the loop ends
		// just after starOutTime, about 3 s by default.
		while (t <= this.starOutTime)
		{
			t += Time.deltaTime;
			// Slides the picture strip to local x -2800 over the same starOutTime.
			iTween.MoveTo(this.storyBox.gameObject, iTween.Hash(new object[] { "x", -2800f, "islocal", true, "time", this.starOutTime, "easeType", iTween.EaseType.easeInOutCubic }));
			yield return null;
		}
		this.IsFalling = false;
		this.FallingProgress = 1f;
	}

	public void StopShootingStar()
	{
		if (this.shootingStarManager != null)
		{
			this.shootingStarManager.emit = false;
		}
	}

	private IEnumerator OnFadeOut(float time, Action onComplete)
	{
		float t = time;
		Color32 col0 = this.bgMeshFilter.sharedMesh.colors32[0];
		Color32 col1 = this.bgMeshFilter.sharedMesh.colors32[1];
		// Moves the background mesh onto the UI layer before fading it.
		this.bgMeshFilter.gameObject.layer = LayerMask.NameToLayer("UI");
		while (t > 0f)
		{
			// Alpha falls linearly with the time left: with time 0.5 and t 0.25, 0.25 / 0.5 * 255
			// = 127.5, which is cast to 127.
			byte alpha = (byte)(t / time * 255f);
			col0.a = alpha;
			col1.a = alpha;
			this.m_bgRenderer.sharedMaterial.color = new Color(1f, 1f, 1f, (float)alpha / 255f);
			t -= Time.deltaTime;
			yield return null;
		}
		if (onComplete != null)
		{
			onComplete();
		}
	}

	private bool _Tap()
	{
		// Returns true only on the first call that sees a press after a call that saw none, or on
		// a frame where GetMouseButtonDown reports, so a held press advances the story once.
		bool touching = (Input.touchCount > 0 || Input.GetMouseButton(0) ? true : false);
		bool tapped = (!touching ? false : !this.beforeTouched);
		this.beforeTouched = touching;
		return (Input.GetMouseButtonDown(0) ? true : tapped);
	}

	/// <summary>
	/// Returns true once more than three successive calls have seen a press. The count is per call,
	/// not per frame, and several loops call this through _SkipTimeScale in one frame, so the
	/// threshold can be crossed in fewer than four frames. Releasing the press resets the count to
	/// 0.
	/// </summary>
	private bool _Skip()
	{
		if (Input.touchCount > 0 || Input.GetMouseButton(0))
		{
			this.downCount++;
		}
		else
		{
			this.downCount = 0;
		}
		return (this.downCount <= 3 ? false : true);
	}

	private float _SkipTimeScale()
	{
		return (!this._Skip() ? 1f : 2f);
	}

	private IEnumerator TextFadein()
	{
		float t = 0f;
		float time = this.textFadeTime;
		while (t < time)
		{
			float a = Mathf.Clamp01(t / time);
			this._SetTextAlpha(a);
			t += Time.deltaTime * this._SkipTimeScale();
			yield return null;
		}
		// Sets alpha to exactly 1 even if the last step fell short.
		this._SetTextAlpha(1f);
	}

	private IEnumerator TextFadeout()
	{
		float t = 0f;
		float time = this.textFadeTime;
		while (t < time)
		{
			float a = 1f - Mathf.Clamp01(t / time);
			this._SetTextAlpha(a);
			t += Time.deltaTime * this._SkipTimeScale();
			yield return null;
		}
		this._SetTextAlpha(0f);
	}

	/// <summary>
	/// Named as the oncomplete callback of the StarIn move in PictureStory; iTween calls it by this
	/// exact name on this GameObject, so renaming it breaks that link.
	/// </summary>
	private void _StartStarParticle()
	{
		this._SetEmitStarParticle(false);
		this._SetStarEnabledTap(true);
	}

	private void _SetStarEnabledTap(bool tap)
	{
		// Uses the first Star component found on the star or its children.
		this.star.GetComponentInChildren<Star>().EnabledTap = tap;
	}

	private IEnumerator PictureStory()
	{
		this.sky.localPosition = Vector3.zero;
		int progress = 0;
		this._SetPictureStory(-1f, true);
		// One-second pause before the star flies in along the StarIn path.
		yield return new WaitForSeconds(1f);
		if (this.star.gameObject.activeSelf)
		{
			iTween.MoveTo(this.star.gameObject, iTween.Hash(new object[] { "path", iTweenPath.GetPath("StarIn"), "time", this.starInTime, "easetype", this.starInEaseType, "oncomplete", "_StartStarParticle", "oncompletetarget", base.gameObject }));
			this.star.GetComponent<Animation>().Blend("StarWait", 0.5f);
			this.star.GetComponent<Animation>().Blend("StarTap", 0.5f);
		}
		float t = 0f;
		// The intro slide from -1 to 0 takes changeTime * 1.5, which is 0.75 s at the default 0.5,
		// or half that while a press is held.
		float T = this.changeTime * 1.5f;
		while (t < T)
		{
			float a = t / T;
			this._SetPictureStory(-1f + a, true);
			t += Time.deltaTime * this._SkipTimeScale();
			yield return null;
		}
		yield return null;
		// Snaps to exactly 0 with colour fades, because the loop stops short of it.
		this._SetPictureStory(0f, true);
		yield return base.StartCoroutine(this._StarSay(0));
		int sceneNo = 0;
		// One flag per caption, read on the tap that leaves it: true means that tap also slides
		// to the next picture, false keeps the picture and only swaps text. The four pictures
		// take the slides at entries 1, 3 and 4; the tap after the last caption ends the story.
		bool[] sceneTable = new bool[] { false, true, false, true, true, false, true };
		while (true)
		{
			if (!this._Tap())
			{
				yield return null;
			}
			else
			{
				// The loop ends only here, so stories.Length must equal one plus the number of
				// true entries in sceneTable; otherwise sceneNo runs past the table.
				if (progress == this.stories.Length - 1 && sceneNo >= sceneTable.Length - 1)
				{
					break;
				}
				// Not awaited: the caption fades out while the transition below runs.
				base.StartCoroutine(this.TextFadeout());
				t = 0f;
				// On a slide the timer runs at 0.3 speed, so a slide takes changeTime / 0.3, about
				// 1.67 s at 0.5; a caption-only step simply waits changeTime.
				float nextSceneScale = 1f;
				float duration = this.changeTime;
				while (t < duration)
				{
					if (sceneTable[sceneNo])
					{
						nextSceneScale = 0.3f;
						// Colour updates stay off during the slide and start once at the
						// whole-number progress below.
						this._SetPictureStory((float)progress + Mathf.Clamp01(t / this.changeTime), false);
					}
					float deltaTime = Time.deltaTime * this._SkipTimeScale();
					t += deltaTime * nextSceneScale;
					yield return null;
				}
				if (sceneTable[sceneNo])
				{
					progress++;
					this._SetPictureStory((float)progress, true);
				}
				sceneNo++;
				// Shows the next caption and waits for its fade-in before taps are read again.
				yield return base.StartCoroutine(this._StarSay(sceneNo));
			}
		}
		this.textMesh.gameObject.SetActive(false);
		this.IsPictureStoryPlaying = false;
	}

	private IEnumerator _StarSay(int textIndex)
	{
		string text = this.m_talkTextList[textIndex];
		this.textMesh.text = text;
		// Adds 0.17 s of talk per character, so 20 characters give 3.4 s; time left over from the
		// previous caption carries on.
		this.starSayTime += (float)text.Length * 0.17f;
		yield return base.StartCoroutine(this.TextFadein());
	}

	private void _SetPictureStory(float progress, bool isColorUpdate = true)
	{
		this.pictureStoryProgress = progress;
		// The last index comes from half the colour table length: with 8 entries, progress is
		// clamped to [-1, 3].
		int lastIndex = this.colorTable.Length / 2 - 1;
		progress = Mathf.Clamp(progress, -1f, (float)lastIndex);
		int index = Mathf.FloorToInt(progress);
		// Progress 1.25 gives index 1 and rate 0.25; progress -0.5 gives index -1 and rate 0.5.
		float rate = progress - (float)index;
		float colorRate = Tween.linear(0f, 1f, rate);
		// Intro range: the box eases from storyBoxStartPosition to the first picture while that
		// picture's tint moves towards white.
		if (index < 0)
		{
			Vector3 startPosition = Tween.easeInOutQuint(this.storyBoxStartPosition.localPosition, this.stories[0].localPosition, rate);
			Vector3 localPosition = this.storyBox.localPosition;
			// The box moves opposite to the picture's x, so that picture lands at the box origin.
			localPosition.x = -startPosition.x;
			this.storyBox.localPosition = localPosition;
			this.storySprites[0].color = Color.Lerp(this.pictureFadeInColor, Color.white, colorRate);
		}
		else if (index <= 0 && rate <= 0f || lastIndex <= index)
		{
			Vector3 storyPosition = this.stories[index].localPosition;
			Vector3 boxPosition = this.storyBox.localPosition;
			boxPosition.x = -storyPosition.x;
			this.storyBox.localPosition = boxPosition;
			if (isColorUpdate)
			{
				if (index > 0)
				{
					base.StartCoroutine(this.UpdateSpriteColor(this.storySprites[index - 1], 1f, Color.white, this.pictureFadeInColor));
				}
				base.StartCoroutine(this.UpdateSpriteColor(this.storySprites[index], 1f, this.pictureFadeInColor, Color.white));
			}
		}
		else
		{
			// Between two pictures, the box eases from stories[index] to stories[index + 1]. The
			// colour calls read storySprites[index - 1], so with isColorUpdate true this branch
			// needs index of at least 1; PictureStory passes false while sliding.
			Vector3 movingPosition = Tween.easeInOutQuint(this.stories[index].localPosition, this.stories[index + 1].localPosition, rate);
			Vector3 movingBoxPosition = this.storyBox.localPosition;
			movingBoxPosition.x = -movingPosition.x;
			this.storyBox.localPosition = movingBoxPosition;
			if (isColorUpdate)
			{
				base.StartCoroutine(this.UpdateSpriteColor(this.storySprites[index - 1], 1f, Color.white, this.pictureFadeInColor));
				base.StartCoroutine(this.UpdateSpriteColor(this.storySprites[index], 1f, this.pictureFadeInColor, Color.white));
			}
		}
	}

	private IEnumerator UpdateSpriteColor(exSprite _sprite, float _time, Color _start, Color _end)
	{
		// Runs on plain Time.deltaTime, ignoring the held-press speed-up, and sets _end exactly at
		// the end; overlapping calls on one sprite each write every frame.
		for (float t = 0f; t <= _time; t = t + Time.deltaTime)
		{
			float dt = t / _time;
			Color c = Color.white;
			c.r = Mathf.Lerp(_start.r, _end.r, dt);
			c.g = Mathf.Lerp(_start.g, _end.g, dt);
			c.b = Mathf.Lerp(_start.b, _end.b, dt);
			c.a = Mathf.Lerp(_start.a, _end.a, dt);
			_sprite.color = c;
			_sprite.Commit();
			yield return null;
		}
		_sprite.color = _end;
		_sprite.Commit();
	}

	public void FadeOut(bool isDestroy)
	{
		// Fades the background alpha over 0.5 s, then destroys this GameObject only when isDestroy
		// is set.
		base.StartCoroutine(this.OnFadeOut(0.5f, () => {
			if (isDestroy)
			{
				UnityEngine.Object.Destroy(base.gameObject);
			}
		}));
	}

	private void OnEnable()
	{
		// Retain here and Release in OnDisable hold m_FriendMaterial once per enabled period, so
		// the two calls must stay paired.
		TextureManager.Retain(this.m_FriendMaterial);
	}

	private void OnDisable()
	{
		TextureManager.Release(this.m_FriendMaterial);
	}
}
