using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The game's texts as its screens look them up in the string table (GameString): the keys the code builds for the
/// tutorials' speeches and dialogs, the chat's message boxes and every item's name give words, not the key; and the
/// chat on the island, as the host builds it, shows its boxes in words.
/// </summary>
public class TextTests : IDisposable
{
	private readonly string m_Folder;
	private Server m_Server;

	public TextTests()
	{
		m_Folder = Path.Combine(Path.GetTempPath(), "TextTests-" + Guid.NewGuid().ToString("N"));
		EngineHost.Reset();
	}

	public void Dispose()
	{
		EngineHost.Reset();
		if (m_Server != null)
		{
			m_Server.Stop();
			Directory.Delete(m_Folder, true);
		}
	}

	/// <summary>The first commit's sources (src/), found above the test's folder.</summary>
	private static string SourceFolder()
	{
		DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
		while (!File.Exists(Path.Combine(dir.FullName, "src", "TutorialBase2.cs")))
		{
			dir = dir.Parent;
		}
		return Path.Combine(dir.FullName, "src");
	}

	/// <summary>Each key the code builds for a text it shows, with where it is built.</summary>
	private static List<string[]> BuiltKeys()
	{
		// A tutorial's speech key is built by TutorialBase2.GetSpeakerKey from the speaker's type and the id its
		// Speech call names.
		object tutorial = RuntimeHelpers.GetUninitializedObject(typeof(Tutorial_InputIslandName));
		MethodInfo speakerKey = typeof(TutorialBase2<Tutorial_InputIslandName>).GetMethod("GetSpeakerKey", BindingFlags.NonPublic | BindingFlags.Instance);
		List<string[]> keys = new List<string[]>();
		foreach (string file in Directory.GetFiles(SourceFolder(), "*.cs"))
		{
			string code = Regex.Replace(File.ReadAllText(file), @"//[^\n]*|/\*.*?\*/", string.Empty, RegexOptions.Singleline);
			string where = Path.GetFileName(file);
			foreach (Match call in Regex.Matches(code, @"\bSpeech\(\s*(?:Tutorial\.)?SpeechCatType\.(\w+)\s*,\s*""?(\w+)""?"))
			{
				Tutorial.SpeechCatType type = (Tutorial.SpeechCatType)Enum.Parse(typeof(Tutorial.SpeechCatType), call.Groups[1].Value);
				string key = (string)speakerKey.Invoke(tutorial, new object[] { type, call.Groups[2].Value });
				// A type GetSpeakerKey doesn't know builds no key, and has no speaker to show it either.
				if (key.Length > 0)
				{
					keys.Add(new string[] { key, where });
				}
			}
			foreach (Match call in Regex.Matches(code, @"(?<![\w.])OpenDialog\(\s*""(\w+)""\s*,\s*""(\w+)"""))
			{
				keys.Add(new string[] { call.Groups[1].Value, where });
				keys.Add(new string[] { call.Groups[2].Value, where });
			}
			foreach (Match call in Regex.Matches(code, @"ShowMsgBox\w*ByKey\(\s*""([^""]+)""\s*,\s*""([^""]+)"""))
			{
				keys.Add(new string[] { call.Groups[1].Value, where });
				keys.Add(new string[] { call.Groups[2].Value, where });
			}
		}
		return keys;
	}

	[Fact]
	public void EveryTutorialSpeechDialogChatBoxAndItemName_HasWords()
	{
		List<string[]> keys = BuiltKeys();
		Assert.Contains(keys, k => k[0] == "CAPTAINSPEECH2");
		Assert.Contains(keys, k => k[0] == "PATTERN006SPEECH1");
		Assert.Contains(keys, k => k[0] == "ChatDialog_MsgBox_NoInputTextMsg");
		foreach (string[] key in keys)
		{
			Assert.True(GameString.GetString(key[0]) != key[0], key[0] + " (" + key[1] + ") has no line");
		}

		// Every named item of the item table, by the name its screens show (the flower dialog, the shops' shelves,
		// the explorer's finds).
		foreach (ItemList item in Enum.GetValues(typeof(ItemList)))
		{
			if (item != ItemList.NONE)
			{
				Assert.True(ItemFunction.GetItemName(item) != item.ToString(), item + " has no name");
			}
		}
		Assert.Equal("Sweet pea (white)", ItemFunction.GetItemName(ItemList.FLORISTSWEETPEAWHITE));
		Assert.Equal("Traveler's hat (blue)", ItemFunction.GetItemName(ItemList.CLHEADTRAVELERBLUE));
	}

	[Fact]
	public void Chat_OnTheIsland_AnEmptySendAndASentMessage_ShowTheirBoxInWords()
	{
		// A player at the chat's level whose island has a name, on the island as the host builds it.
		m_Server = new Server(Server.DEFAULT_PORT, Path.Combine(m_Folder, "GameServerState"));
		m_Server.Start();
		IslandSwitchScene.Register();
		IslandSwitchScene.NewDevice();
		m_Server.store.Get(PlayerController.GetUserId()).island = new UserState.Island { name = "Tama" };
		SaveDataModel_2 save = IslandSwitchScene.PastTutorials();
		save.m_commonData.user.level = YoumeIMController.ENALBE_CHAT_FUNCTION_PLAYER_LEVEL;
		IslandSwitchScene.StartIsland(save);
		IslandSwitchScene.StepUntil(() => YoumeIMController.I.IsJoinRoom);
		JalrizoChatDialog chat = JalrizoChatDialog.I;

		// Nothing typed: the box asks for a message. A message typed: the box says it is sent.
		IslandSwitchScene.TapUI(chat.m_SimpleModeGroup.transform.Find("SimSendTextButton"));
		EngineHost.Step(2);
		Assert.True(EngineHost.Type(string.Empty));
		EngineHost.Step(2);
		Assert.True(chat.m_MessageBox.activeSelf);
		Assert.Equal("Please type a message.", chat.m_MessageBoxContentLabel.text);
		Assert.Equal("Message", chat.m_MessageBoxTitleLabel.text);
		IslandSwitchScene.StepUntil(() => !chat.m_MessageBox.activeSelf);
		IslandSwitchScene.TapUI(chat.m_FullModeGroup.transform.Find("SendTextButton"));
		EngineHost.Step(2);
		Assert.True(EngineHost.Type("Hello island"));
		IslandSwitchScene.StepUntil(() => YoumeIMController.I.GetMessageCount() == 1);
		IslandSwitchScene.StepUntil(() => chat.m_MessageBox.activeSelf);
		Assert.Equal("Message sent!", chat.m_MessageBoxContentLabel.text);
	}
}
