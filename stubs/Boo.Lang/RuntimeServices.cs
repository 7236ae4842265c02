// Stand-in for the Boo language runtime helper that the converted scripts call; Boo.Lang is not on NuGet.
namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		public static string op_Addition(string lhs, string rhs)
		{
			return lhs + rhs;
		}
	}
}
