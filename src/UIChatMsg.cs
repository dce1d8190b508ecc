/*
 * Shows a stack of up to eight timed chat messages from a fixed pool of line objects. Init clones
 * the single prefab line into the pool and starts WaitForClear. Show takes a hidden line, or
 * recycles the oldest visible one when all are in use, puts it at the front of visibleList and
 * lays the stack out again. WaitForClear hides the oldest line once it has been visible for more
 * than five seconds, at most one line per half-second tick.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIChatMsg : MonoBehaviour {
	public enum MessageType {
		normal, warning, error, max
	}

	/// <summary>
	/// Indexed by MessageType. Each TextMesh only supplies the material for that message color and
	/// is itself hidden in Init.
	/// </summary>
	public TextMesh[] textMsgColor;
	public UIChatMsgLine[] panelLine;

	Vector3 startPos;

	List<UIChatMsgLine> visibleList = new List<UIChatMsgLine>();
	List<UIChatMsgLine> hiddenList = new List<UIChatMsgLine>();

	const int maxChatMsg = 8;

	public void Init(){
		Vector3 pos = transform.position;
		pos.x = ScreenAdjust.width * 0.5f;
		transform.position = pos;

		ProcBase.ChangeTextMeshLanguageAllChild(transform);

		if(panelLine.Length == 1){
			UIChatMsgLine source = panelLine[0];
			startPos = source.transform.localPosition;
			
			panelLine = new UIChatMsgLine[maxChatMsg];
			
			for(int i = 0 ; i < maxChatMsg ; i++){
				if(i == 0) panelLine[i] = source;
				else {
					panelLine[i] = Instantiate(source) as UIChatMsgLine;
					panelLine[i].transform.parent = source.transform.parent;
				}
				panelLine[i].gameObject.SetActiveRecursively(false);
				hiddenList.Add(panelLine[i]);
			}
		}

		foreach(TextMesh obj in textMsgColor){
			obj.gameObject.active = false;
		}

		StartCoroutine("WaitForClear");
	}

	public void Show(string message, MessageType type){
		UIChatMsgLine line;
		
		if(hiddenList.Count > 0){
			line = hiddenList[0];
			hiddenList.Remove(line);
		}
		else {
			line = visibleList[visibleList.Count-1];
			visibleList.Remove(line);
		}
		// Index 0 is the newest message, and position i sits i * 26 units above startPos, so older
		// messages move up. For example, the third newest sits at startPos.y + 52.
		visibleList.Insert(0, line);

		line.textChatMsg.text = message;
		line.textShadowLT.text = message;
		line.textShadowRB.text = message;
		line.textChatMsg.renderer.material = textMsgColor[(int)type].renderer.material;

		line.visibleStartTime = Time.timeSinceLevelLoad;
		line.gameObject.SetActiveRecursively(true);

		for(int i = 0 ; i < visibleList.Count ; i++){
			line = visibleList[i];
			Vector3 pos = startPos;
			pos.y = startPos.y + i * 26;
			line.transform.localPosition = pos;
		}
	}

	IEnumerator WaitForClear(){
		while(true){
			if(visibleList.Count > 0){
				// Only the last entry, the oldest, is checked, since it expires first.
				UIChatMsgLine line = visibleList[visibleList.Count-1];
				if(Time.timeSinceLevelLoad - line.visibleStartTime > 5){
					line.gameObject.SetActiveRecursively(false);
					visibleList.Remove(line);
					hiddenList.Add(line);
				}
			}

			yield return new WaitForSeconds(0.5f);
		}
	}
}
