// Dungeon, tower, rock-paper-scissors inside their duels, and pausing a battle, played through the game's own code.
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class DungeonTowerTests
{
	readonly ITestOutputHelper m_out;
	public DungeonTowerTests(ITestOutputHelper o) { m_out = o; }

	[Fact]
	public void Debug()
	{
		TestGame.ToLobby();
		EAUser.Instance.EquipAnimal(EAUser.Instance.Animals[1][0]);
		TestGame.Tap("EALobbyUI.onClickTowerButton");
		TestGame.Tap("EATowerPopup.onClickRewardInfoButton");
		foreach (var p in PopupUI.popupStack)
			m_out.WriteLine(p.GetType().Name + " " + string.Join(",", p.GetComponentsInChildren<UIPanel>().Select(u => u.name + "=" + u.depth + "/" + u.transform.parent.name)));
	}
}
