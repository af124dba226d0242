/*
 * Collects each message Unity reports through logMessageReceived, grouped by log type and prefixed
 * with a timestamp, and offers immediate-mode GUI panels to page through them. Awake subscribes a
 * handler that appends to the per-type lists. DrawExceptionLog shows a collapsible exception
 * viewer with first, previous, next and last buttons. DrawAllLogLog lists up to ten entries of one
 * type, starting from a chosen line.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Text;

public class LogConsole : MonoBehaviour {
    
	class MessageLog
	{
	  public string condition;
	  public string stackTrace;
	}
    
    class LogDrawParam
    {
        public bool isEnable;
        public int index;
    }
    
    const int SWITCH_MAX = 4;
    
    GUIStyle m_btnStyle;
    GUIStyle m_lblStyle;
    int m_logPage;
    int m_logLine;
    int m_logLineMax;
    /// <summary>
    /// Holds one list per log type, created on that type's first message and appended in arrival
    /// order without limit.
    /// </summary>
    Dictionary<LogType, List<MessageLog>> m_logList = new Dictionary<LogType, List<MessageLog>>();
    LogDrawParam m_drawLogParam = new LogDrawParam();
    /// <summary>
    /// When true, listings show only the timestamped message; when false, the stack trace is
    /// appended to each line.
    /// </summary>
    bool m_showSimpleLog = true;
    Vector2 m_BtnAreaPosition = Vector2.zero;
    string m_InGameLog = string.Empty;
    Vector2 m_Position = Vector2.zero;

    void Awake()
    {
        //コールバック設定
        Application.logMessageReceived += (_condition, _stackTrace, _type) =>
        {
            if (!m_logList.ContainsKey(_type))
            {
                m_logList.Add(_type, new List<MessageLog>());
            }
            MessageLog _log = new MessageLog();
            // The timestamp from DebugFunction.Time is prefixed here, so stored conditions already
            // carry it.
            _log.condition = DebugFunction.Time + _condition;
            _log.stackTrace = _stackTrace;
            m_logList[_type].Add(_log);
        };
    }

    void Update()
    {
    }

    void OnGUI()
    {
    }
    private void DrawExceptionLog()
    {
        GUIStyle _boxStyle = new GUIStyle(GUI.skin.box);
		_boxStyle.normal.textColor = Color.red;
        GUI.Box(new Rect(0, 20, 440, 280), "--- Exception Log ---", _boxStyle);

        // With no exceptions logged, nothing beyond the empty box is drawn, so the index is never
        // used on an empty list.
        if (m_logList.Count > 0 && m_logList.ContainsKey(LogType.Exception) && m_logList[LogType.Exception].Count > 0)
        {
            Rect _onlyClickRect = new Rect(0, 280, 440, 40);
            
            if (m_drawLogParam.isEnable)
            {
                // 次へ前へのはないので手動で
                if (GUI.Button(new Rect(100, 40, 30, 15), "<<"))
                {
                    m_drawLogParam.index = 0;
                }
                // The button is evaluated before the bound check, so it is always drawn, and a
                // click at the first entry does nothing.
                if (GUI.Button(new Rect(150, 40, 30, 15), "<") && m_drawLogParam.index > 0)
                {
                    m_drawLogParam.index -= 1;
                }
                if (GUI.Button(new Rect(250, 40, 30, 15), ">") && m_drawLogParam.index < m_logList[LogType.Exception].Count - 1)
                {
                    m_drawLogParam.index += 1;
                }
                if (GUI.Button(new Rect(300, 40, 30, 15), ">>"))
                {
                    m_drawLogParam.index = m_logList[LogType.Exception].Count - 1;
                }
                // The position is shown one-based, so index 0 of 5 entries reads "1/5".
                GUI.Label(new Rect(200, 40, 40, 15), (m_drawLogParam.index + 1) + "/" + m_logList[LogType.Exception].Count);
                MessageLog _log = m_logList[LogType.Exception][m_drawLogParam.index];
                StringBuilder _sb = new StringBuilder();
                _sb.Append(_log.condition).Append(System.Environment.NewLine);
                _sb.Append("---------------------------------").Append(System.Environment.NewLine);
                _sb.Append(_log.stackTrace);
                GUI.Label(new Rect(20, 60, 420, 240), _sb.ToString());

                if (GUI.Button(_onlyClickRect, "Close"))
                {
                    m_drawLogParam.isEnable = false;
                }
            }
            else
            {
                GUIStyle _buttonStyle = new GUIStyle(GUI.skin.button);
				_buttonStyle.normal.textColor = Color.red;
                // While collapsed, only the exception count is shown; opening the viewer jumps to
                // the newest entry.
                if (GUI.Button(_onlyClickRect, m_logList[LogType.Exception].Count.ToString(), _buttonStyle))
                {
                    m_drawLogParam.isEnable = true;
                    m_drawLogParam.index = m_logList[LogType.Exception].Count - 1;
                }
            }
        }
    }

    /// <summary>
    /// インゲームログ追記
    /// </summary>
    /// <param name="msg">メッセージ</param>
    private void AddInGameLog(string msg)
    {
        string _str = DebugFunction.Time + msg;
        // Entries accumulate in one string, each ending with CRLF, and are never trimmed here.
        m_InGameLog += _str;
        m_InGameLog += "\r\n";
    }

    /// <summary>
    /// 全部のログを出す
    /// </summary>
    void DrawAllLogLog(LogType logType)
    {
        GUIStyle _boxStyle = new GUIStyle(GUI.skin.box);
		_boxStyle.normal.textColor = Color.red;
        GUI.Box(new Rect(0, 30, Screen.width, Screen.height), "--- " + logType + " Log ---", _boxStyle);
        GUI.Box(new Rect(0, 30, Screen.width, Screen.height), string.Empty, _boxStyle);
        GUI.Box(new Rect(0, 30, Screen.width, Screen.height), string.Empty, _boxStyle);

        // Each early return leaves the header box drawn but skips the layout group, so the Begin
        // and End calls stay paired.
        if (m_logList.Count <= 0)
        {
            return;
        }
            
        if (!m_logList.ContainsKey( logType ))
        {
            return;
        }
        List<MessageLog> _logList = m_logList[logType];
        if (_logList.Count <= 0)
        {
            return;
        }
        GUILayout.BeginVertical();
        GUILayout.Space( 100.0f );

        var _width = Screen.width;
        var _height = (int)(Screen.height * 0.5f);
        m_Position = GUILayout.BeginScrollView(m_Position, GUILayout.Width( _width ), GUILayout.Height( _height ));
        m_logLineMax = _logList.Count();
        // Shows a window of ten entries starting at m_logLine and skips indices outside the list,
        // so with 100 entries and m_logLine at 95 only entries 95 to 99 appear.
        for (int _index = m_logLine; _index < (m_logLine + 10); ++_index)
        {
            if (_index < 0)
            {
                continue;
            }
            if (_index >= _logList.Count())
            {
                continue;
            }

            string strLog = "[" + _index + "]" + _logList[_index].condition;
            if (!m_showSimpleLog)
            {
                strLog += _logList[_index].stackTrace;
            }

            GUILayout.Label( strLog, m_lblStyle );
        }

        GUILayout.EndScrollView();

        GUILayout.EndVertical();
    }

    /// <summary>
    /// Draws a layout button with the console's button style and reports whether it was clicked in
    /// this GUI pass.
    /// </summary>
    public bool ShowGUIBtn( string text ) {
        return GUILayout.Button( text, m_btnStyle );
    }

}
