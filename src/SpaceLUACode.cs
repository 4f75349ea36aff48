/*
 * Scripts the space mode's tutorial and missions by event name. Button IDs open dialogs, while
 * tutorial events send logic messages to move to the next step and log analytics events. Some
 * events wait on dialogs closing before they go on. Mission events advance the SpaceObjectives
 * index, wait for the mission panel, then reset and show the objectives dialog.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using DRANORIX;

public class SpaceLUACode : LUALogicBase {

    int tutorialLevel;

    static Dictionary<string, int> aig;
    /// <summary>
    /// Advances the SpaceObjectives mission index; the return value is always 0.
    /// </summary>
    public override int IncrementMission() {
        Utils.FindClass<SpaceObjectives>(false).IncMissionObjective();
        return 0;
    }
	public override IEnumerator _EventLogic(string ID) {     

        // The tutorial step is read from the script variables on every event, 0 when unset; a set
        // value must parse as an integer.
        tutorialLevel = mVars.ContainsKey("TutorialLevel") ? int.Parse(mVars["TutorialLevel"].ToString()) : 0;

        switch(ID) {
            case "BTN_ID_MAIN_PAUSE":
                ShowDlg("__PauseDlg");
                break;
            case "BTN_ID_MISSION_DLG":
                ShowDlg("__ObjectivesDlg");
                break;
            case "BTN_ID_ADD_COINS":
                ShowDlg("__AddCoinsDlg");
                break;
        }

        if(ID == "BaseTilesDropped") {
            SendLogicMessage("ShowIntroLogScreen");
            SendGAEvent("SCREEN", "FUE", "intro_show_first_mission");
        }

        // Shows two help steps in order, each waiting until its dialog closes, before control
        // returns and the first word's tiles are enabled.
        if(ID == "CapLog0Finished") {
            yield return new WaitForSeconds(0.5f);
            SendLogicMessage("ShowHelp_Mission");

            while(DlgWaiting("ObjectivesHelpPanel")) {
                yield return null;
            }

            SendLogicMessage("ShowHelp_Mission2");

            while(DlgWaiting("__ObjectivesDlg")) {
                yield return null;
            }

            SendLogicMessage("ReturnUserControl");
            SendLogicMessage("EnableWord1Tiles");
        }

        // Only tutorial steps 1 and 2 react to a word; step 1 pauses before enabling the second
        // word, step 2 enables column tiles.
        if(ID == "WordSubmitted") {
            if(tutorialLevel == 1) {
                SendLogicMessage("RestoreTiles");
                yield return new WaitForSeconds(0.5f);
                SendLogicMessage("EnableWord2Tiles");
                SendGAEvent("SCREEN", "FUE", "intro_first_word");
            } else if(tutorialLevel == 2) {
                SendLogicMessage("RestoreTiles");
                SendLogicMessage("EnableColumnTiles");
                SendGAEvent("SCREEN", "FUE", "intro_first_backwards_word");
            }
        }

        if(ID == "TilesDragged") {
            SendLogicMessage("RestoreTiles");
            SendLogicMessage("TutorialComplete");
            
            SendGAEvent("SCREEN", "FUE", "intro_column_drag");
        }

        if(ID == "BTN_ID_DESTROY_UFO") {
            
            SendLogicMessage("BlowUpUFO");
        }

        // The mission index advances before the log screen and the wait on Mission1Panel; the
        // objectives dialog opens only after the reset.
        if(ID == "ACTIVATED_SHIELDS") {
            SendGAEvent("SCREEN", "FUE", "space_enabled_shields");
            
            IncrementMission();
            yield return new WaitForSeconds(0.5f);
            
            SendLogicMessage("EnableUFOTimer");
            SendLogicMessage("ShowIntroLogScreen");
            
            while(DlgWaiting("Mission1Panel")) {
                yield return null;
            }
            
            SendLogicMessage("EndOfMissionReset");
            ShowDlg("__ObjectivesDlg");
        }

        // Same completion sequence as shield activation, without enabling the UFO timer.
        if(ID == "UFOS_DESTROYED") {
            SendGAEvent("SCREEN", "FUE", "space_ufos_destroyed");

            IncrementMission();
            yield return new WaitForSeconds(0.5f);

            SendLogicMessage("ShowIntroLogScreen");

            while(DlgWaiting("Mission1Panel")) {
                yield return null;
            }

            SendLogicMessage("EndOfMissionReset");
            ShowDlg("__ObjectivesDlg");

        }

	}
}
