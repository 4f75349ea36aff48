/*
 * Runs the in-game pause dialog. Init blocks player input on whichever game loop instance exists,
 * pauses time, ducks the music and pops the box in, and the other public methods serve its
 * buttons. The input flag that Init saves is shared state, and ResumeGame writes it back after its
 * closing tween, so Init must run each time the dialog opens. After each toggle the sound and
 * music buttons are repainted from the stored flags. Restart, VIP restart and quit clear the
 * gatekeeper, fade to black and load a scene, resuming time inside the fade callback.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class PauseDlg : MonoBehaviour {
    public GameObject DlgBox;
    public GameObject SoundOnBtn;
    public GameObject MusicOnBtn;
    public LevelSelectDlg mLevelSelectDlg;
    public GameObject mShopDlg;
    public GameObject mRestartGemsBtn;
    public GameObject mRestartFreeBtn;
    public GameObject mWorkingScreen;
    public GameObject mGetEnergyDlg;

    /// <summary>
    /// Input state captured by Init. When both loop instances exist, the CoreLoopBase value is the
    /// one kept, and ResumeGame writes it back to both.
    /// </summary>
    bool _inputEnabled = false;

    public void Init() {
        if ( VIPChallenge.inst != null ) {
            _inputEnabled = VIPChallenge.inst._userInputEnabled;
            VIPChallenge.inst._userInputEnabled = false;
        }
        if ( CoreLoopBase.inst != null ) {
            _inputEnabled = CoreLoopBase.inst._userInputEnabled;
            CoreLoopBase.inst._userInputEnabled = false;
        }
        // Paired with the ResumeTime calls in ResumeGame, PickLevel and the scene-changing fade
        // callbacks.
        TimeKeeper.inst.PauseTime( false );
        SoundManager.inst.DuckMusic();

        // Starts at 30% size and grows to full size over 0.4 s, overshooting slightly with
        // OutBack.
        DlgBox.transform.localScale = Vector3.one * 0.3f;
        DlgBox.transform.DOScale(Vector3.one, 0.4f).SetEase( Ease.OutBack );

        Color OnColor = DRANORIX.Utils.GetColorFromHex( 0xAAF532 );
        Color OffColor = DRANORIX.Utils.GetColorFromHex( 0xF53232 );
        // Each button's colour and label mirror the saved flags, so the dialog opens showing the
        // current settings.
        SoundOnBtn.transform.Find( "Btn/Top" ).GetComponent<UnityEngine.UI.Image>().color = DBM.res.SoundOn ? OnColor : OffColor;
        MusicOnBtn.transform.Find( "Btn/Top" ).GetComponent<UnityEngine.UI.Image>().color = DBM.res.MusicOn ? OnColor : OffColor;
        SoundOnBtn.GetComponent<LabelBinder>().SetLabels( DBM.res.SoundOn ? "ON" : "OFF" );
        MusicOnBtn.GetComponent<LabelBinder>().SetLabels( DBM.res.MusicOn ? "ON" : "OFF" );
    }



    /// <summary>
    /// Sound is muted or unmuted from the state before the toggle, then the stored flag flips, so
    /// the button colour and label read the new state. Music stays muted while it is off.
    /// </summary>
    public void ToggleSound() {
        SoundManager.inst.PlaySfx( "NormalClick" );

        if ( DBM.res.SoundOn ) SoundManager.inst.MuteAllSound();
        else if ( DBM.res.MusicOn ) SoundManager.inst.UnMuteSound();
        DBM.res.ToggleSound();

        Color OnColor = DRANORIX.Utils.GetColorFromHex( 0xAAF532 );
        Color OffColor = DRANORIX.Utils.GetColorFromHex( 0xF53232 );
        SoundOnBtn.transform.Find( "Btn/Top" ).GetComponent<UnityEngine.UI.Image>().color = DBM.res.SoundOn ? OnColor : OffColor;
        SoundOnBtn.GetComponent<LabelBinder>().SetLabels( DBM.res.SoundOn ? "ON" : "OFF" );
    }

    public void ToggleMusic() {
        SoundManager.inst.PlaySfx( "NormalClick" );

        // Music plays only while sound is on too, as PlayMusic sets it.
        if ( DBM.res.MusicOn )  SoundManager.inst.MuteAllSound();
        else if ( DBM.res.SoundOn ) SoundManager.inst.UnMuteSound();
        DBM.res.ToggleMusic();

        Color OnColor = DRANORIX.Utils.GetColorFromHex( 0xAAF532 );
        Color OffColor = DRANORIX.Utils.GetColorFromHex( 0xF53232 );
        MusicOnBtn.transform.Find( "Btn/Top" ).GetComponent<UnityEngine.UI.Image>().color = DBM.res.MusicOn ? OnColor : OffColor;
        MusicOnBtn.GetComponent<LabelBinder>().SetLabels( DBM.res.MusicOn ? "ON" : "OFF" );
    }

    public void ResumeGame() {
        SoundManager.inst.PlaySfx( "NormalClick" );

        // Shrinks to half size in 0.1 s. Only when that tween completes is the dialog hidden and
        // time, music and input restored, so input stays blocked while it closes.
        DlgBox.transform.DOScale( Vector3.one*0.5f, 0.1f ).SetEase( Ease.Linear ).OnComplete(() => {
            gameObject.SetActive( false );
            TimeKeeper.inst.ResumeTime();
            SoundManager.inst.UnDuckMusic();
            if ( VIPChallenge.inst != null ) {
                VIPChallenge.inst._userInputEnabled = _inputEnabled;
            }
            if ( CoreLoopBase.inst != null ) {
                CoreLoopBase.inst._userInputEnabled = _inputEnabled;
            }
        });
    }
    
    public void RestartGame() {
        AdManager.inst.HideBanner();
        SoundManager.inst.PlaySfx( "NormalClick" );

        GateKeeper.inst.Clear();
        // Time is resumed and music unducked inside the fade callback, which undoes Init just
        // before LevelMode loads.
        FaderController.inst.GoToBlack(() => {
            TimeKeeper.inst.ResumeTime();
            SoundManager.inst.UnDuckMusic();
            SceneManager.LoadScene( "LevelMode" );            
        });
    }
    
    public void RestartVIPGame() {
        SoundManager.inst.PlaySfx( "NormalClick" );

        // With no energy left the restart is refused and the get-energy dialog opens instead.
        // Otherwise one unit is spent before the fade starts.
        if ( DBM.res.energy <= 0 ) {
            OnGetEnergyBtn();
            return;
        }

        DBM.res.energy--;
        
        GateKeeper.inst.Clear();
        FaderController.inst.GoToBlack(() => {
            // Kills every running tween without completing it, so no tween completion callbacks
            // run as the scene is left.
            DOTween.KillAll( false );
            TimeKeeper.inst.ResumeTime();
            SoundManager.inst.UnDuckMusic();
            SceneManager.LoadScene( "ChallengeMode" );
        });
    }

    public void OnGetEnergyBtn() {
        mGetEnergyDlg.SetActive( true );
    }
    public void PickLevel() {
        AdManager.inst.HideBanner();
        SoundManager.inst.PlaySfx( "NormalClick" );

        // Hides this dialog and resumes time before handing over to the level-select dialog, whose
        // Init runs after it is activated.
        gameObject.SetActive( false );
        TimeKeeper.inst.ResumeTime();
        mLevelSelectDlg.gameObject.SetActive( true );
        mLevelSelectDlg.Init();  
    }
    
    public void QuitGame() {
        AdManager.inst.HideBanner();
        SoundManager.inst.PlaySfx( "NormalClick" );

        GateKeeper.inst.Clear();
        FaderController.inst.GoToBlack(() => {
            TimeKeeper.inst.ResumeTime();
            SceneManager.LoadScene( "TitleScene_mobile" );            
        });
    }
}
