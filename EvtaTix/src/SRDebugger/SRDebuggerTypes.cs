/*
 * Shared debugger types: a completion callback taking a success flag, and enums for console
 * placement, default tabs and pin alignment.
 */
using System;
using SRDebugger.Internal;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine;

namespace SRDebugger
{
	public delegate void ActionCompleteCallback(bool success);
	public enum ConsoleAlignment
	{
		Top,
		Bottom
	}
	public enum DefaultTabs
	{
		SystemInformation,
		Options,
		Console,
		Profiler,
		BugReporter
	}
	public enum PinAlignment
	{
		TopLeft,
		TopRight,
		BottomLeft,
		BottomRight,
		CenterLeft,
		CenterRight,
		TopCenter,
		BottomCenter
	}
}
