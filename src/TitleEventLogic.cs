/*
 * Maps title-screen button IDs to actions: Play sends a PlayLastLevel logic message, three other
 * IDs open named panels, and unknown IDs do nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TitleEventLogic : LUALogicBase
{

	public override IEnumerator _EventLogic(string ID) {

		switch (ID) {
			case "BTN_ID_TITLE_PLAY_BTN":
				SendLogicMessage("PlayLastLevel");
				break;
			case "BTN_ID_TITLE_SELECT_LEVEL_BTN":
				ShowDlg("SelectLevelPanel");
				break;
			case "BTN_ID_TITLE_COMPETE_BTN":
				ShowDlg("SocialPlayPanel");
				break;
			case "BTN_ID_TITLE_SETTINGS_BTN":
				ShowDlg("SettingsPanel");
				break;
		}

		yield return null;

	}
}
