// Stand-in for the Boo runtime, written for the scripts in src/: the string concatenation that
// compiled UnityScript calls.
namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		public static string op_Addition(string lhs, string rhs) => lhs + rhs;
	}
}
