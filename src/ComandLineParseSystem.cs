/*
 * Sets VrGame.DemoMode from the process arguments, once on Awake and again whenever
 * ParseCommandLines is called.
 */
using System;

public class ComandLineParseSystem : GameSystem
{
	void Awake()
	{
		CheckIfDemoModeEnabled(Environment.GetCommandLineArgs());
	}

	static bool CheckIfDemoModeEnabled(string[] args)
	{
		for (int i = 0; i < args.Length; i++)
		{
			// The match is exact and case-sensitive, so "-Demo" leaves demo mode off.
			if(args[i].Equals("-demo"))
			{
				VrGame.DemoMode = true;
				return true;
			}
		}
		VrGame.DemoMode = false;
		return false;
	}

	public static void ParseCommandLines()
	{
		CheckIfDemoModeEnabled(Environment.GetCommandLineArgs());
	}
}
