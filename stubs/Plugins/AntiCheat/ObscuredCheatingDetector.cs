// Stand-in of the anti-cheat plug-in's detector (CodeStage.AntiCheat.Detectors): the obscured types
// here hide nothing, so there is nothing to detect and the callback is never called.
using System;

namespace CodeStage.AntiCheat.Detectors
{
	public static class ObscuredCheatingDetector
	{
		public static void StartDetection(Action callback) { }
	}
}
