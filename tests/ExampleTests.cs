/*
 * Spawns a sign in the example world, interacts with it, and checks its dialogue is shown without
 * any text containing E_.
 */
using UnityEngine;
using Xunit;

public class ExampleTests
{
	[Fact]
	public void ASignReadThroughTheExampleShowsItsText()
	{
		Host.Reset();
		GameController gc = Program.Start();
		Program.Command("spawn Sign");
		string shown = Program.Command("interact Sign");
		Assert.Contains(gc.nameDB.GetName("Sign_StartGame", "Dialogue"), shown);
		Assert.DoesNotContain("E_", shown);
	}
}
