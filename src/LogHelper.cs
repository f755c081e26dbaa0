using log4net;

namespace ZenroRa
{
	/// <summary>
	/// Every entry is written as "| component | method | message" through one shared logger named
	/// "ZenroRa", so each level gives the same column layout.
	/// </summary>
	public static class LogHelper
	{
		private static ILog Logger { get; }= LogManager.GetLogger("ZenroRa");

		public static void Error(string componentName, string methodName, string message)
		{
			Logger.Error($"| {componentName} | {methodName} | {message}");
		}

		public static void Warn(string componentName, string methodName, string message)
		{
			Logger.Warn($"| {componentName} | {methodName} | {message}");
		}

		public static void Info(string componentName, string methodName, string message)
		{
			Logger.Info($"| {componentName} | {methodName} | {message}");
		}

		public static void Debug(string componentName, string methodName, string message)
		{
			Logger.Debug($"| {componentName} | {methodName} | {message}");
		}
	}
}
