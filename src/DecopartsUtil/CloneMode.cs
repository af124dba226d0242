using UnityEngine;

namespace DecopartsUtil
{
	//どのように複製を行うか
	public enum CloneMode
	{
		FollowParent = 0,	//親が回転すると一緒に回転する
		/// <summary>
		/// Value is 1, right after FollowParent.
		/// </summary>
		KeepRotate			//変に回転する
	};
}
