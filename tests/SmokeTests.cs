using Xunit;

public class SmokeTests
{
	[Fact]
	public void MainMenuShowsPresentationOnce()
	{
		Play.Start("_MainMenu");
		Play.Run("wait 2");
		Assert.Contains("designed to improve", Play.Text("NGUIPopupRoot/ValidationPopup(Clone)/Message"));
	}
}
