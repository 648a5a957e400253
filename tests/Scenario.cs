using System;
using System.Reflection;

/// <summary>
/// dotnet Tests.dll Type.Method [player arguments]: starts the game in this fresh process and runs a
/// test's scenario, a static method taking the Host. Scenarios are for what only a test's own call
/// may do (a paid store purchase, a failed ad) and for calls the game offers its own code.
/// </summary>
public static class ScenarioProgram
{
	public static int Main(string[] args)
	{
		string name = args[0];
		string scene;
		Host.Settings settings = Program.Parse(args[1..], out scene);
		int dot = name.LastIndexOf('.');
		MethodInfo method = Type.GetType(name.Substring(0, dot)).GetMethod(name.Substring(dot + 1), BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
		var host = new Host(settings, Console.Out);
		try
		{
			host.Start(scene);
			method.Invoke(null, new object[] { host });
			Console.WriteLine("[scenario passed]");
			return 0;
		}
		catch (TargetInvocationException e)
		{
			Console.WriteLine("[scenario failed] " + e.InnerException);
			return 1;
		}
	}
}
