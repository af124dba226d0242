/*
 * Static helpers shared by the game's scripts. They walk a GameObject's parents, edit local
 * positions, BoxCollider values and TextMesh font sizes in place, and read item rows by enum
 * index. They also convert between date strings, DateTime values and second counts, count down
 * per-frame timers, and build IMGUI styles, labels and buttons. Most GameObject helpers return
 * early, or return string.Empty, when the object or component is missing; the path overloads first
 * resolve the object with GameObject.Find. The timer helpers subtract Time.deltaTime, so each
 * should be called once per frame, and the nested Timer class wraps them with an enable flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// 共通関数郡です
public class CommonFunction 
{
	// 日付文字列の長さ
	// 2014/07/20 15:29:00 の形式です (yyyy/MM/dd HH:mm:ss)
	private const int DATE_TIME_STRING_LENGTH = 19;
	public const string TAB = "	";
	public const string NEW_LINE = "\n";
	public const string CYNOLOR_EDITOR_FILE_PATH = "JalriZo/EditorFile/";


	// 指定したGameObjectのパスを取得します
	public static string GetParentPath(GameObject obj)
	{
		// Walks up from obj to the scene root, putting each parent's name in front, so Leaf under
		// Child under Root yields "Root/Child/Leaf"; a root object yields only its own name.
		string path = obj.name;
		while (obj.transform.parent != null)
		{
			obj = obj.transform.parent.gameObject;
			path = obj.name + "/" + path;
		}
		
		return path;
	}


	// 親に対象のComponentが存在するかを返します
	public static bool ExistParent<T>(GameObject obj)
	{
		// Checks only ancestors, never obj itself: the loop moves to the parent before calling
		// GetComponent, and returns false once the root is passed.
		while (obj.transform.parent != null)
		{
			obj = obj.transform.parent.gameObject;
			if (obj.GetComponent<T>() != null)
			{
				return true;
			}
		}
		return false;
	}


	// ビットチェック
	public static bool IsEnableBit(int value, int bit)
	{
		// True only when every bit of the mask is set: value 6 (binary 110) with bit 2 gives true,
		// with bit 3 (binary 011) gives false; a mask of 0 always gives true.
		if ((value & bit) == bit)
		{
			return true;
		}
		return false;
	}


	// 座標変更
	public static void SetPosition(GameObject obj, float x, float y)
	{
		if (obj == null)
		{
			return;
		}
		
		Vector3 pos = new Vector3();
		// Vector3 is a struct, so the position is copied, edited and assigned back; assigning
		// obj.transform.localPosition.x directly does not compile. Local z keeps its value.
		pos = obj.transform.localPosition;
		pos.x = x;
		pos.y = y;
		obj.transform.localPosition = pos;
	}
	
	
	// X座標変更
	public static void SetPositionX(GameObject obj, float value)
	{
		if (obj == null)
		{
			return;
		}
		
		Vector3 pos = new Vector3();
		pos = obj.transform.localPosition;
		pos.x = value;
		obj.transform.localPosition = pos;
	}
	
	
	// Y座標変更
	public static void SetPositionY(GameObject obj, float value)
	{
		if (obj == null)
		{
			return;
		}
		
		Vector3 pos = new Vector3();
		pos = obj.transform.localPosition;
		pos.y = value;
		obj.transform.localPosition = pos;
	}


	// Z座標変更
	public static void SetPositionZ(GameObject obj, float value)
	{
		if (obj == null)
		{
			return;
		}
		
		Vector3 pos = new Vector3();
		pos = obj.transform.localPosition;
		pos.z = value;
		obj.transform.localPosition = pos;
	}

	
	// 座標変更
	public static void SetPosition(string obj_path, float x, float y)
	{
		// GameObject.Find only returns active objects, so an inactive or misspelled path leaves
		// everything unchanged without any error.
		GameObject obj = GameObject.Find(obj_path);
		if (obj == null)
		{
			return;
		}

		SetPosition(obj, x, y);
	}
	
	
	// Z座標変更
	public static void SetPositionZ(string obj_path, float value)
	{
		GameObject obj = GameObject.Find(obj_path);
		if (obj == null)
		{
			return;
		}
		
		SetPositionZ(obj, value);
	}


	// BoxColliderのCenter座標のX変更
	public static void SetColliderCenterX(GameObject obj, float value)
	{
		if (obj == null)
		{
			return;
		}
		
		// Without a BoxCollider nothing happens; only the centre's x is replaced, while y and z
		// are copied through unchanged.
		BoxCollider col = obj.GetComponent<BoxCollider>();
		if (col == null)
		{
			return;
		}

		Vector3 pos = new Vector3();
		pos = col.center;
		pos.x = value;
		col.center = pos;
	}
	
	
	// BoxColliderのSize座標のX変更
	public static void SetColliderSizeX(GameObject obj, float value)
	{
		if (obj == null)
		{
			return;
		}
		
		BoxCollider col = obj.GetComponent<BoxCollider>();
		if (col == null)
		{
			return;
		}

		Vector3 pos = new Vector3();
		pos = col.size;
		pos.x = value;
		col.size = pos;
	}


	// 文字のサイズ変更
	public static void SetFontSize(GameObject obj, int value)
	{
		if (obj == null)
		{
			return;
		}
		
		TextMesh textMesh = obj.GetComponent<TextMesh>();
		if (textMesh == null)
		{
			return;
		}
		
		textMesh.fontSize = value;
	}


	// 文字のサイズ変更
	public static void SetFontSize(string obj_path, int value)
	{
		GameObject obj = GameObject.Find(obj_path);
		if (obj == null)
		{
			return;
		}
		
		TextMesh textMesh = obj.GetComponent<TextMesh>();
		if (textMesh == null)
		{
			return;
		}
		
		textMesh.fontSize = value;
	}


	// exSpriteから文字列を取得する
	public static string GetSpriteName(GameObject obj)
	{
		if (obj == null)
		{
			return string.Empty;
		}

		exSprite sprite = obj.GetComponent<exSprite>();
		if (sprite == null)
		{
			return string.Empty;
		}
		
		// A missing object, a missing exSprite and a null or empty textureName all collapse to
		// string.Empty, so callers cannot tell these cases apart.
		if (string.IsNullOrEmpty(sprite.textureName))
		{
			return string.Empty;
		}
		
		return sprite.textureName;
	}


	// boolの値を反転させます
	public static void InverseBool(ref bool value)
	{
		value = !value;
	}
	
	
	// boolを数値文字列に変換します
	// 1:true 0:false
	public static string BoolToNumber(bool value)
	{
		if (value == true)
		{
			return "1";
		}
		return "0";
	}


	// アイテムListからオブジェクトIDを取得する
	public static int GetItemObjectID(ItemListParam item_list, ItemList item_enum)
	{
		if (item_list == null)
		{
			return 0;
		}
		// Enum values outside 0 to 6279 return 0 without touching Param. Otherwise the enum's
		// integer value is used directly as the row index, so the enum order must match the row
		// order of Param.
		if ((int)item_enum < 0 || (int)item_enum >= 6280)
		{
			return 0;
		}
		
		ItemListParam.InnerClass temp = item_list.Param[(int)item_enum];
		return temp.ObjectId;
	}


	// アイテムListからショップタイプを取得する
	public static ShopType GetItemShopType(ItemListParam item_list, ItemList item_enum)
	{
		if (item_list == null)
		{
			return ShopType.NONE;
		}
		// Same bounds rule as GetItemObjectID, with ShopType.NONE as the result for a null list or
		// an out-of-range enum.
		if ((int)item_enum < 0 || (int)item_enum >= 6280)
		{
			return ShopType.NONE;
		}

		ItemListParam.InnerClass temp = item_list.Param[(int)item_enum];
		return temp.ShopType;
	}

	
	// 文字列から日付を変換する
	public static bool StringToDateTime(string value, out DateTime result)
	{
		// テンポラリの初期化
		result = new DateTime();
		
		// 文字列が空かをチェック
		if (string.IsNullOrEmpty(value) == true)
		{
			return false;
		}
		
		// 文字列の長さが足りているか
		if (value.Length != DATE_TIME_STRING_LENGTH)
		{
			// Anything not exactly 19 characters fails before parsing, for example a date without
			// a leading zero or without seconds. DateTime.TryParse then parses with the current
			// culture and leaves result at its default value on failure.
			return false;
		}
		
		// 文字列から変換
		if (DateTime.TryParse(value, out result) == false)
		{
			return false;
		}
		
		return true;
	}


	// 指定の日付が範囲内化かをチェックする
	public static bool InDateTimeRange(DateTime value, DateTime start, DateTime end)
	{
		// Both ends are inclusive, so a value equal to start or to end counts as inside; if start
		// is later than end, no value passes.
		if (value.CompareTo(start) < 0)
		{
			return false;
		}
		
		if (value.CompareTo(end) > 0)
		{
			return false;
		}
		
		return true;
	}


	// 時間のカウントダウンをします
	// 0から-1になるか危険ので、
	// 0.0f固定処理を追加してあります
	public static void CountDownTimer(ref float timer)
	{
		// A timer at or above zero is reduced by the frame time and may end slightly negative
		// (0.01 minus 0.016 gives -0.006); only the following call sets it to 0.0f.
		if (timer >= 0.0f)
		{
			timer = timer - Time.deltaTime;
		}
		else
		{
			timer = 0.0f;
		}
	}
	
	
	// タイマーの終了を検知する
	// ※非繰り返し版
	public static bool TimerFinish(ref float timer, float interval)
	{
		// Returns true on every call once the timer is below zero, because nothing reloads it
		// here; the caller must reset the value itself.
		timer = timer - Time.deltaTime;
		if (timer < 0.0f)
		{
			return true;
		}
		
		return false;
	}


	// タイマーの終了を検知する
	// ※繰り返し版
	public static bool RepeatTimerFinish(ref float timer, float interval)
	{
		timer = timer - Time.deltaTime;
		if (timer < 0.0f)
		{
			// Adds the interval instead of resetting to it, so overshoot carries over: 0.01 minus
			// 0.03 gives -0.02, plus 0.5 gives 0.48. If a frame is longer than the interval, the
			// timer stays negative and the next call fires again.
			timer += interval;
			return true;
		}

		return false;
	}


	// 現在時刻の文字列を取得します
	public static string TimeString
	{
		get
		{
			// Local time in the 19-character pattern that StringToDateTime accepts; '/' and ':'
			// are culture separators in .NET custom formats, so the output follows the current
			// culture.
			string temp = "{0:yyyy/MM/dd HH:mm:ss}";
			string timeText = string.Format(temp, DateTime.Now);
			return timeText;
		}
	}


	// timestampから時刻の文字列を取得します
	public static string ToTimeString(int timeStamp)
	{
		// The int is widened to double and converted with TimeStampToDateTime, so the 8-hour shift
		// used there applies here too.
		DateTime dateTime = TimeStampToDateTime(timeStamp);
		string temp = "{0:yyyy/MM/dd HH:mm:ss}";
		string timeText = string.Format(temp, dateTime);
		return timeText;
	}


	// DateTimeからtimestampを取得する
	public static double ToTimeStamp(DateTime date)
	{
		// Moves the date back 8 hours and counts seconds from 1970-01-01, so 1970-01-01 08:00:00
		// gives 0 and the same time a day later gives 86400; Subtract ignores the date's Kind.
		DateTime utc = date.AddHours(-8.0d);
		TimeSpan time = utc.Subtract(new DateTime(1970, 1, 1));
		return time.TotalSeconds;
	}


	// timestampからtimestampをDateTimeに変更する
	public static DateTime TimeStampToDateTime(double timeStamp)
	{
		DateTime date;
		DateTime base_date = new DateTime(1970, 1, 1);
		// Inverse of ToTimeStamp: 0 gives 1970-01-01 08:00:00 and 86400 gives the next day at the
		// same hour.
		date = base_date.AddHours(8.0d).AddSeconds(timeStamp);
		return date;
	}


	// 現在の画面解像度からフォントサイズを計算する
	public static int CalcGUIFontSize()
	{
		// Widths up to 800 pixels give 12, up to 1280 give 18, and anything wider gives 28; for
		// example 1024 gives 18 and 2560 gives 28.
		if (Screen.width <= 800)
		{
			return 12;
		}
		else if (Screen.width <= 1280)
		{
			return 18;
		}
		else if (Screen.width <= 1920)
		{
			return 28;
		}
		else
		{
			return 28;
		}
	}


	// GUI用のボタンのスタイルを自動生成します
	public static GUIStyle GenerateButtonStyle(int fontSize, Color color)
	{
		// Copies the skin's button style so the shared GUI.skin is not altered; GUI.skin may only
		// be read inside OnGUI, so this must be called from there.
		GUIStyle buttonStyle = new GUIStyle(GUI.skin.button);
		buttonStyle.fontSize = fontSize;
		buttonStyle.normal.textColor = color;
		return buttonStyle;
	}
	
	// GUI用のラベルのスタイルを自動生成します
	public static GUIStyle GenerateLabelStyle(int fontSize)
	{
		GUIStyle labelStyle = new GUIStyle(GUI.skin.label);
		labelStyle.fontSize = fontSize;
		return labelStyle;
	}


	// プレハブファイルを取得する
	public static GameObject LoadPrefabFile(string path_file)
	{
		return null;
	}


	// プレハブファイルを取得する(Asstesから)
	public static GameObject LoadPrefabFileInAssets(string path_file)
	{
		string full_file = "Assets/" + path_file;
		return LoadPrefabFile(full_file);
	}


	// プレハブファイルを保存する
	public static void SavePrefabFile(GameObject target)
	{
	}


	// TextMeshの文字列を取得する
	public static string GetTextMeshText(GameObject obj)
	{
		if (obj == null)
		{
			return string.Empty;
		}

		TextMesh textMesh = obj.GetComponent<TextMesh>();
		if (textMesh == null)
		{
			return string.Empty;
		}
		
		if (string.IsNullOrEmpty(textMesh.text))
		{
			return string.Empty;
		}
		
		return textMesh.text;
	}


	// 文字列のTabの位置までスペースを埋める
	// ログで見やすくするための処理です
	public static void FillSpaceBeforeTab(ref string value, int tab_pos)
	{
		// Pads with spaces to tab_pos characters: "abc" with 8 becomes "abc" plus five spaces. A
		// string already that long or longer is unchanged, and a null value throws on Length.
		int length = value.Length;
		int fill_space = tab_pos - length;
		if (fill_space <= 0)
		{
			return;
		}

		string temp = value + new string(' ', fill_space);
		value = temp;
	}


	// 文字列の前後に「'」を追加します
	public static string AddQuotationAtEnds(string value)
	{
		string temp = "'" + value + "'";
		return temp;
	}


	// 整数値を1000単位のカンマつき文字列にします
	public static string ToCommaString(long count)
	{
		// The "#,0" pattern inserts the current culture's group separator and prints 0 for zero;
		// for example 1234567 gives "1,234,567" where the separator is a comma, and negatives keep
		// their sign.
		return string.Format("{0:#,0}", count);
	}


	// 文字列表現の物を1000単位のカンマつき文字列に変換します
	public static string ToCommaString(string count_text)
	{
		long temp = 0;
		// Text that long.TryParse rejects, including null, empty or out-of-range digits, yields
		// string.Empty instead of throwing.
		if (long.TryParse(count_text, out temp) == false)
		{
			return string.Empty;
		}

		return ToCommaString(temp);
	}

	// TXTファイルから読んだ情報を取得する
	public static void ReadTxtFile(string fn, out List<string> read_lines)
	{
		read_lines = null;
	}


	// TXTファイルへ書き出し
	public static void WriteToTxtFile(string fn, string output_txt)
	{
	}


	// 指定したファイルが存在するか
	public static bool IsFileExist( string file_name )
	{
		return false;
	}


	// 指定したパスが存在するかを返す
	public static bool IsDirExist( string path_name )
	{
		return false;
	}


	// ディレクトリを作成する
	public static void CreateDir( string path_name )
	{
	}


	// ラベルを表示する
	public static void ShowLabel(string text, int font_size , Color color)
	{
		// The row is four pixels taller than the font, so 18 gives 22; ShowButton uses the same
		// rule.
		int height = font_size + 4;
		GUIStyle label_style = CommonFunction.GenerateLabelStype(font_size, color);

		GUILayout.Label(text, label_style, GUILayout.Height(height));
	}


	// ラベルを表示する
	public static void ShowLabel(string text)
	{
		ShowLabel(text, 18, Color.white);
	}


	// ラベルを表示する
	public static void ShowMainLabel(string text)
	{
		ShowLabel(text, 22, Color.yellow);
	}


	// ラベルのスタイルを生成
	public static GUIStyle GenerateLabelStype(int font_size , Color color)
	{
		// Copies the "label" style found through GetStyle, so the edits stay on the copy;
		// GenerateButtonStype does the same for "button".
		GUIStyle style = new GUIStyle(GUI.skin.GetStyle("label"));
		style.fontSize = font_size;
		style.normal.textColor = color;

		return style;
	}


	// ボタンのスタイルを生成
	public static GUIStyle GenerateButtonStype(int font_size , Color color)
	{
		GUIStyle style = new GUIStyle(GUI.skin.GetStyle("button"));
		style.fontSize = font_size;
		style.normal.textColor = color;

		return style;
	}


	// ボタンを表示する
	public static bool ShowButton(string text)
	{
		int font_size = 18;
		int height = font_size + 4;
		GUIStyle button_style = CommonFunction.GenerateButtonStype(font_size, Color.white);

		return GUILayout.Button(text, button_style, GUILayout.Height(height));
	}


	// タイマーを生成する
	public class Timer
	{
		/// <summary>
		/// Holds an enabled flag, the remaining time counted down by deltaTime, and the reload
		/// value fixed by the constructor. A new Timer starts disabled, so Enable must run before
		/// either finish method reports anything.
		/// </summary>
		private bool	m_IsEnable = false;										// タイマーの動作フラグ
		private float	m_TimerValue = 0.0f;									// タイマー
		private float	m_Interval = 0.5f;										// タイマーがオーバーする時間
		

		// コンストラクタ
		public Timer(float interval)
		{
			m_Interval = interval;
		}


		// フラグ
		public bool IsEnalbe
		{
			get {return m_IsEnable;}
		}


		// タイマー値
		public float TimerValue
		{
			get {return m_TimerValue;}
		}


		// オーバーする値
		public float Interval
		{
			get {return m_Interval;}
		}


		// フラグをONにします
		public void Enable()
		{
			m_IsEnable = true;
			// Always loads the full interval, so calling Enable while the timer is running
			// restarts the countdown.
			m_TimerValue = m_Interval;
		}


		// フラグをOFFにして、タイマーをリセットします
		public void Disable()
		{
			m_IsEnable = false;
			m_TimerValue = 0.0f;
		}


		// タイマーを更新して、値をオーバーしているかを返します
		public bool TimerFinish()
		{
			if (m_IsEnable == false)
			{
				return false;
			}
			
			// One-shot: on expiry the flag is cleared, so later calls return false until Enable
			// runs again; the remaining value stays negative.
			if (CommonFunction.TimerFinish(ref m_TimerValue, m_Interval) == true)
			{
				// オーバーしています
				m_IsEnable = false;
				return true;

			}
			return false;
		}


		// 繰り返し版
		public bool RepeatTimerFinish()
		{
			if (m_IsEnable == false)
			{
				return false;
			}

			// Stays enabled and reloads through CommonFunction.RepeatTimerFinish, so it returns
			// true once per elapsed interval while frames are shorter than the interval.
			return CommonFunction.RepeatTimerFinish(ref m_TimerValue, m_Interval);
		}
	}
}
