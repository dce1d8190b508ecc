/*
 * Holds a chat line's text meshes and a visible-start time value.
 */
using UnityEngine;

public class UIChatMsgLine : MonoBehaviour {
	public TextMesh	textChatMsg;
	public TextMesh	textShadowLT;
	public TextMesh	textShadowRB;
	public float	visibleStartTime;
}
