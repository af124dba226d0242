using System;
using System.Reflection;
using UnityEngine;
using Xunit;

// First-commit behaviours that need only the engine (and the plug-in stand-ins) run through the frame loop:
// Logo's Start and Update with the tweens it starts, and DecoLamp's coroutine.
public class LogoTests
{
	private static void SetField(object target, string name, object value)
	{
		target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
	}

	private static object MakeLogoParam(Type paramType, Vector3 scale, Vector3 offset)
	{
		object p = Activator.CreateInstance(paramType, true);
		SetField(p, "easeType1", iTween.EaseType.linear);
		SetField(p, "easeType2", iTween.EaseType.linear);
		SetField(p, "scale", scale);
		SetField(p, "time1", 0.2f);
		SetField(p, "time2", 0.2f);
		SetField(p, "delay2", 0f);
		SetField(p, "actionInterval", 0f);
		SetField(p, "offset", offset);
		return p;
	}

	[Fact]
	public void LogoShrinksItsCharasThenBouncesEachInTurnBackToFullSize()
	{
		EngineHost.Reset();
		GameObject[] charas = new GameObject[2];
		EngineHost.RegisterScene("logo", () =>
		{
			GameObject root = new GameObject("Logo");
			for (int i = 0; i < charas.Length; i++)
			{
				charas[i] = new GameObject("chara" + i);
				charas[i].transform.SetParent(root.transform);
				GameObject body = new GameObject("body");
				body.transform.SetParent(charas[i].transform);
				body.transform.localPosition = new Vector3(i, 2f, 0f);
			}
			Logo logo = root.AddComponent<Logo>();
			Type paramType = typeof(Logo).GetNestedType("Param", BindingFlags.NonPublic);
			Array paramArray = Array.CreateInstance(paramType, 2);
			paramArray.SetValue(MakeLogoParam(paramType, new Vector3(2f, 2f, 1f), new Vector3(0f, 1f, 0f)), 0);
			paramArray.SetValue(MakeLogoParam(paramType, new Vector3(3f, 3f, 1f), new Vector3(0f, 1f, 0f)), 1);
			SetField(logo, "charas", charas);
			SetField(logo, "paramArray", paramArray);
		});
		EngineHost.LoadScene("logo");

		// Start shrinks every chara to zero; the first Update starts the first chara's bounce.
		EngineHost.Step();
		Assert.Equal(new Vector3(0f, 0f, 1f), charas[1].transform.localScale);
		Assert.NotNull(charas[0].GetComponent<iTween>());
		Assert.Null(charas[1].GetComponent<iTween>());

		// The bounce grows the chara to the first Param's scale and lifts its body by the offset; its oncomplete
		// (_Action2) then brings both back. The next frame's Update bounces the second chara the same way.
		float peak = 0f;
		float bodyPeak = 0f;
		for (int frame = 0; frame < 30; frame++)
		{
			EngineHost.Step();
			peak = Math.Max(peak, charas[0].transform.localScale.x);
			bodyPeak = Math.Max(bodyPeak, charas[0].transform.GetChild(0).localPosition.y);
		}
		Assert.Equal(2f, peak, 3);
		Assert.Equal(3f, bodyPeak, 3);
		for (int i = 0; i < charas.Length; i++)
		{
			Assert.Equal(Vector3.one, charas[i].transform.localScale);
			Assert.Equal(new Vector3(i, 2f, 0f), charas[i].transform.GetChild(0).localPosition);
			Assert.Null(charas[i].GetComponent<iTween>());
		}
	}

	[Fact]
	public void DecoLampPulsesItsLightFromOneCoroutineLoop()
	{
		EngineHost.Reset();
		exSprite light = null;
		EngineHost.RegisterScene("lamp", () =>
		{
			GameObject lamp = new GameObject("lamp");
			light = new GameObject("light").AddComponent<exSprite>();
			light.transform.SetParent(lamp.transform);
			DecoLamp deco = lamp.AddComponent<DecoLamp>();
			SetField(deco, "m_lampLight", light);
			SetField(deco, "m_color", new Color(1f, 0.5f, 0.25f, 1f));
		});

		// OnEnable starts the loop, then Start restarts it: StopCoroutine("OnUpdate") leaves a single loop, so after
		// 30 frames of 1/30 s its clock reads 1 s and the alpha is sin(PI / BRIGHT_TIME * 1).
		EngineHost.LoadScene("lamp");
		EngineHost.Step(30);

		Assert.Equal(Mathf.Sin(Mathf.PI / 5f), light.color.a, 3);
		Assert.Equal(0.5f, light.color.g, 3);
	}
}
