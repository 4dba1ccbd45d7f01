// A stand-in for Unity's ad service: no network and no real ads; ready once initialised, Show prints that an ad was shown.
namespace UnityEngine.Advertisements
{
	public static class Advertisement
	{
		static bool initialized;
		public static void Initialize(string gameId, bool testMode) => initialized = true;
		public static bool isReady() => initialized;
		public static void Show() => System.Console.WriteLine("ad shown");
	}
}
