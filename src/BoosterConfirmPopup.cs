/*
 * Slides a booster confirmation panel up from below the screen and back down. A four-state status
 * lets Show and Hide ignore repeats and counts button presses only while the panel is fully shown.
 * Init supplies the game board for callbacks, sizes the background and spreads the buttons to the
 * given width, and sets tutorial mode. In tutorial mode Cancel stays disabled, and when the panel
 * arrives the current tutorial touch action is aimed at Ok and started; Ok then reports to the
 * game board and completes that action. Static events announce when the panel starts to appear and
 * when it has fully gone.
 */
using Holoville.HOTween;
using UnityEngine;

public class BoosterConfirmPopup : MonoBehaviour
{
    private const float bgHeight = 1.69f;
    
    
    private GameBoard gameBoard;
    
    private BoosterType _boosterType;

    private Vector3 visiblePos;
    
    private Vector3 invisiblePos;
    
    private bool _isTutorialModeEnabled;

    private float bottomOffset = 0.3f;
    
    
    [Header("Linked Objects")]
    
    public GameObject popup;

    public SpriteRenderer icon;

    public StandardButton buttonOk;

    public StandardButton buttonCancel;

    public GameObject bg;
    
    
    public enum ConfirmPopupStatus
    {
        WillVisible,
        Visible,
        WillInvisible,
        Invisible
    }

    private ConfirmPopupStatus _status = ConfirmPopupStatus.Invisible;


    public delegate void ConfirmPopupAction();

    public static event ConfirmPopupAction OnPopupWillVisible;

    public static event ConfirmPopupAction OnPopupInvisible;


    public ConfirmPopupStatus status
    {
        get { return _status; }
    }

    public BoosterType boosterType
    {
        get { return _boosterType; }
    }
    
    
    private void Awake()
    {
        // Both positions come from the orthographic screen height: the shown panel sits near the
        // bottom edge, lifted by bottomOffset, and the hidden one sits below the screen.
        visiblePos = new Vector3(transform.position.x, -(Device.orthoScreenHeight * 0.5f - 0.7605f) - bottomOffset,
            transform.position.z);
        invisiblePos = new Vector3(transform.position.x, -(Device.orthoScreenHeight * 0.5f + 0.845f), transform.position.z);

        _status = ConfirmPopupStatus.Invisible;

        transform.position = invisiblePos;
        popup.SetActive(false);
        
        
        buttonOk.text = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/OK");
        buttonCancel.text = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/CANCEL");
    }

    public void Init(GameBoard aGameBoard, float width, bool isTutorialMode)
    {
        gameBoard = aGameBoard;
        SetWidth(width);
        _isTutorialModeEnabled = isTutorialMode;
    }

    public void Show(BoosterType type)
    {
        // Calling Show during a hide is allowed: the hide tween is killed below, so OnInvisible
        // never runs and the panel slides back up.
        if (_status == ConfirmPopupStatus.WillVisible || _status == ConfirmPopupStatus.Visible)
            return;

        _boosterType = type;

        HOTween.Kill(popup.transform);

        OnWillVisible();

        // Overshoots 0.1 above the resting point in 0.2 s, then settles in 0.15 s; OnVisible runs
        // when the sequence ends.
        Tweener animationExtend = HOTween.To(popup.transform, 0.2f,
            new TweenParms().Prop("position", new Vector3(visiblePos.x, visiblePos.y + 0.1f, visiblePos.z)).Ease(
                EaseType.EaseOutSine));

        Tweener animationRetract = HOTween.To(popup.transform, 0.15f,
            new TweenParms().Prop("position", visiblePos).Ease(EaseType.EaseInOutSine));

        Sequence inputAnimationSequence = new Sequence(new SequenceParms().OnComplete(OnVisible));
        inputAnimationSequence.Append(animationExtend);
        inputAnimationSequence.Append(animationRetract);
        inputAnimationSequence.Play();
    }

    public void Hide()
    {
        if (_status == ConfirmPopupStatus.WillInvisible || _status == ConfirmPopupStatus.Invisible)
            return;

        // The status becomes WillInvisible before the tween starts, so On_ButtonUp ignores presses
        // during the slide.
        OnWillInvisible();

        HOTween.Kill(popup.transform);

        HOTween.To(popup.transform, 0.3f,
            new TweenParms().Prop("position", invisiblePos).Ease(EaseType.EaseInBack).OnComplete(OnInvisible));
    }

    public void SetInputEnabled(bool enabled)
    {
        buttonOk.isActive = enabled;
        // Cancel stays off while tutorial mode is on, whatever is requested.
        buttonCancel.isActive = (_isTutorialModeEnabled ? false : enabled);
    }    
    
    
    private void SetWidth(float width)
    {
        const float buttonYOffset = 0.2f;
        const float buttonSeparation = 2.2f;
        
        
        // This local shadows the component's transform property and is reused for the background
        // and both buttons.
        Transform transform = null;
        
        // Set popup width.
        transform = bg.transform;
        Vector3 scale = transform.localScale;
        // Stretches the background horizontally so its sprite spans exactly width world units.
        scale.x = width / bg.GetComponent<SpriteRenderer>().sprite.bounds.size.x;
        transform.localScale = scale;

        // Adapt buttons to the new width.
        float iconWidth = icon.sprite.bounds.size.x * icon.transform.localScale.x;
        // The buttons sit symmetrically at ±delta around the icon. Example: width 8, background
        // sprite 4 wide (scale.x 2) and icon 1 wide give (4 - 0.4 - 0.5 - 2.2) × 0.4 = 0.36, so
        // delta = 0.36 + 0.5 + 1.1 = 1.96.
        float cancelButtonWidthMid = (width * 0.5f - buttonYOffset * scale.x - iconWidth * 0.5f - buttonSeparation) * 0.4f;
        float delta = cancelButtonWidthMid + iconWidth * 0.5f + buttonSeparation * 0.5f;
        
        transform = buttonCancel.transform;
        Vector3 position = transform.localPosition;
        position.x = -delta;
        transform.localPosition = position;
        
        transform = buttonOk.transform;
        position = transform.localPosition;
        position.x = delta;
        transform.localPosition = position;
    }

    
    private void OnWillVisible()
    {
        _status = ConfirmPopupStatus.WillVisible;
        
        popup.SetActive(true);
        
       if (_isTutorialModeEnabled)
        {
            buttonCancel.isActive = false;
        }

        if (OnPopupWillVisible != null)
        {
            OnPopupWillVisible();
        }
    }

    private void OnVisible()
    {
        _status = ConfirmPopupStatus.Visible;
        
        if (_isTutorialModeEnabled)
        {
            TutorialManager tutorialManager = gameBoard.gameController.tutorialManager;
            TutorialAction action = tutorialManager.currentAction;
            
            // A touch action is pointed at the Ok button and started; any other action type ends
            // tutorial mode here and re-enables both buttons.
            if (action.type == TutorialAction.TutorialActionType.Touch)
            {
                ((TutorialTouchAction)action).SetProperties(buttonOk.transform.position, 180, 2);
            
                tutorialManager.StartCurrentAction();
            }
            else // This officially finishes the current TouchChoiceSequenceAction.
            {
                _isTutorialModeEnabled = false;
                SetInputEnabled(true);
            }
        }
    }

    private void OnWillInvisible()
    {
        _status = ConfirmPopupStatus.WillInvisible;
    }

    private void OnInvisible()
    {
        _status = ConfirmPopupStatus.Invisible;
        
        popup.SetActive(false);
        
        if (OnPopupInvisible != null)
            OnPopupInvisible();
    }

    
    private void On_ButtonUp(Button button)
    {
        // Presses are ignored during either slide and while the panel is hidden.
        if (_status != ConfirmPopupStatus.Visible)
            return;

        switch (button.buttonName)
        {
            case "Ok":
                OkButtonPressed();
                break;

            case "Cancel":
                CancelButtonPressed();
                break;
        }
    }

    private void OkButtonPressed()
    {
        // The tutorial flag is passed before it is cleared, so the game board sees whether this
        // press belonged to the tutorial.
        gameBoard.OnConfirmPopupOkButtonPressed(boosterType, _isTutorialModeEnabled);
        
        if (_isTutorialModeEnabled)
        {
            _isTutorialModeEnabled = false;
            gameBoard.gameController.tutorialManager.CurrentActionCompleted(true);
        }
    }

    private void CancelButtonPressed()
    {
        gameBoard.OnConfirmPopupCancelButtonPressed(boosterType);
    }
}
