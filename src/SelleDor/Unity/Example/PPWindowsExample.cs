using UnityEngine;

namespace SelleDor.Unity.Example
{
	public class PPWindowsExample : PPExampleBase
	{
		/// <summary>
		/// getUrl draws from only these three addresses.
		/// </summary>
		private string[] urls = { "http://billing.example\\/shop\\/rds?act=pay&site_id=GAME&site_srl=10000001&svc_code=PORTAL&location=LOC0001&site_tid=10000001%3A1000000000&user_ip=203.0.113.10&seed=0&fingerprint=00000000000000000000000000000000",
								  "http://portal.example",
								  "http://platform.example" };
	
		// Use this for initialization
		void Start()
		{
			
		}
		
		void OnDestory()
		{
			
		}
		
		string getUrl()
		{
			// The int overload of Random.Range excludes its upper bound, so with three entries the
			// index is 0, 1 or 2. An empty array would make this throw.
			return urls[Random.Range(0, urls.Length)];
		}
	
		public  void LoginByPmangWeb(string accessToken)
		{
			// The token itself is never written: a non-empty token logs as asterisks, and a null
			// or empty one logs as nothing.
			PPUtils.Log("PP::LoginByPmangWeb - accessToken:" + (string.IsNullOrEmpty(accessToken) ? "" : "***"));
			PPUtils.LogWarning("Only Windows works");
		}
		
		public void UpdateProfileImage()
		{
			PPUtils.Log("PP::UpdateProfileImage");
			PPUtils.LogWarning("Only Windows works");
		}
		
		public  void InitWebBrowser()
		{
			PPUtils.Log("PP::InitWebBrowser");
			PPUtils.LogWarning("Only Windows works");
		}
		
		public  void NavigateModal1()
		{
			PPUtils.Log("PP::NavigateModal1");
			PPUtils.LogWarning("Only Windows works");
		}
		
		public  void NavigateModal2(string url = null)
		{
			PPUtils.Log("PP::NavigateModal2");
			PPUtils.LogWarning("Only Windows works");
		}
		
		public  void Navigate1()
		{
			PPUtils.Log("PP::Navigate1");
			PPUtils.LogWarning("Only Windows works");
		}
		
		public  void Navigate2(string url = null)
		{
			PPUtils.Log("PP::Navigate2");
			PPUtils.LogWarning("Only Windows works");
		}
		
		public  void MessageBox()
		{
			PPUtils.Log("PP::MessageBox");
			PPUtils.LogWarning("Only Windows works");
		}
	}
}
