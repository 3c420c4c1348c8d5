/*
 * Holds a single static Logging flag, on until code clears it.
 */
namespace Dordevel
{
	public static class DordevelSettings
	{
		public static bool Logging = true;
	}
}
