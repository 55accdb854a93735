// Stand-in for the Facebook SDK's Facebook.Unity.IResult.
namespace Facebook.Unity
{
	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
	}
}
