/*
 * Tracks three objectives for each of five space missions: a score target, a word to make, and a
 * task with a count and total. Init loads targets from config rows and the saved mission index.
 * Gameplay then reports words, scores, UFO kills and captures, and each newly met objective raises
 * onEvent with a hashtable naming it.
 */
using DRANORIX;
using UnityEngine;
using System.Collections;

public class SpaceObjectives: MonoBehaviour {
    int _currentObjIndex;

    public event System.Action<Hashtable> onEvent;

    /// <summary>
    /// Default targets, overwritten by Init from the config rows.
    /// </summary>
    int[] _obj1Scores = {200, 400, 600, 800, 1000};
    string[] _obj2Words = {"ALIEN", "SPACE", "UFO", "ZAP", "DEFENSE"};
    string[] _obj3Desc = {"Create 3 words in 30 seconds", "Destroy a UFO", "Capture an alien", "Make a word worth more than 50 points", "Make a word using 2 gold letters"};
    int[] _obj3Total = {1, 2, 2, 1, 3};
    /// <summary>
    /// A third objective counts as met once its count reaches its total.
    /// </summary>
    int[] _obj3Count = new int[5];
    bool[] _obj1 = new bool[5];
    bool[] _obj2 = new bool[5];

    public void Init() {
        // Rows OBJ_1 to OBJ_15 hold three per mission: i%3 picks the objective, i/3 the mission,
        // so i=7 loads OBJ_8 into _obj2Words[2].
        for(int i=0; i<15; i++) {
            CD_SpaceMarinesData.Data obj = CDM.inst.mSpaceMarines.GetData("OBJ_"+(i+1));
            if(i%3 == 0) _obj1Scores[i/3] = int.Parse(obj.task);
            if(i%3 == 1) _obj2Words[i/3] = obj.task;
            if(i%3 == 2) {
                _obj3Desc[i/3] = Utils.XLAT(obj.xlatID);
                _obj3Total[i/3] = obj.count;
            }
        }

        _currentObjIndex = DBM.res.spaceMarines.CurObjective;
        // The game score restarts on each Init, while the per-mission progress arrays are kept.
        _curGameScore = 0;
    }

    public int GetObjectiveIndex() { return _currentObjIndex; }
    /// <summary>
    /// A is the score target, B the word, and C the task text, count and total. D is the number met
    /// across all missions, from 0 to 15. E and F tell whether the current mission's first two
    /// objectives are met.
    /// </summary>
    public Hashtable GetCurrentObjectives() {
        Hashtable vals = new Hashtable();
        vals.Add("A", _obj1Scores[_currentObjIndex]);
        vals.Add("B", _obj2Words[_currentObjIndex]);
        
        vals.Add("C", Utils.Hash("A",_obj3Desc[_currentObjIndex], "B",_obj3Count[_currentObjIndex], "C",_obj3Total[_currentObjIndex]));

        //determine how many are complete
        int completedObjs = 0;
        for(int i=0; i<5; i++) {
            completedObjs += _obj1[i] ? 1 : 0;
            completedObjs += _obj2[i] ? 1 : 0;
            completedObjs += _obj3Count[i] >= _obj3Total[i] ? 1 : 0;
        }
        vals.Add("D", completedObjs);

        vals.Add("E", _obj1[_currentObjIndex]);
        vals.Add("F", _obj2[_currentObjIndex]);
        return vals;
    }

    public void SubmitWord(Hashtable wordData) {
        //objective 2 check
        string word = wordData["A"].ToString();
        if(word == _obj2Words[_currentObjIndex] && _obj2[_currentObjIndex] == false) {
            _obj2[_currentObjIndex] = true;
            // Event names are 1-based, so index 0 meeting its word objective sends M1O2.
            if(onEvent != null) onEvent.Invoke(Utils.Hash("A", string.Format("M{0}O2", _currentObjIndex+1)));
        }

        switch(_currentObjIndex) {
            case 0:
				
                // Update lowers the timer from 0 each frame, so the first word opens a 30-unit
                // window; words count until it runs out.
                if(_wordTimer < 0f) {
                    _wordTimer = 30f; //track words made in this 30s window
                    _wordCount = 0;
                }
				
                _wordCount++;
				
                // Mission index 0's task completes once, on the third word within one window, and
                // reports obj3.
                if(_wordCount >= 3 && _obj3Count[_currentObjIndex] == 0) {
					_obj3Count[_currentObjIndex]++;
					if(onEvent != null) onEvent.Invoke(Utils.Hash("A", "obj3"));
                }
                break;
            case 4:
                int goldTileCount = 0;
                // Counts letter entries C0 to C9 whose Gold value is above 0.
                for(int i=0; i<10; i++) {
                    string key = "C"+i;
                    if(wordData.ContainsKey(key)) {
                        bool isGold = int.Parse((wordData[key] as Hashtable)["Gold"].ToString()) > 0;
                        goldTileCount += isGold ? 1 : 0;
                    }
                }

                // Each word with two or more gold letters adds one; M5O3 fires when the count
                // reaches the total.
                if(goldTileCount >= 2 && _obj3Count[_currentObjIndex] < _obj3Total[_currentObjIndex]) {
                    _obj3Count[_currentObjIndex]++;
                    if(_obj3Count[_currentObjIndex] == _obj3Total[_currentObjIndex])
                        if(onEvent != null) onEvent.Invoke(Utils.Hash("A", "M5O3"));
                }
                break;
        }
    }

    int _curGameScore;
    public void SubmitScore(int wordScore) {
        // Scores add up over the game: with a 200 target, words of 120 and 90 meet it on the
        // second submit.
        _curGameScore += wordScore;
        if(_curGameScore >= _obj1Scores[_currentObjIndex] && _obj1[_currentObjIndex] == false) {
            _obj1[_currentObjIndex] = true;
            if(onEvent != null) onEvent.Invoke(Utils.Hash("A", string.Format("M{0}O1", _currentObjIndex+1)));
        }

        // At mission index 3, one word scoring 50 or more meets the task once.
        if(_currentObjIndex == 3 && wordScore >= 50 && _obj3Count[3] == 0) {
            _obj3Count[3]++;
            if(onEvent != null) onEvent.Invoke(Utils.Hash("A", "M4O3"));
        }
    }

    public void UFODestroyed() {
        // Counts only at mission index 1 and stops at the total; M2O3 also carries the count under
        // B.
        if(_currentObjIndex == 1 && _obj3Count[_currentObjIndex] < _obj3Total[_currentObjIndex] ) {
            _obj3Count[1]++;
            if(_obj3Count[_currentObjIndex] == _obj3Total[_currentObjIndex])
                if(onEvent != null) onEvent.Invoke(Utils.Hash("A", "M2O3", "B", _obj3Count[1]));
        }
    }

    public void CaptureAlien() {
        // The analytics event is sent on every capture, in any mission.
        Utils.FindClass<LUALogicBase>(false).SendGAEvent("SCREEN", "FUE", "space_capture_alien");
        
        if(_currentObjIndex == 2 && _obj3Count[_currentObjIndex] < _obj3Total[_currentObjIndex] ) {
            _obj3Count[2]++;
            if(_obj3Count[_currentObjIndex] == _obj3Total[_currentObjIndex])
                if(onEvent != null) onEvent.Invoke(Utils.Hash("A", "M3O3"));
        }
    }

    /// <summary>
    /// Stores the new index, which Init reads back.
    /// </summary>
    public void IncMissionObjective() {
        _currentObjIndex++;
        DBM.res.spaceMarines.CurObjective = _currentObjIndex;
    }

    float _wordTimer = 0f;
    int _wordCount = 0;
    void Update() {
        _wordTimer -= TimeKeeper.deltaTime;
    }

    void OnDisable() {
        SaveDetails();
    }

    void SaveDetails() {

    }
}
