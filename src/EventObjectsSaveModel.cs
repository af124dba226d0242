/*
 * Saves two event object flags: the balloon starts off, the board hand starts on.
 */
using System;

[Serializable()]
public class EventObjectsSaveModel {
	public bool isBalloonEnable;
	public bool IsBoardHandEnable = true;
}
