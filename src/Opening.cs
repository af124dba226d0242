/*
 * Drives an opening sequence: a picture story that slides a strip of pictures sideways while
 * crossfading a two-color background and fading text, followed by a fall animation. PictureStory
 * feeds a float progress into _SetPictureStory, from -1 before the first picture through integers
 * on a picture and fractions between them, and advances one picture per tap. _StarSay adds to
 * starSayTime, which Update drains to keep the star's sprite animation running. Holding a touch
 * doubles every timed step through _SkipTimeScale. PlayFall runs Fall and exposes IsFalling and
 * FallingProgress.
 */
using System;
using UnityEngine;
using System.Collections;

public class Opening : MonoBehaviour
{
	/// <summary>
	/// Last progress passed to _SetPictureStory, stored before clamping.
	/// </summary>
	[SerializeField] private float pictureStoryProgress = -1;
	[SerializeField] private Color32 pictureFadeInColor;
	/// <summary>
	/// 絵本の進行がこの値以上になったらシューティングスターの発射を止める
	/// </summary>
	[SerializeField] private float stopEmitShootingStar = 3.5f;
	/// <summary>
	/// Two colors per picture, pair i at indices 2i and 2i+1, so the picture count is
	/// colorTable.Length / 2; SetupFall uses the last pair.
	/// </summary>
	[SerializeField] private Color32[] colorTable;
	[SerializeField] private float starOutTime = 3;
	[SerializeField] private float starInTime = 2;
	[SerializeField] private iTween.EaseType starOutEaseType = iTween.EaseType.linear;
	[SerializeField] private iTween.EaseType starInEaseType = iTween.EaseType.linear;
	[SerializeField] private Color skyColorUp;
	[SerializeField] private Color skyColorBottom;
	[SerializeField] private float changeTime = 0.5f;
	[SerializeField] private TextMesh textMesh;
	[SerializeField] private string[] textKeys;
	[SerializeField] private ShootingStarManager shootingStarManager;
	[SerializeField] private Camera openingCamera;
	[SerializeField] private Transform sky;
	[SerializeField] private MeshFilter bgMeshFilter;
	[SerializeField] private Transform storyBox;
	[SerializeField] private Transform[] stories;
	[SerializeField] private Transform objects;
	[SerializeField] private GameObject hoshiPrefab;
	[SerializeField] private int hoshiCount = 50;
	[SerializeField] private float hoshiFreqMin = 1;
	[SerializeField] private float hoshiFreqMax = 3;
	[SerializeField] private float hoshiSizeMin = 0.7f;
	[SerializeField] private float hoshiSizeMax = 2;
	[SerializeField] private Transform star;
	[SerializeField] private exSpriteAnimation starAnime;
	[SerializeField] private Transform storyBoxStartPosition;
	[SerializeField] private float hoshiA = 1;
	private exSprite[] storySprites;
	private AsyncOperation loadingAsyncOperation;
	private Vector3 starFirstPosition;
	[SerializeField] private float textFadeTime = 0.5f;

	private void Awake()
	{
		_SetHoshi();
		storyBox.gameObject.SetActive(false);
		textMesh.gameObject.SetActive(false);
		starFirstPosition = star.localPosition;
		star.gameObject.SetActive(false);
		_SetTextAlpha(0);
		// Pictures start tinted with pictureFadeInColor; _SetPictureStory lerps each one toward
		// white as it comes into view.
		storySprites = Array.ConvertAll(stories, trans => trans.GetComponent<exSprite>());
		foreach( exSprite storySprite in storySprites )
		{
			storySprite.color = pictureFadeInColor;
		}
	}

	public void SetupPictureStory()
	{
		storyBox.gameObject.SetActive(true);
		textMesh.gameObject.SetActive(true);
		star.gameObject.SetActive(true);
		sky.localPosition = Vector3.zero;
		_SetPictureStory(-1);
	}

	public void SetupPictureStoryReset()
	{
		storyBox.gameObject.SetActive(false);
		textMesh.gameObject.SetActive(false);
		star.gameObject.SetActive(false);
		sky.localPosition = Vector3.zero;
		_SetPictureStory(-1);
	}

	public bool IsPictureStoryPlaying
	{
		get;
		private set;
	}

	public void PlayPictureStory()
	{
		shootingStarManager.GetComponent<ScreenPlacement>().enabled = false;
		shootingStarManager.emit = true;
		IsPictureStoryPlaying = true;
		StartCoroutine(PictureStory());

		SoundManager.GetInstance().FadeoutBGM(2, delegate()
												{
													SoundManager.GetInstance().FadeinBGM(2, BGMClips.BGM_Opening);
												});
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

	public void SetupFall()
	{
		_SetBgColor(colorTable[colorTable.Length - 2], colorTable[colorTable.Length - 1]);
	}

	public void PlayFall(bool first)
	{
		FallingProgress = 0;
		IsFalling = true;
		StartCoroutine(Fall(first));
	}

	private void _SetStarAnime()
	{
		if( !star.gameObject.activeSelf )
		{
			return;
		}

		// Once the talk time runs out, the sprite animation is stopped only when it is back on
		// frame 0, so this check repeats every frame until the loop comes round.
		if( starSayTime <= 0 )
		{
			starSayTime = 0;
			if( starAnime.IsPlaying() && starAnime.GetCurFrameIndex() == 0 )
			{
				starAnime.Stop();
			}
		}
		else
		{
			// Counts down faster while skipping; until it reaches zero the sprite animation is
			// kept playing and restarted whenever it ends.
			starSayTime -= Time.deltaTime * _SkipTimeScale();

			if( !starAnime.IsPlaying() )
			{
				starAnime.Play("StarAnime");
				star.GetComponent<Animation>().Blend("StarWait", 0.5f);
				star.GetComponent<Animation>().Blend("StarTap", 0.5f);
			}
		}
	}

	private void Update()
	{
		_SetStarAnime();

		// Copies hoshiA to the static Hoshi.ColorA every frame, so a change to hoshiA reaches it
		// on the next frame.
		Hoshi.ColorA = hoshiA;
	}

	private void _Reset()
	{
		star.localPosition = starFirstPosition;
		_SetTextAlpha(0);
		textMesh.gameObject.SetActive(true);
		_SetPictureStory(-1);
	}

	private void _SetTextAlpha(float a)
	{
		Color color = textMesh.color;
		color.a = a;
		textMesh.color = color;
	}

	private void ChangeBGM()
	{
		//タイトルBGMに変更する。
		SoundManager.GetInstance().FadeoutBGM(3, delegate()
												{
													SoundManager.GetInstance().FadeinBGM(2, SoundManager.GetMainBGM());
												});
	}

	private void _SetEmitStarParticle(bool enabled)
	{
		star.transform.Find("starDustParticle").gameObject.GetComponent<ParticleEmitter>().emit = enabled;
	}

	private IEnumerator Fall(bool first)
	{
		string playAnime = first ? "Fall" : "Fall2";
		GetComponent<Animation>().Play(playAnime);
		yield return null;
		shootingStarManager.emit = false;
		shootingStarManager.AllStarTap();

		if( star.gameObject.activeSelf )
		{
			_SetStarEnabledTap(false);
			//開始時のエフェクト
			_SetEmitStarParticle(true);
			iTween.MoveTo(star.gameObject, iTween.Hash("path", iTweenPath.GetPath("StarFall"), "time", starOutTime, "easetype", starOutEaseType));
		}
		float t = 0;

		// FallingProgress is elapsed time over the clip length, clamped: at t = 1.5 with a 3
		// second clip it reads 0.5; it is forced to 1 once the clip stops.
		float len = GetComponent<Animation>()[playAnime].length;
		ChangeBGM();
		while( GetComponent<Animation>().IsPlaying(playAnime) ){
			t += Time.deltaTime;
			float progress = Mathf.Clamp01( t / len );
			FallingProgress = progress;
			_SetBgColor(skyColorUp, skyColorBottom);
			yield return null;
		}
		IsFalling = false;
		FallingProgress = 1;
	}

	private bool beforeTouched = false;
	private bool _Tap()
	{
		// Edge detection: true only on a call where a touch or held mouse button appears after a
		// call without one, or on the frame the mouse button goes down; beforeTouched carries the
		// previous state between calls.
		bool now = Input.touchCount > 0 || Input.GetMouseButton(0);
		bool result = now && !beforeTouched;
		beforeTouched = now;
		return Input.GetMouseButtonDown(0) || result;
	}

	private int downCount;

	private bool _Skip()
	{
		// downCount grows once per call, not per frame, and resets on any call without a touch;
		// more than 3 consecutive touching calls means skip, so several callers in one frame reach
		// that sooner.
		bool touching = Input.touchCount > 0 || Input.GetMouseButton(0);
		if( touching )
		{
			++downCount;
		}
		else
		{
			downCount = 0;
		}
		return downCount > 3;
	}

	private float _SkipTimeScale()
	{
		return _Skip() ? 2f : 1f;
	}

	private float starSayTime;
	private IEnumerator TextFadein()
	{
		float t = 0;
		while( t < textFadeTime ){
			float progress = Mathf.Clamp01( t / textFadeTime );
			_SetTextAlpha(progress);
			t += Time.deltaTime * _SkipTimeScale();
			yield return null;
		}
		_SetTextAlpha(1);
	}

	private IEnumerator TextFadeout()
	{
		float t = 0;
		while( t < textFadeTime ){
			float progress = 1 - Mathf.Clamp01( t / textFadeTime );
			_SetTextAlpha(progress);
			t += Time.deltaTime * _SkipTimeScale();
			yield return null;
		}
		_SetTextAlpha(0);
	}

	private void _StartStarParticle()
	{
		_SetEmitStarParticle(false);
		_SetStarEnabledTap(true);
	}

	private void _SetStarEnabledTap(bool tap)
	{
		star.GetComponentInChildren<Star>().EnabledTap = tap;
	}

	private IEnumerator PictureStory()
	{
		sky.localPosition = Vector3.zero;
		int progress = 0;
		_SetPictureStory(-1);

		yield return new WaitForSeconds(1);
		if( star.gameObject.activeSelf )
		{
			//開始時のエフェクト
			iTween.MoveTo(star.gameObject, iTween.Hash("path", iTweenPath.GetPath("StarIn"), "time", starInTime, "easetype", starInEaseType, "oncomplete", "_StartStarParticle", "oncompletetarget", gameObject));
			star.GetComponent<Animation>().Blend("StarWait", 0.5f);
			star.GetComponent<Animation>().Blend("StarTap", 0.5f);
		}

		{
			float t = 0;
			// Slides from progress -1 to 0, taking half again as long as a normal picture change,
			// e.g. 0.75 s with changeTime 0.5.
			float T = changeTime * 1.5f;
			while( t < T ){
				float progress2 = t / T;
				_SetPictureStory(-1 + progress2);
				t += Time.deltaTime * _SkipTimeScale();
				yield return null;
			}
		}
		yield return null;
		_SetPictureStory(0);

		yield return StartCoroutine(_StarSay(0));

		while( true )
		{
			if( !_Tap() )
			{
				yield return null;
				continue;
			}

			// On the last picture a tap ends the story without a fade-out; the text is simply
			// hidden below.
			if( progress == stories.Length - 1 )
			{
				break;
			}

			//ボタンを押したときに、テキストをフェードアウトして
			StartCoroutine(TextFadeout());
			float t = 0;
			//絵を切り替えるとともに
			while( t < changeTime )
			{
				_SetPictureStory(progress + Mathf.Clamp01(t / changeTime));
				t += Time.deltaTime * _SkipTimeScale();
				yield return null;
			}

			_SetPictureStory(++progress);

			yield return StartCoroutine(_StarSay(progress));
		}

		textMesh.gameObject.SetActive(false);

		IsPictureStoryPlaying = false;
	}

	private IEnumerator _StarSay(int textIndex)
	{
		string text = GameString.GetString(textKeys[textIndex], false, true);
		textMesh.text = text;
		// Talk time is 0.17 s per character and adds to any time still left: a 20-character line
		// gives 3.4 s.
		starSayTime += text.Length * 0.17f;

		yield return StartCoroutine(TextFadein());
	}

	public void StopShootingStar()
	{
		if( shootingStarManager != null )
		{
			shootingStarManager.emit = false;
		}
	}

	private void _SetPictureStory(float progress)
	{
		//一定数になったらシューティングスターは止める
		shootingStarManager.emit = progress < stopEmitShootingStar;

		pictureStoryProgress = progress;
		// Example with 8 colors: lastPictureIndex is 3, so progress is clamped to [-1, 3], and
		// progress 1.25 gives pictureIndex 1 with c 0.25.
		int lastPictureIndex = colorTable.Length / 2 - 1;
		progress = Mathf.Clamp(progress, -1, lastPictureIndex);
		int pictureIndex = Mathf.FloorToInt(progress);
		float c = progress - pictureIndex;
		float cc = Tween.linear(0, 1, c);
		// Before the first picture (progress in [-1, 0)): the first color pair is held, storyBox
		// eases from the start position toward picture 0, and picture 0 fades in.
		if( pictureIndex < 0 )
		{
			_SetBgColor(colorTable[0], colorTable[1]);
			Vector3 a = Tween.easeInOutQuint(storyBoxStartPosition.localPosition, stories[0].localPosition, c);
			Vector3 vec = storyBox.localPosition;
			vec.x = -a.x;
			storyBox.localPosition = vec;
			storySprites[0].color = Color.Lerp(pictureFadeInColor, Color.white, cc);
		}
		else if( pictureIndex <= 0 && c <= 0 || lastPictureIndex <= pictureIndex )
		{
			_SetBgColor(colorTable[pictureIndex*2], colorTable[pictureIndex*2+1]);
			Vector3 a = stories[pictureIndex].localPosition;
			Vector3 vec = storyBox.localPosition;
			vec.x = -a.x;
			storyBox.localPosition = vec;
			storySprites[pictureIndex].color = Color.Lerp(Color.white, pictureFadeInColor, cc);
		}
		else
		{
			_SetBgColor(Color32.Lerp(colorTable[pictureIndex*2], colorTable[pictureIndex*2+2], c), Color32.Lerp(colorTable[pictureIndex*2+1], colorTable[pictureIndex*2+3], c));
			Vector3 vecTmp = Tween.easeInOutQuint(stories[pictureIndex].localPosition, stories[pictureIndex+1].localPosition, c);
			Vector3 vec = storyBox.localPosition;
			vec.x = -vecTmp.x;
			storyBox.localPosition = vec;
			storySprites[pictureIndex].color = Color.Lerp(Color.white, pictureFadeInColor, cc);
			storySprites[pictureIndex+1].color = Color.Lerp(pictureFadeInColor, Color.white, cc);
		}
	}

	private void _SetBgColor(Color32 color1, Color32 color2)
	{
		Mesh mesh = bgMeshFilter.sharedMesh;
		// Only the first four vertex colors are set, so the mesh needs at least four vertices;
		// writing colors32 on the sharedMesh changes the mesh for every renderer using it.
		Color32[] colors = new Color32[mesh.vertexCount];
		colors[0] = color1;
		colors[1] = color2;
		colors[2] = color1;
		colors[3] = color2;
		mesh.colors32 = colors;
		bgMeshFilter.sharedMesh = mesh;
	}

	private void _SetHoshi()
	{
		// With orthographicSize 5 and aspect 1.5: height 4.9 and width 7.35, so x falls in [-7.35,
		// 7.35] and y in [-14.7, 4.9].
		float height = openingCamera.orthographicSize * 0.98f;
		float width = height * openingCamera.aspect;
		for( int i = 0; i < hoshiCount; ++i )
		{
			GameObject go = Instantiate(hoshiPrefab);
			Hoshi hoshi = go.GetComponent<Hoshi>();
			hoshi.SetParam(
				UnityEngine.Random.Range(hoshiFreqMin, hoshiFreqMax),
				UnityEngine.Random.Range(hoshiSizeMin, hoshiSizeMax));
			hoshi.sprite.renderCamera = openingCamera;
			go.transform.parent = objects;
			go.transform.localPosition = new Vector3(UnityEngine.Random.Range(-width, width), UnityEngine.Random.Range(-height - height - height, height), 0);
		}
	}
}
