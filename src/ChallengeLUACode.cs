/*
 * Drives a level's step-by-step tutorial from named game events, and opens the pause, objectives
 * and add-coins dialogs for three button IDs. The button switch runs for every ID; after it, only
 * levels with a tutorial go on to the event checks. Those checks advance the private tutorialLevel
 * counter and send logic messages onward. The counter is 0 after construction and is set to 1 by
 * "BaseTilesDropped". Each tutorial type acts only at one step value, so the events must arrive in
 * that order. The tutorial type is read from the current level's help value.
 */
using UnityEngine;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.UI;


public class ChallengeLUACode : LUALogicBase
{
    /// <summary>
    /// Current tutorial step. Each branch below acts only at one value and raises it, so a repeated
    /// event cannot replay a step that has already run.
    /// </summary>
    private int tutorialLevel;

    public ChallengeLUACode()
    {
    }

    public override int IncrementMission()
    {
        // Looks up the objectives object on every call, and always returns 0.
        SpaceObjectives objectives = RBG.Utils.FindClass<SpaceObjectives>();
        objectives.IncMissionObjective();
        return 0;
    }

    public override IEnumerator _EventLogic(string ID)
    {
        switch (ID)
        {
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

        // Levels without a tutorial stop here after any button handling, and tutorialLevel is left
        // unchanged.
        if (DBM.res.LevelHasTutorial() == false) 
        {
            yield break;
        }

        if (ID == "BaseTilesDropped")
        {
            if (DBM.res.FUE)
            {
                PlayfabManager.inst.LogFUE("base_tiles_dropped");
            }
            SendLogicMessage("ActivateTutorial");
            // Step 1 is the value that every tutorial type checks for first; a second
            // "BaseTilesDropped" puts the step back to 1.
            tutorialLevel = 1;
        }

        if (ID == "LineBlast")
        {
            // The type is read again for each event, converting the level's help value through int
            // into the enum.
            TUTORIAL_TYPES help = (TUTORIAL_TYPES)(int)CDM.inst.mLevels.GetCurrent().help;
            if (help == TUTORIAL_TYPES.PARAH_LLNCHER)
            {
                // A line blast finishes the launcher tutorial only after a submitted word has
                // moved it from step 1 to 2 (the PARAH_LLNCHER case below); at any other step it
                // does nothing.
                if (tutorialLevel == 2)
                {
                    ++tutorialLevel;
                    SendLogicMessage("RestoreTiles");
                    yield return new WaitForSeconds(0.5f);
                    SendLogicMessage("L2_Tutorial_Complete");
                }
            }
        }

        if (ID == "WordSubmitted")
        {
            TUTORIAL_TYPES help = (TUTORIAL_TYPES)(int)CDM.inst.mLevels.GetCurrent().help;
            switch(help)
            {
                // Word attack is the only type with two word steps: the first word goes from 1 to
                // 2 with a half-second pause, and the second goes from 2 to 3 with no pause.
                case TUTORIAL_TYPES.WORD_ATTACK:
                    if (tutorialLevel == 1)
                    {
                        // The step is raised before the wait so a second word during the half
                        // second cannot run step 1 again.
                        tutorialLevel = 2;
                        SendLogicMessage("RestoreTiles");
                        yield return new WaitForSeconds(0.5f);
                        SendLogicMessage("L1_Tutorial_P2");
                        PlayfabManager.inst.LogFUE("intro_first_word");
                    }
                    else if (tutorialLevel == 2)
                    {
                        SendLogicMessage("RestoreTiles");
                        SendLogicMessage("L1_Tutorial_P3");
                        if (DBM.res.FUE)
                        {
                            PlayfabManager.inst.LogFUE("intro_first_backwards_word");
                        }
                        tutorialLevel = 3;
                    }
                    break;

                // The first word moves the launcher tutorial from 1 to 2 and shows its second
                // part; the LineBlast branch above completes it.
                case TUTORIAL_TYPES.PARAH_LLNCHER:
                    if (tutorialLevel == 1)
                    {
                        ++tutorialLevel;
                        SendLogicMessage("RestoreTiles");
                        yield return new WaitForSeconds(0.5f);
                        SendLogicMessage("L2_Tutorial_P2");
                    }     
                    break;

                // This and the cases after it finish on their first word: the step goes from 1 to
                // 2, tiles are restored, and half a second later the type's completion message is
                // sent.
                case TUTORIAL_TYPES.STORM:
                    if (tutorialLevel == 1)
                    {
                        ++tutorialLevel;
                        SendLogicMessage("RestoreTiles");
                        yield return new WaitForSeconds(0.5f);
                        SendLogicMessage("L3_Tutorial_Complete");
                    }     
                    break;

                case TUTORIAL_TYPES.JELLY:
                    if (tutorialLevel == 1)
                    {
                        ++tutorialLevel;
                        SendLogicMessage("RestoreTiles");
                        yield return new WaitForSeconds(0.5f);
                        SendLogicMessage("JellyHelpComplete");
                    }     
                    break;

                case TUTORIAL_TYPES.STONE:
                    if (tutorialLevel == 1)
                    {
                        ++tutorialLevel;
                        SendLogicMessage("RestoreTiles");
                        yield return new WaitForSeconds(0.5f);
                        SendLogicMessage("StoneTutorialComplete");
                    }     
                    break;

                case TUTORIAL_TYPES.JELLY_BOMB:
                    if (tutorialLevel == 1)
                    {
                        ++tutorialLevel;
                        SendLogicMessage("RestoreTiles");
                        yield return new WaitForSeconds(0.5f);
                        SendLogicMessage("JellyBombTutorialComplete");
                    }     
                    break;

                case TUTORIAL_TYPES.TOY:
                    if (tutorialLevel == 1)
                    {
                        ++tutorialLevel;
                        SendLogicMessage("RestoreTiles");
                        yield return new WaitForSeconds(0.5f);
                        SendLogicMessage("ToyTutorialComplete");
                    }     
                    break;

                case TUTORIAL_TYPES.ICE:
                    if (tutorialLevel == 1)
                    {
                        ++tutorialLevel;
                        SendLogicMessage("RestoreTiles");
                        yield return new WaitForSeconds(0.5f);
                        SendLogicMessage("IceTutorialComplete");
                    }     
                    break;

                case TUTORIAL_TYPES.SPACE_BLOCKERS:
                    if (tutorialLevel == 1)
                    {
                        ++tutorialLevel;
                        SendLogicMessage("RestoreTiles");
                        yield return new WaitForSeconds(0.5f);
                        SendLogicMessage("BlockersTutorialComplete");
                    }     
                    break;
            }
        }

        // This completes the first tutorial whatever the current tutorialLevel or help type.
        if (ID == "DisplayedLastHelp")
        {
            SendLogicMessage("L1_Tutorial_Complete");
            if (DBM.res.FUE)
            {
                PlayfabManager.inst.LogFUE("intro_last_help");
            }
        }
    }
}
