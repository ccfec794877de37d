// The WiFi race screen's right part: the search label and animation, the create button and the cells of the rooms found
// on the local network, each with its enter button (enterButton1, enterButton2, ...).
using System.Linq;

namespace HappyRacingStart
{
	public static partial class Scene
	{
		private const int WIFI_ROOM_CELLS = 3;

		private static void SetUpWifiScreen(MultiplayerWifiScreen screen)
		{
			Set(screen, "multiplayerWifiScreenRightPart", Child<MultiplayerWifiScreenRightPart>(screen.transform, "multiplayerWifiScreenRightPart", part =>
				Set(part, "playerRoomCells", Enumerable.Range(1, WIFI_ROOM_CELLS).Select(number => Child<GUIPlayerRoomCell>(part.transform, "playerRoomCell" + number, cell =>
					Set(cell, "enterButton", Child<tk2dUIItem>(cell.transform, "enterButton" + number)))).ToList())));
		}
	}
}
