// Part of the plain stand-in for the Unity engine (stubs/UnityEngine): the attributes the game's classes carry, the
// engine's exception type, and the engine namespaces the files import (the stand-in holds nothing in them).
using System;

namespace UnityEngine
{
	// Allowed on any declaration, as the engine's (the game also puts it on enums).
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public class TooltipAttribute : Attribute
	{
		public readonly string tooltip;

		public TooltipAttribute(string tooltip)
		{
			this.tooltip = tooltip;
		}
	}

	public class UnityException : Exception
	{
		public UnityException()
		{
		}

		public UnityException(string message) : base(message)
		{
		}

		public UnityException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}

namespace UnityEngine.Networking
{
	internal static class NamespaceMarker
	{
	}
}

namespace UnityEngine.Video
{
	internal static class NamespaceMarker
	{
	}
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
	internal static class NamespaceMarker
	{
	}
}

namespace UnityEngine.Assertions
{
	internal static class NamespaceMarker
	{
	}
}
