/*
 * Keeps an InternetReachabilityVerifier, added at Awake, on a persistent object and exposes its
 * current status.
 */
namespace DorteRia
{
	public class IRVManager : SingletonForGameObject<IRVManager>
	{
		InternetReachabilityVerifier _verifier;

		public InternetReachabilityVerifier.Status currentNetStatus
		{
			get { return _verifier.status; }
		}

		protected override void DorteRiaAwake()
		{
			DontDestroyOnLoad(gameObject);
			_verifier = gameObject.AddComponent<InternetReachabilityVerifier>();
		}
	}
}
