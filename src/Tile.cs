/*
 * Base behaviour for a letter tile on the physics board. It holds the letter, score, gold flag and
 * selection state, and subclasses override the virtual hooks for look, hints and popping. A tile
 * falls until its first collision and can be pinned to an X position that is applied each
 * LateUpdate. It deactivates itself when it drops below the board, and OnDisable then hands it to
 * KillTile on whichever game loop exists. SetTile must run before any collision, because it
 * captures the loop instance that the collision handler uses.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using DRANORIX;
using TMPro;

// This is a flat class to have all the states and variables that
//  each unique tile needs in order to exist in the game.
public class Tile : MonoBehaviour
{
    #region Variables
    public TextMeshProUGUI Letter;
    public TextMeshProUGUI LetterScore;

    /// <summary>
    /// Template arrows indexed by direction. ShowArrow copies the pose of the chosen one onto a
    /// single overlay.
    /// </summary>
    public GameObject[] Arrows = new GameObject[8];

    bool                _selected = false;
    bool                _lockedX = true;
    protected bool      _falling = true;
    protected string    LetterStr = string.Empty;
    protected int       LetterValue = 0;
    protected bool      _gold = false;
    /// <summary>
    /// X position enforced in each LateUpdate while _lockedX is true.
    /// </summary>
    float               _lockedXPos = 0;
    
    public bool         touchable = true;
    public string       tcode = string.Empty;
    
    // These shouldn't be in here but I'm adding them to prevent 100+ GetComponent
    //  calls that accomplish nothing
    public bool         bJelly = false;
    public bool         bFrozen = false;
    public bool         isTesla = false;
    public bool         isBomb1 = false;
    public bool         isBlocker = false;
    

    /// <summary>
    /// Taken from the static counter on each SetTile, so a later SetTile always gives a higher
    /// number.
    /// </summary>
    public int          mSerial = 0;
    
    CoreLoopBase        CLB;
    
    GameObject          overlayArrow = null;

    /// <summary>
    /// Handle of the running hint coroutine, kept so it can be stopped before a new one starts or
    /// when the tile is unselected.
    /// </summary>
    public IEnumerator  _hintCR = null;
    float               _restTime = 0f;
    float               _lastY = 0f;

    static              int serial = 0;
    /// <summary>
    /// Shared by all tiles, so the landing sound plays at most once per 0.1 s however many tiles
    /// land together.
    /// </summary>
    static float        _lastTileSFXTime = 0f;
    #endregion
    

    #region Methods
    public virtual void SetTile() {
        serial++;
        mSerial = serial;
        EnableSelect();
        _falling = true;
        CLB = CoreLoopBase.inst;
    }

    public bool IsLocked() { return _lockedX; }
    public virtual void Darken(bool bDarken) {}

    /// <summary>
    /// A negative direction only hides the overlay. The overlay is created on first use and reused
    /// for later directions, so arrowParent is needed only on that first call.
    /// </summary>
    public void ShowArrow( int direction, GameObject arrowParent = null ) {
        // Clear out the old value(s) before turning it back on
        if ( overlayArrow != null )
            overlayArrow.SetActive( false );

        if ( direction > -1 ) {
            // Create new arrow if it doesn't exist yet
            if ( overlayArrow == null ) {
                overlayArrow = Utils.DuplicateGOB( Arrows[direction] );
                overlayArrow.transform.SetParent( arrowParent.transform, false );
            }
            overlayArrow.SetActive( true );
            overlayArrow.transform.position = Arrows[direction].transform.position;
            overlayArrow.transform.localEulerAngles = Arrows[direction].transform.localEulerAngles;
            // Pops from 70% to full size with an elastic ease each time it is shown.
            overlayArrow.transform.localScale = Vector3.one * 0.7f;
            overlayArrow.transform.DOScale( Vector3.one, 0.25f ).SetEase( Ease.OutElastic );
        }
    }

    public void LockXTo( float xPos ) { _lockedXPos = xPos; _lockedX = true; }
    public void UnlockX() { _lockedX = false; }

    private void OnCollisionEnter2D( Collision2D collision ) {
        // Only the first contact counts: landing while falling on a DTile that is not X-locked
        // adds this tile to the loop's drag list.
        if ( _falling && collision.collider.gameObject.tag == "DTile" ) {
            Tile checkTarget = collision.collider.GetComponent<Tile>();
            if ( checkTarget != null ) {
                if ( !checkTarget.IsLocked() ) {
                    CLB.AddToDragList( gameObject, true );
                }
            }
        }
        if ( GetComponent<Rigidbody2D>() != null )
            GetComponent<Rigidbody2D>().mass = 1.0f;
            
        // Cleared after the first collision, so the checks above don't run again until SetTile or
        // Reset.
        _falling = false;
        if ( IsLocked() && Time.time > _lastTileSFXTime + 0.1f ) {
            SoundManager.inst.PlaySfx( "TileClink", 0.25f );
            _lastTileSFXTime = Time.time;
        }
    }

    public void Reset() {
        SetTile();
        _falling = true;
        UnSelect( true );
    }
    
    /// <summary>
    /// Copies only the letter and its value; the gold and special flags stay as they were.
    /// </summary>
    public void CopyTile( Tile oldTile ) {
        LetterStr = oldTile.LetterStr;
        LetterValue = oldTile.LetterValue;
        Letter.text = LetterStr;
        LetterScore.text = LetterValue.ToString();
    }

    public virtual void Select() {
        _selected = true;
    }

    public virtual void DragHighlight( float springDelay = 0f ) {
        if ( springDelay > 0 ) {
            transform.localScale = Vector3.one * 0.7f;
            transform.DOScale( Vector3.one, 0.25f ).SetDelay(springDelay).SetEase( Ease.OutElastic );
        }
    }
    
    public void ShowHint() {
        if ( _hintCR != null ) {
            StopCoroutine( _hintCR );
            _hintCR = null;
        }
        // The iterator is stored as it starts, so ClearHint and UnSelect can stop it later.
        StartCoroutine( _hintCR = _ShowHint() );
    }
    
    public void ClearHint() {
        if ( _hintCR != null ) {
            StopCoroutine( _hintCR );
            _hintCR = null;
        }
        HideHint();
    }

    public virtual void HideHint() {}
    public virtual IEnumerator _ShowHint() { yield return null; }
    public virtual void DisableSelect() {}
    public virtual void EnableSelect() {}

    public virtual void UnSelect( bool bChangeColor = true ) {
        if ( _hintCR != null ) {
            StopCoroutine( _hintCR );
            _hintCR = null;
        }
        
        _selected = false;
        // Direction -1 hides the arrow overlay.
        ShowArrow( -1 ); 
    }

    public void UnFreeze() {
        // Expects a child object named FrozenOverlay.
        transform.Find( "FrozenOverlay" ).gameObject.SetActive( false );
        bFrozen = false;
    } 

    public bool IsSelected() { return _selected; }
    public bool IsFalling() { return _falling; }

    public virtual bool IsSpecial() { return false; }
    public string GetLetter() { return LetterStr; }
    public int GetScore() { return LetterValue; }
    /// <summary>
    /// Returned as 1 or 0 so callers can add up gold tiles.
    /// </summary>
    public int GetGold() { return (_gold ? 1 : 0); }

    public virtual void Pop( Vector2 popLoc, int blastCode ) {}

    public void SetAlpha( float alpha ) { Letter.alpha = alpha; LetterScore.alpha = alpha; }

    public void OverrideInfo( string letterCode, NeedManager.NeedTypes? newColor = null ) {
        LetterStr = letterCode;
        Letter.text = letterCode;
        // The score is recomputed from the new letter, so the shown value and the stored value
        // stay in step.
        LetterValue = LetterGenerator.inst.LookupValue( letterCode );
        LetterScore.text = LetterValue.ToString();
        if ( newColor != null )
            SetNewColor( newColor.Value );
    }

    public virtual void SetNewColor( NeedManager.NeedTypes newColor ) {}

    public void SetToSpecial( string spriteID, string letterCode ) {
        LetterStr = letterCode;
        // Hide the current text pieces
        Letter.gameObject.SetActive(false);
        LetterScore.gameObject.SetActive(false);
    }

    /// <summary>
    /// Runs after physics, so the Z and X clamps override whatever the physics step moved.
    /// </summary>
    private void LateUpdate() {
        // Keep the tile flat on the Z axis
        Utils.SetLZ( gameObject, 0f );

        // Lock on X if applicable
        if ( _lockedX )
            Utils.SetLX( gameObject, _lockedXPos );

        // Disable tiles that have dropped too low
        if ( transform.localPosition.y < -280f ) {
            // Deactivating fires OnDisable, which removes the tile from the game loop.
            gameObject.SetActive( false );
        }
    }

    private void OnDisable() {
        // CoreLoopBase takes priority when both loop instances exist.
        if ( CoreLoopBase.inst != null )
            CoreLoopBase.inst.KillTile(this.gameObject);
        else if ( VIPChallenge.inst != null )
            VIPChallenge.inst.KillTile(this.gameObject);
    }
    #endregion
}
