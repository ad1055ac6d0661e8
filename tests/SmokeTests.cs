using Xunit;

namespace Tests
{
	public class SmokeTests
	{
		[Fact]
		public void FirstLaunchReachesMainScreen()
		{
			var phone = AppFixture.StartToMainScreen();
			Assert.Contains("bonusCardButton", phone.Screen());
		}
	}
}
