/*
 * Runs a script of commands that drives a character on a deco part. DecopartsRoutine copies the
 * CharaScript command list into m_localCommand and works through it in blocks. A block runs up to
 * and including the next NEXT, END, WAIT or WAIT_RANDOM_ANIME entry. Each non-WAIT command in a
 * block goes through ExecuteCommand to a CMD_ method that moves, jumps, animates, turns the
 * character or polls for an event. A WAIT at the end of a block then holds for its timer. m_rno
 * marks where the next block starts and only moves forward, while ADD_COMMAND appends entries that
 * later blocks pick up.
 */
using UnityEngine;
using Random = UnityEngine.Random;
using System.Collections;
using System.Collections.Generic;
using System;

public class CharacterState_Decoparts_Script : CharacterState_DecopartsBase
{
	/*========================================================================================*/
	/*===                                   メンバー変数                                  ===*/
	/*======================================0==================================================*/

	private CharaScript m_parameter;
	/// <summary>
	/// Index in m_localCommand of the first entry of the next block; it starts at 0 and grows by
	/// the size of each finished block.
	/// </summary>
	private int m_rno;
	private int m_ctr;
	/// <summary>
	/// Working copy of the script, filled from cmdList.data when the routine starts and extended by
	/// ADD_COMMAND, so appending never alters cmdList.data itself.
	/// </summary>
	private List<CharaScriptData.Data> m_localCommand = new List<CharaScriptData.Data>();

	/*========================================================================================*/
	/*===                                   メンバー関数                                  ===*/
	/*========================================================================================*/

	/*==========================================*/
	//生成・初期化
	/*==========================================*/
	
	/** コンストラクタ */
	public CharacterState_Decoparts_Script( Character chara, CharacterAnimeManager anime, object param, bool resume )
	: base( chara, anime, CharacterState.Decoparts_Script )
	{
	}
	
	/** 正常終了処理 */
	public override void OnFinished()
	{
		// The script's onFinish callback runs after the base handling and receives the userData
		// carried by the CharaScript.
		base.OnFinished();
		if (m_parameter.onFinish != null) {
			m_parameter.onFinish(m_parameter.userData);
		}
	}
	
	protected override IEnumerator OnDecopartsMoving()
	{
		if( decoparts != null )
		{
			// Scale and rotation go back to identity before the onMoving callback and the base
			// moving routine run.
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler( Vector3.zero );
			if (m_parameter.onMoving != null) {
				m_parameter.onMoving(m_parameter.userData);
			}
		}
		RunAsyncAndBlockedResume( base.OnDecopartsMoving() );
		yield return null;
	}

	/*==========================================*/
	//更新
	/*==========================================*/
	
	/** メインルーチン */
	protected override IEnumerator DecopartsRoutine(object param, bool resumed)
	{
		CharaScript p = (CharaScript) param;
		// Kept in a field so the CMD_ methods and the finish and moving handlers can reach
		// posList, entryPoint and the callbacks.
		m_parameter = p;
		m_localCommand.Clear();
		m_localCommand.AddRange(m_parameter.cmdList.data);

		while(true)
		{
			// Example: with [MOVE, ANIME, WAIT, MOVE] and m_rno 0, the count is 3 and the block
			// closes at WAIT; on the next pass m_rno is 3 and the count is 1, since the last MOVE
			// runs to the end of the list.
			int cnt = GetNextCommandCount(m_parameter);
			if (cnt <= 0) {
				break;
			}

			// The block's last entry decides whether the block ends with a wait, a timer or
			// neither.
			CharaScriptData.Data endCommand = m_localCommand[m_rno + cnt - 1];
			bool isWaitCommand = false;
			float waitTimer = 0.0f;
			// A NEXT or END block has no command of its own to run, so its last entry is left out
			// of executeCount.
			if( endCommand.actionType == CharaScript.Type.NEXT || endCommand.actionType == CharaScript.Type.END )
			{
				isWaitCommand = true;
			}
			else if( endCommand.actionType == CharaScript.Type.WAIT )
			{
				// Two values give a random duration between fParam[0] and fParam[1], so {1, 3}
				// waits 1 to 3 seconds; one value is a fixed duration.
				if( endCommand.fParam.Length > 1 )
				{
					waitTimer = UnityEngine.Random.Range( endCommand.fParam[0], endCommand.fParam[1] );
				}
				else
				{
					waitTimer = endCommand.fParam[0];
				}
			}
			// WAIT and WAIT_RANDOM_ANIME keep their entry in executeCount: the loop skips WAIT,
			// and WAIT_RANDOM_ANIME runs as the block's last command. For example, [MOVE, NEXT]
			// gives a cnt of 2 and an executeCount of 1.
			int executeCount = cnt - ( isWaitCommand ? 1 : 0 );

			List<IEnumerator> waitCommand = new List<IEnumerator>();
			for( int i = 0; i < executeCount; ++i )
			{
				CharaScriptData.Data tempData = m_localCommand[ m_rno + i ];
				if( tempData.actionType != CharaScript.Type.WAIT )
				{
					// Only the final executed command of a NEXT or END block gets isWait set.
					bool isWait = isWaitCommand && ( i == executeCount - 1 );
					RunAsyncAndBlockedResume( ExecuteCommand( tempData, isWait ) );
				}
			}
			if( waitCommand.Count > 0 )
			{
				bool isEnd = false;
				while( !isEnd )
				{
					isEnd = true;
					foreach( IEnumerator cmd in waitCommand )
					{
						if( !cmd.MoveNext() )
						{
							isEnd = false;
						}
					}
					yield return null;
				}
			}
			else
			{
				yield return null;
			}

			// waitTimer stays 0 unless the block closed with WAIT, so other blocks move straight
			// on; otherwise the timer is counted down by frame time.
			while( waitTimer > 0.0f )
			{
				waitTimer -= Time.deltaTime;
				yield return null;
			}
			// Skips the whole block, including its closing entry; entries appended by an
			// ADD_COMMAND in this block are counted on the next pass.
			m_rno += cnt;
		}
		yield return null;
	}

	/** コマンドが完了するまでのコマンド数取得 */
	private int GetNextCommandCount(CharaScript p)
	{
		int ret = 0;
		// Returning 0 once m_rno reaches the end of the list is what stops the main loop.
		if( m_localCommand.Count <= m_rno ) {
			return 0;
		}
		// The count includes the blocking entry itself; with no blocking entry left, it runs to
		// the end of the list.
		for( int i = m_rno; i < m_localCommand.Count; ++i )
		{
			ret++;
			if( IsBlock( m_localCommand[i].actionType ) )
			{
				break;
			}
		}
		return ret;
	}

	/** ブロックが必要かどうか */
	private bool IsBlock( CharaScript.Type _type )
	{
		// These four types close a block.
		return
				(_type == CharaScript.Type.NEXT) ||
				(_type == CharaScript.Type.END) ||
				(_type == CharaScript.Type.WAIT) ||
				(_type == CharaScript.Type.WAIT_RANDOM_ANIME);
	}

	/** 個別コマンド实行 */
	private IEnumerator ExecuteCommand(CharaScriptData.Data _data, bool isWait)
	{
		// WAIT and any type not listed end the enumerator without yielding a frame; the others run
		// their command and then yield once. NEXT and END never arrive here, because each closes
		// its block and is left out of executeCount.
		switch( _data.actionType )
		{
		case CharaScript.Type.WAIT:
			yield break;
		case CharaScript.Type.MOVE:
			CMD_Move( _data );
			break;
		case CharaScript.Type.UPDATE_POS:
			RunAsyncAndBlockedResume( CMD_UpdatePos( _data ) );
			break;
		case CharaScript.Type.JUMP:
			CMD_Jump(_data);
			break;
		case CharaScript.Type.RETURN:
			CMD_Return(_data);
			break;
		case CharaScript.Type.ANIME:
			CMD_Anime(_data);
			break;
		case CharaScript.Type.LOOK_POS:
			CMD_LookPos( _data );
			break;
		case CharaScript.Type.LOOK_AT:
			CMD_LookAt( _data );
			break;
		case CharaScript.Type.EVENT:
			RunAsyncAndBlockedResume( CMD_Event( _data ) );
			break;
		case CharaScript.Type.Z_CHANGE:
			CMD_ZChange(_data);
			break;
		case CharaScript.Type.Z_NORMALIZE:
			CMD_ZNormalize(_data);
			break;
		case CharaScript.Type.ADD_COMMAND:
			CMD_AddCommand(_data);
			break;
		case CharaScript.Type.WAIT_RANDOM_ANIME:
			RunAsyncAndBlockedResume(CMD_WaitRandomAnime(_data));
			break;
		default:
			yield break;
		}
		yield return null;
	}

	/** MOVE */
	private void CMD_Move( CharaScriptData.Data cmd ) {
		// iParam[0] indexes posList, and that entry is an offset from the part's local position;
		// fParam[0], when present, is added to z.
		int no = cmd.iParam[0];
		bool isWalk = ( cmd.iParam.Length > 1 ) && ( cmd.iParam[1] != 0 );
		// Normalizing is the default when iParam has two or fewer entries, so {2, 1} walks to
		// posList[2] with normalizing.
		bool isNormalized = (cmd.iParam.Length <= 2) || (cmd.iParam[2] != 0);
		float fix = ((cmd.fParam != null) && (cmd.fParam.Length > 0)) ? cmd.fParam[0] : 0.0f;
		Vector3 pos = decoparts.transform.localPosition + m_parameter.posList[no] + new Vector3(0.0f, 0.0f, fix);
		// A positive iParam[3] is an animation to play while moving and takes precedence over the
		// walk or run choice.
		if (cmd.iParam.Length > 3 && cmd.iParam[3] > 0) {
			PlayAnimeAndMoveAsync((CharaAnime)cmd.iParam[3], pos, -1.0f);
		} else if( isWalk ) {
			if (isNormalized) {
				GotoWalkLiner(pos);
			} else {
				GotoWalkLinerNoNormalize(pos);
			}
		} else {
			if (isNormalized) {
				GotoRunningLiner(pos);
			} else {
				GotoRunningLinerNoNormalize(pos);
			}
		}
	}

	/** UPDATE_POS */
	private IEnumerator CMD_UpdatePos( CharaScriptData.Data cmd ) {
		yield return null;
	}

	/** JUMP */
	private void CMD_Jump(CharaScriptData.Data cmd) {
		int no = cmd.iParam[0];
		// fParam[0] multiplies DEFAULT_JUMP_SPEED (1 when absent), and fParam[1] replaces
		// DEFAULT_JUMP_HEIGHT.
		float speed = ((cmd.fParam != null) && (cmd.fParam.Length > 0)) ? cmd.fParam[0] : 1.0f;
		float jump = ((cmd.fParam != null) && (cmd.fParam.Length > 1)) ? cmd.fParam[1] : DEFAULT_JUMP_HEIGHT;
		Vector3 pos = decoparts.transform.localPosition + m_parameter.posList[no];
		PlayJumpMotionAsync( pos, DEFAULT_JUMP_SPEED * speed, jump );
	}

	/** RETURN */
	private void CMD_Return(CharaScriptData.Data cmd) {
		// entryPoint is an offset from the part's local position, and the run there is not
		// normalized.
		GotoRunningLinerNoNormalize(decoparts.transform.localPosition + m_parameter.entryPoint);
	}

	/** ANIME */
	private bool CMD_Anime( CharaScriptData.Data cmd ) {
		CharaAnime anime = (CharaAnime)cmd.iParam[ 0 ];
		// A missing or nonzero iParam[1] loops the animation; otherwise a missing or nonzero
		// iParam[2] uses PlayAnimeAsync, so {anime, 0, 0} falls through to a plain Play.
		bool oneLoop = (cmd.iParam.Length <= 1) || (cmd.iParam[1] != 0);
		bool isSync = (cmd.iParam.Length <= 2) || (cmd.iParam[2] != 0);
		if( oneLoop ) {
			animeManager.PlayLoop( anime );
		} else {
			if( isSync ) {
				PlayAnimeAsync( anime );
			} else {
				animeManager.Play( anime );
			}
		}
		return isSync;
	}

	/** LOOK_POS */
	private void CMD_LookPos( CharaScriptData.Data cmd ) {
		int no = cmd.iParam[0];
		// Like MOVE and JUMP, the posList entry is an offset from the piece position.
		Vector3 pos = decoparts.transform.localPosition + m_parameter.posList[no];
		SetLookDirection( pos );
	}

	/** LOOK_AT */
	private void CMD_LookAt( CharaScriptData.Data cmd ) {
		// iParam[0] chooses back or front and iParam[1] chooses left. Left and right swap on a
		// turned part, so a 1 in iParam[1] there gives SetLeftOrRight(false).
		bool isBack		= ( cmd.iParam[ 0 ] != 0 );
		bool isLeft		= ( cmd.iParam[ 1 ] != 0 );
		if (decoparts.IsTurned()) {
			isLeft = !isLeft;
		}
		character.SetFrontOrBack( isBack );
		character.SetLeftOrRight( isLeft );
	}

	/** EVENT */
	private IEnumerator CMD_Event( CharaScriptData.Data cmd ) {
		// Without a recvEvent callback the command ends at once.
		if( m_parameter.recvEvent != null ) {
			int no = cmd.iParam[ 0 ];
			// fParam[0] is a timeout in seconds; without it, polling goes on until recvEvent(no)
			// returns true. A timeout of 0 ends after the first failed poll without yielding a
			// frame.
			bool isTimer	= ( cmd.fParam != null ) && ( cmd.fParam.Length > 0 );
			float timer		= ( cmd.fParam == null ) || ( cmd.fParam.Length <= 0 ) ? 0.0f : cmd.fParam[ 0 ];
			while( !m_parameter.recvEvent( no ) ) {
				if( isTimer ) {
					timer -= Time.deltaTime;
					if( timer <= 0.0f ) {
						break;
					}
				}
				yield return null;
			}
		}
	}

	/** Z_CHANGE */
	private void CMD_ZChange( CharaScriptData.Data cmd ) {
		// Adds fParam[0] to the current z and keeps x and y.
		float z			= cmd.fParam[ 0 ];
		Vector3 pos		= GetPosition();
		SetPosition( new Vector3( pos.x, pos.y, pos.z + z ) );
	}

	/** Z_NORMALIZE */
	private void CMD_ZNormalize( CharaScriptData.Data cmd ) {
		SetNormalizePosition();
	}

	/** ADD_COMMAND */
	private void CMD_AddCommand( CharaScriptData.Data cmd ) {
		int no = cmd.iParam[ 0 ];
		// getCommand receives the number and the userData; its entries go to the end of the list,
		// so they run after everything already queued.
		CharaScriptData data = m_parameter.getCommand( no, m_parameter.userData );
		m_localCommand.AddRange( data.data );
	}

	/** WAIT_RANDOM_ANIME */
	private IEnumerator CMD_WaitRandomAnime(CharaScriptData.Data cmd)
	{
		CharaAnime animeNo	= (CharaAnime)cmd.iParam[0];
		float waitTimer		= UnityEngine.Random.Range(cmd.fParam[0], cmd.fParam[1]);
		float randTimer		= 1.0f;
		// Range(0, 100) < 20 hits 20 of the 100 values, giving a 20% chance on each attempt.
		int randValue		= 20;
		// The animation and shadow state are captured at the start so the callback can restore
		// them after the random animation.
		CharaAnime currentAnime = animeManager.CurrentAnime;
		bool isShadow = IsShadowEnable();

		while( waitTimer > 0.0f )
		{
			// An attempt happens only when no animation is playing and randTimer has run out;
			// randTimer goes back to 1 second after every attempt, whether or not the animation
			// played.
			if( !animeManager.IsPlaying() && (randTimer <= 0.0f) )
			{
				if( UnityEngine.Random.Range(0, 100) < randValue )
				{
					animeManager.PlayWithCallbacks(
						animeNo,
						() =>
						{
							// When the random animation ends, the animation captured at the start
							// loops again, and the shadow is hidden again if it was off at the
							// start.
							animeManager.PlayLoop(currentAnime);
						if( !isShadow )
						{
							HideShadow();
						}
						});
				}
				randTimer = 1.0f;
			}
			waitTimer -= Time.deltaTime;
			randTimer -= Time.deltaTime;
			yield return null;
		}
	}
}
