// Stand-in for Unity 4's engine: Debug (the console), UnityException and the inspector attributes.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		/// <summary>
		/// Also kept in EngineHost.errors.
		/// </summary>
		public static void LogError(object message)
		{
			string text = message == null ? "Null" : message.ToString();
			EngineHost.errors.Add(text);
			Console.Error.WriteLine("Error: " + text);
		}
	}

	public class UnityException : SystemException
	{
		public UnityException()
		{
		}

		public UnityException(string message) : base(message)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName)
		{
		}
	}
}
