using UnityEngine;
using Text.KeyIndex;

//!!! MonoBehaviourをアタッチするとBinaryManager.csのアイテム名解析がNullObjectから取れてしまい、セーブしたときに壊します.
//!!! アイテム名編集の際に回避していただいても構いませんが、元に戻すのを忘れないでください
public class SpecialItemInfo : MonoBehaviour
{
}
