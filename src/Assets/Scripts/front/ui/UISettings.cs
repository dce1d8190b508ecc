/*
 * Modal settings window for language, graphics quality, BGM and effect volume, aim sensitivity and
 * a guarded full data reset. The three sliders are not buttons. Show builds world-space rectangles
 * around the backing sprites, and Update turns a mouse press inside one into a drag that maps the
 * pointer's x to 0–100 in UserSetting and moves the knob. CheckSoundChanged applies volume changes
 * to live audio sources and saves them, at most every half second while the window is open and
 * once more on close. A reset needs the agree toggle and then two yes answers; in game the reset
 * controls are hidden.
 */
using UnityEngine;

public class UISettings : AuiWindow
{
  public AuiButton buttonClose;

  public AuiButton buttonReset;
  public AuiButton buttonResetAgree;

  public AuiButton buttonHigh;
  public AuiButton buttonLow;

  public AuiButton[] buttonLanguage;

  public AuiSprite[] buttonVolume;
  public AuiSprite buttonAim;

  public AuiSprite backBgm;
  public AuiSprite backFxs;
  public AuiSprite backAim;

  public TextMesh labelConfig;
  public TextMesh labelBGM;
  public TextMesh labelFXS;
  public TextMesh labelAim;
  public TextMesh labelGraphics;
  public TextMesh labelLow;
  public TextMesh labelHigh;
  public TextMesh labelLanguage;
  public TextMesh labelReset;
  public TextMesh labelResetAgree;
  public TextMesh labelButtonReset;
  public TextMesh labelButtonClose;

  /// <summary>
  /// World-space slider tracks built in Show: x spans the track, y is a 50-unit strip centred on
  /// the backing sprite.
  /// </summary>
  Rect rcBgm;
  Rect rcFxs;
  Rect rcAim;

  /// <summary>
  /// Which slider is being dragged; set on mouse press inside its track and cleared on release.
  /// </summary>
  bool isScrollBgm = false;
  bool isScrollFxs = false;
  bool isScrollAim = false;

  Language befLanguage;
  /// <summary>
  /// Last volumes applied to audio; CheckSoundChanged compares UserSetting against these to decide
  /// whether anything changed.
  /// </summary>
  float befBgmVolume = -1.0f;
  float befFxsVolume = -1.0f;
  /// <summary>
  /// Real time of the last applied volume change; Update waits 0.5 seconds past it before checking
  /// again.
  /// </summary>
  float lastVolumeChanged = 0.0f;

  /// <summary>
  /// When true, Show hides the reset controls and a language change shows an extra message.
  /// </summary>
  bool isInGame = false;

  void Start( )
  {
    buttonClose.onButtonClick = OnCloseClick;

    buttonReset.onButtonClick = OnResetClick;
    buttonResetAgree.onButtonClick = OnResetAgreeClick;

    buttonHigh.onButtonClick = OnHighClick;
    buttonLow.onButtonClick = OnLowClick;

    for ( int i = 0; i < buttonLanguage.Length; i++ )
    {
      buttonLanguage[i].onButtonClick = OnChangeLanguageClick;
      // The tag is cast to Language on click, so the order of buttonLanguage must match the
      // Language enum's values.
      buttonLanguage[i].buttonTag = i;
    }
  }

  /// <summary>
  /// Rewrites every label from StringContent; called again after a language change so the window
  /// shows the new strings at once.
  /// </summary>
  private void ResetLanguage( )
  {
    ProcBase.ChangeTextMeshLanguageAllChild( this.transform );

    labelConfig.text = StringContent.wordSettings;
    labelBGM.text = StringContent.wordBGMVolume;
    labelFXS.text = StringContent.wordFXSVolume;
    labelGraphics.text = StringContent.wordGraphicQuality;
    labelLow.text = StringContent.wordSettingLow;
    labelHigh.text = StringContent.wordSettingHigh;
    labelLanguage.text = StringContent.wordLanguage;
    labelReset.text = StringContent.wordResetAll;
    labelButtonReset.text = StringContent.wordResetButton;
    labelButtonClose.text = StringContent.buttonClose;
    labelResetAgree.text = StringContent.msgSettingQuestReset3;
    labelAim.text = StringContent.wordAimSensitivity;
  }

  public void Show( bool isInGame )
  {
    this.isInGame = isInGame;
    ShowModalWindow( );

    ResetLanguage( );

    // Snapshotting the current volumes means CheckSoundChanged only reacts to changes made while
    // this window is open.
    befLanguage = UserSetting.language;
    befBgmVolume = UserSetting.volumeBgm;
    befFxsVolume = UserSetting.volumeEffect;

    // Each rectangle is centred on its sprite: a sprite at x 50, y 10 gives xMin -50, xMax 150,
    // yMin -15, yMax 35. The aim track is twice as wide.
    rcBgm = new Rect(
      backBgm.transform.position.x - 100.0f,
      backBgm.transform.position.y - 25.0f,
      200.0f, 50.0f );
    rcFxs = new Rect(
      backFxs.transform.position.x - 100.0f,
      backFxs.transform.position.y - 25.0f,
      200.0f, 50.0f );
    rcAim = new Rect(
      backAim.transform.position.x - 200.0f,
      backAim.transform.position.y - 25.0f,
      400.0f, 50.0f );

    // The rectangles must exist before these refreshes, because knob positions are computed from
    // them.
    RefreshLanguage( );
    RefreshQuality( );
    RefreshBGMVolume( );
    RefreshEffectVolume( );
    RefreshAim( );

    isScrollBgm = false;
    isScrollFxs = false;
    isScrollAim = false;

    lastVolumeChanged = Time.realtimeSinceStartup;

    // The agree toggle starts unticked on every open and borrows buttonLow's two cells for its
    // look.
    buttonResetAgree.buttonTag = 0;
    buttonResetAgree.cells[0] = buttonLow.cells[0];
    buttonResetAgree.cells[1] = buttonLow.cells[1];
    buttonResetAgree.SetFrame( 0 );

    buttonReset.gameObject.SetActiveRecursively( !isInGame );
    buttonResetAgree.gameObject.SetActiveRecursively( !isInGame );
    labelReset.gameObject.SetActiveRecursively( !isInGame );
    labelResetAgree.gameObject.SetActiveRecursively( !isInGame );
  }

  private void RefreshLanguage( )
  {
    for ( int i = 0; i < buttonLanguage.Length; i++ )
    {
      // The selected language's button shows frame 1 and is disabled so it cannot be chosen again;
      // the quality buttons follow the same rule.
      buttonLanguage[i].SetFrame( i == (int)UserSetting.language ? 1 : 0 );
      buttonLanguage[i].enabled = ( i == (int)UserSetting.language ) ? false : true;
    }
  }

  private void RefreshQuality( )
  {
    buttonHigh.SetFrame( UserSetting.quality == UserSetting.GraphicsQuality.high ? 1 : 0 );
    buttonHigh.enabled = ( UserSetting.quality == UserSetting.GraphicsQuality.high ) ? false : true;
    buttonLow.SetFrame( UserSetting.quality == UserSetting.GraphicsQuality.low ? 1 : 0 );
    buttonLow.enabled = ( UserSetting.quality == UserSetting.GraphicsQuality.low ) ? false : true;
  }

  private void RefreshBGMVolume( )
  {
    Vector3 pos = buttonVolume[0].transform.position;
    // Knob x is xMin + volume * width / 100: volume 25 on a 200-wide track puts the knob 50 units
    // right of xMin.
    pos.x = rcBgm.xMin + UserSetting.volumeBgm * rcBgm.width / 100.0f;
    buttonVolume[0].transform.position = pos;
  }

  private void RefreshEffectVolume( )
  {
    Vector3 pos = buttonVolume[1].transform.position;
    pos.x = rcFxs.xMin + UserSetting.volumeEffect * rcFxs.width / 100.0f;
    buttonVolume[1].transform.position = pos;
  }

  private void RefreshAim( )
  {
    Vector3 pos = buttonAim.transform.position;
    pos.x = rcAim.xMin + UserSetting.aimSensitivity * rcAim.width / 100.0f;
    buttonAim.transform.position = pos;
  }

  public void Hide( )
  {
    HideWindow( );
  }

  void Update( )
  {
    // Input is ignored unless this window is the focused modal, so a message box shown over it
    // blocks slider drags.
    if ( AuiBase.auiBase.focusedModal != this )
    {
      return;
    }

    if ( Input.GetMouseButtonDown( 0 ) )
    {
      Vector3 wPos = AuiBase.uiCamera.ScreenToWorldPoint( Input.mousePosition );

      // A press counts with 30 units of horizontal slack on each side but none vertically. BGM is
      // tested first, then effects, then aim, so overlapping regions go to the earlier slider.
      if ( wPos.x > rcBgm.xMin - 30.0f && wPos.x < rcBgm.xMax + 30.0f &&
        wPos.y > rcBgm.yMin && wPos.y < rcBgm.yMax )
      {
        isScrollBgm = true;
      }
      else if ( wPos.x > rcFxs.xMin - 30.0f && wPos.x < rcFxs.xMax + 30.0f &&
        wPos.y > rcFxs.yMin && wPos.y < rcFxs.yMax )
      {
        isScrollFxs = true;
      }
      else if ( wPos.x > rcAim.xMin - 30.0f && wPos.x < rcAim.xMax + 30.0f &&
        wPos.y > rcAim.yMin && wPos.y < rcAim.yMax )
      {
        isScrollAim = true;
      }
    }
    else if ( Input.GetMouseButtonUp( 0 ) )
    {
      isScrollBgm = false;
      isScrollFxs = false;
      isScrollAim = false;
    }
    else if ( Input.GetMouseButton( 0 ) )
    {
      // The pointer's x becomes a ratio clamped to 0–1, then a truncated percentage: 150 units
      // into a 200-wide track gives 0.75, which is 75.
      if ( isScrollBgm || isScrollFxs || isScrollAim )
      {
        Vector3 wPos = AuiBase.uiCamera.ScreenToWorldPoint( Input.mousePosition );

        if ( isScrollBgm )
        {
          float ratio = ( wPos.x - rcBgm.xMin ) / rcBgm.width;
          if ( ratio < 0.0f )
          {
            ratio = 0.0f;
          }
          if ( ratio > 1.0f )
          {
            ratio = 1.0f;
          }
          UserSetting.volumeBgm = (int)( ratio * 100.0f );
          RefreshBGMVolume( );
        }
        else if ( isScrollFxs )
        {
          float ratio = ( wPos.x - rcFxs.xMin ) / rcFxs.width;
          if ( ratio < 0.0f )
          {
            ratio = 0.0f;
          }
          if ( ratio > 1.0f )
          {
            ratio = 1.0f;
          }
          UserSetting.volumeEffect = (int)( ratio * 100.0f );
          RefreshEffectVolume( );
        }
        else if ( isScrollAim )
        {
          float ratio = ( wPos.x - rcAim.xMin ) / rcAim.width;
          if ( ratio < 0.0f )
          {
            ratio = 0.0f;
          }
          if ( ratio > 1.0f )
          {
            ratio = 1.0f;
          }
          UserSetting.aimSensitivity = (int)( ratio * 100.0f );
          RefreshAim( );
        }
      }
    }

    // Throttles the audio scan: volumes dragged within half a second of the last applied change
    // wait for a later frame.
    if ( lastVolumeChanged + 0.5f < Time.realtimeSinceStartup )
    {
      CheckSoundChanged( );
    }
  }

  /// <summary>
  /// Scans every Transform in the scene. Clips whose names start with "bgm" or "efs_bgm" get the
  /// BGM volume, and every other clip gets the effect volume, each scaled from 0–100 to 0–1.
  /// Settings are saved and the timer reset only when something changed.
  /// </summary>
  private void CheckSoundChanged( )
  {
    bool changed = false;

    if ( UserSetting.volumeBgm != befBgmVolume )
    {
      befBgmVolume = UserSetting.volumeBgm;
      changed = true;

      Transform[] trans = FindObjectsOfType( typeof( Transform ) ) as Transform[];
      foreach ( Transform tr in trans )
      {
        if ( tr.audio != null && tr.audio.clip != null )
        {
          if ( tr.audio.clip.name.StartsWith( "bgm", System.StringComparison.Ordinal ) || tr.audio.clip.name.StartsWith( "efs_bgm", System.StringComparison.Ordinal ) )
          {
            tr.audio.volume = UserSetting.volumeBgm / 100.0f;
          }
        }
      }
    }

    if ( UserSetting.volumeEffect != befFxsVolume )
    {
      befFxsVolume = UserSetting.volumeEffect;
      changed = true;

      Transform[] trans = FindObjectsOfType( typeof( Transform ) ) as Transform[];
      foreach ( Transform tr in trans )
      {
        if ( tr.audio != null && tr.audio.clip != null )
        {
          if ( !tr.audio.clip.name.StartsWith( "bgm", System.StringComparison.Ordinal ) && !tr.audio.clip.name.StartsWith( "efs_bgm", System.StringComparison.Ordinal ) )
          {
            tr.audio.volume = UserSetting.volumeEffect / 100.0f;
          }
        }
      }
    }

    if ( changed )
    {
      UserSetting.Save( );
      lastVolumeChanged = Time.realtimeSinceStartup;
    }
  }

  private void OnCloseClick( AuiButton button )
  {
    // Checks volume immediately, skipping the half-second wait, so the last drag is applied before
    // the window closes; the graphics quality is applied here.
    ExtSoundManager.PlayDirectUI( "efs_button_click", 0.0f );

    Hide( );
    CheckSoundChanged( );
    UserSetting.Save( );

    UserSetting.RefreshQuality( );
  }

  private void OnResetClick( AuiButton button )
  {
    ExtSoundManager.PlayDirectUI( "efs_button_click", 0.0f );

    // buttonTag 0 means the agree box is not ticked, so a notice is shown instead of the
    // confirmation chain.
    if ( buttonResetAgree.buttonTag == 0 )
    {
      ProcBase.ShowMsg( StringContent.msgSettingQuestReset4, true );
    }
    else
    {
      ProcBase.ShowMsg( StringContent.msgSettingQuestReset,
        false, new MessageView.MsgButton[] { MessageView.MsgButton.yes, MessageView.MsgButton.no }, OnResetMessageClick );
    }
  }

  /// <summary>
  /// First yes opens a second confirmation; any other answer ends the chain.
  /// </summary>
  private void OnResetMessageClick( MessageView.MsgButton button )
  {
    if ( button == MessageView.MsgButton.yes )
    {
      ProcBase.ShowMsg( StringContent.msgSettingQuestReset2,
        false, new MessageView.MsgButton[] { MessageView.MsgButton.yes, MessageView.MsgButton.no }, OnResetMessage2Click );
    }
  }

  /// <summary>
  /// Second yes wipes all stored data, saves the empty registry, marks game data as not loaded and
  /// resets both tutorials.
  /// </summary>
  private void OnResetMessage2Click( MessageView.MsgButton button )
  {
    if ( button == MessageView.MsgButton.yes )
    {
      DataRegistry.ClearAll( );
      DataRegistry.Save( );
      GameData.isAlreadyLoad = false;

      MultiTutorial.ResetTutorial( );
      SingleTutorial.ResetTutorial( );
    }
  }

  private void OnResetAgreeClick( AuiButton button )
  {
    ExtSoundManager.PlayDirectUI( "efs_button_click", 0.0f );

    // Toggles the tag between 0 and 1 and swaps buttonLow's two cells, so frame 0 shows the ticked
    // look while the tag is 1.
    button.buttonTag = ( button.buttonTag == 1 ) ? 0 : 1;
    bool toggle = button.buttonTag == 1;
    if ( toggle )
    {
      button.cells[0] = buttonLow.cells[1];
      button.cells[1] = buttonLow.cells[0];
    }
    else
    {
      button.cells[0] = buttonLow.cells[0];
      button.cells[1] = buttonLow.cells[1];
    }
    button.SetFrame( 0 );
  }

  /// <summary>
  /// The choice is saved here, but UserSetting.RefreshQuality is only called when the window
  /// closes.
  /// </summary>
  private void OnHighClick( AuiButton button )
  {
    ExtSoundManager.PlayDirectUI( "efs_button_click", 0.0f );

    UserSetting.quality = UserSetting.GraphicsQuality.high;
    UserSetting.Save( );
    RefreshQuality( );
  }

  private void OnLowClick( AuiButton button )
  {
    ExtSoundManager.PlayDirectUI( "efs_button_click", 0.0f );

    UserSetting.quality = UserSetting.GraphicsQuality.low;
    UserSetting.Save( );
    RefreshQuality( );
  }

  private void OnChangeLanguageClick( AuiButton button )
  {
    ExtSoundManager.PlayDirectUI( "efs_button_click", 0.0f );

    // Changes the language from the button's tag, saves it and updates the buttons, then reloads
    // StringContent and relabels this window.
    UserSetting.language = (Language)( button.buttonTag );
    UserSetting.Save( );
    RefreshLanguage( );

    StringContent.Init( UserSetting.language );
    ResetLanguage( );

    if ( isInGame )
    {
      ProcBase.ShowMsg( StringContent.msgSettingLanguageChange, true );
    }
  }
}
