/*
 * Slides a bottom-of-screen sector panel up and down, and on each Show picks which one of the
 * lobby's building sub-windows to open for a given sector and construction area. Show copies the
 * sub-window references from procLobby and hides them all. It then picks one by sector side,
 * construction status, building type and working flag, and records it in currentWindow and
 * transCurrentWindow. The MoveShow and MoveHide coroutines move this panel each frame and drag the
 * recorded sub-window with it. Show and Hide each stop the opposite coroutine first, so only one
 * animation runs at a time; HideInstantly snaps to the hidden position and closes both windows.
 */
using System.Collections;
using UnityEngine;

public class UISectorHud : AuiWindow
{
  public AuiSprite backSectorCode;
  public AuiSprite backHud;
  public AuiSprite backTitle;

  public TextMesh textSector;

  public TextMesh labelBuildingName;

  public AuiButton buttonHideAlly;
  public AuiButton buttonHideZombie;

  UIResourceHud uiResourceHud;
  UIUnderConstHud uiUnderConstHud;
  UIBuildingHud uiBuildingHud;
  UICommandCenter uiCommandCenter;
  UIResourceBuilding uiResourceBuilding;
  UISupplyDepot uiSupplyDepot;
  UIBarrack uiBarrack;
  UIBarrackWorking uiBarrackWorking;
  UIArmory uiArmory;
  UIArmoryWorking uiArmoryWorking;
  UIScienceLab uiScienceLab;
  UIScienceLabWorking uiScienceLabWorking;
  UIEnemySector uiEnemySector;

  public ProcLobby procLobby;

  /// <summary>
  /// Set true in Show and false only in HideInstantly, so it stays true while the MoveHide
  /// slide-down is still running.
  /// </summary>
  public bool isShow = false;

  SectorInfo sector;

  /// <summary>
  /// Assigned in pairs with currentWindow in Show. An activate building type that no branch below
  /// matches leaves both holding the previously chosen window.
  /// </summary>
  Transform transCurrentWindow;
  AuiWindow currentWindow;

  void Start( )
  {
    // One handler serves both buttons; Show makes at most one of them active, based on the
    // sector's side.
    buttonHideAlly.onButtonClick = OnHideClick;
    buttonHideZombie.onButtonClick = OnHideClick;
  }

  public void ResetPosition( )
  {
    Vector3 pos = this.transform.position;
    pos.y = -ScreenAdjust.height * 0.5f;
  }

  /// <summary>
  /// sectorIndex indexes GameData.sectorData.sectors and areaIndex that sector's constructionInfo,
  /// so both must be in range; procLobby must be assigned.
  /// </summary>
  public void Show( int sectorIndex, int areaIndex )
  {
    ShowWindow( );

    ProcBase.ChangeTextMeshLanguageAllChild( this.transform );

    isShow = true;

    // References are re-read from procLobby on every call rather than cached once in Start.
    uiResourceHud = procLobby.uiResourceHud;
    uiUnderConstHud = procLobby.uiUnderConstHud;
    uiBuildingHud = procLobby.uiBuildingHud;
    uiCommandCenter = procLobby.uiCommandCenter;
    uiResourceBuilding = procLobby.uiResourceBuilding;
    uiSupplyDepot = procLobby.uiSupplyDepot;
    uiBarrack = procLobby.uiBarrack;
    uiBarrackWorking = procLobby.uiBarrackWorking;
    uiArmory = procLobby.uiArmory;
    uiArmoryWorking = procLobby.uiArmoryWorking;
    uiScienceLab = procLobby.uiScienceLab;
    uiScienceLabWorking = procLobby.uiScienceLabWorking;
    uiEnemySector = procLobby.uiEnemySector;

    sector = GameData.sectorData.sectors[sectorIndex];
    SectorInfo.ConstructionInfo info = sector.constructionInfo[areaIndex];

    // The ally button shows only for ally sectors and the zombie button only for enemy sectors.
    buttonHideAlly.gameObject.SetActiveRecursively( sector.side == SectorInfo.SectorSide.ally );
    buttonHideZombie.gameObject.SetActiveRecursively( sector.side == SectorInfo.SectorSide.enemy );

    // The title is 1-based: sectorIndex 2 replaces StringContent.strValue with "3".
    textSector.text = StringContent.titleSector.Replace( StringContent.strValue, ( sectorIndex + 1 ).ToString( ) );

    // Every sub-window is closed before one is chosen, so a window left from the previous sector
    // never stays on screen.
    uiResourceHud.Hide( );
    uiUnderConstHud.Hide( );
    uiBuildingHud.Hide( );
    uiCommandCenter.Hide( );
    uiResourceBuilding.Hide( );
    uiSupplyDepot.Hide( );
    uiBarrack.Hide( );
    uiBarrackWorking.Hide( );
    uiArmory.Hide( );
    uiArmoryWorking.Hide( );
    uiScienceLab.Hide( );
    uiScienceLabWorking.Hide( );
    uiEnemySector.Hide( );

    // Frame 0 is the ally look; every other side uses frame 1.
    backSectorCode.SetFrame( sector.side == SectorInfo.SectorSide.ally ? 0 : 1 );
    backHud.SetFrame( sector.side == SectorInfo.SectorSide.ally ? 0 : 1 );

    backTitle.gameObject.SetActiveRecursively( sector.side == SectorInfo.SectorSide.ally );

    // Every non-ally sector goes to uiEnemySector in the else branch, whatever the area's state.
    if ( sector.side == SectorInfo.SectorSide.ally )
    {
      if ( info.status == SectorInfo.ConstructionStatus.empty )
      {
        // An empty area with a natural resource opens the resource HUD; a plain empty area opens
        // the building picker.
        if ( info.naturalResType != SectorInfo.NaturalResource.none )
        {
          transCurrentWindow = uiResourceHud.transform;
          currentWindow = uiResourceHud;
          uiResourceHud.Show( sector.index, areaIndex, info.naturalResType );
        }
        else
        {
          transCurrentWindow = uiBuildingHud.transform;
          currentWindow = uiBuildingHud;
          uiBuildingHud.Show( sector.index, areaIndex );
        }
      }
      else if ( info.status == SectorInfo.ConstructionStatus.building )
      {
        transCurrentWindow = uiUnderConstHud.transform;
        currentWindow = uiUnderConstHud;
        uiUnderConstHud.Show( sector.index, areaIndex );
      }
      else // activate
      {
        // Status is neither empty nor building here, so buildingInfo is read as an active
        // building.
        SectorInfo.BuildingType buildingType = info.buildingInfo.type;
        if ( buildingType == SectorInfo.BuildingType.commandcenter )
        {
          transCurrentWindow = uiCommandCenter.transform;
          currentWindow = uiCommandCenter;
          uiCommandCenter.Show( sector.index );
        }
        else if ( buildingType == SectorInfo.BuildingType.mineral ||
          buildingType == SectorInfo.BuildingType.gas ||
          buildingType == SectorInfo.BuildingType.food )
        {
          transCurrentWindow = uiResourceBuilding.transform;
          currentWindow = uiResourceBuilding;
          uiResourceBuilding.Show( sector.index, areaIndex );
        }
        else if ( buildingType == SectorInfo.BuildingType.supplydepot )
        {
          transCurrentWindow = uiSupplyDepot.transform;
          currentWindow = uiSupplyDepot;
          uiSupplyDepot.Show( sector.index, areaIndex, info );
        }
        else if ( buildingType == SectorInfo.BuildingType.barrack )
        {
          // isWorking chooses the busy variant of the barrack window; the armory and science lab
          // below follow the same rule.
          if ( info.isWorking )
          {
            transCurrentWindow = uiBarrackWorking.transform;
            currentWindow = uiBarrackWorking;
            uiBarrackWorking.Show( sector.index, areaIndex, info );
          }
          else
          {
            transCurrentWindow = uiBarrack.transform;
            currentWindow = uiBarrack;
            uiBarrack.Show( sector.index, areaIndex, info );
          }
        }
        else if ( buildingType == SectorInfo.BuildingType.armory )
        {
          if ( info.isWorking )
          {
            transCurrentWindow = uiArmoryWorking.transform;
            currentWindow = uiArmoryWorking;
            uiArmoryWorking.Show( sector.index, areaIndex, info );
          }
          else
          {
            transCurrentWindow = uiArmory.transform;
            currentWindow = uiArmory;
            uiArmory.Show( sector.index, areaIndex, info );
          }
        }
        else if ( buildingType == SectorInfo.BuildingType.sciencelab )
        {
          if ( info.isWorking )
          {
            transCurrentWindow = uiScienceLabWorking.transform;
            currentWindow = uiScienceLabWorking;
            uiScienceLabWorking.Show( sector.index, areaIndex, info );
          }
          else
          {
            transCurrentWindow = uiScienceLab.transform;
            currentWindow = uiScienceLab;
            uiScienceLab.Show( sector.index, areaIndex, info );
          }
        }
      }
    }
    else
    {
      transCurrentWindow = uiEnemySector.transform;
      currentWindow = uiEnemySector;
      uiEnemySector.Show( sector.index );
    }

    // Stopping MoveHide keeps a hide still in progress from pulling the panel back down while
    // MoveShow raises it.
    StopCoroutine( "MoveHide" );
    StopCoroutine( "MoveShow" );
    StartCoroutine( "MoveShow" );
  }

  /// <summary>
  /// Raises the panel from its current y by Time.deltaTime * ProcLobby.hudAniSpeed per frame until
  /// it reaches showY, then snaps to it. With ScreenAdjust.height 640, showY is -320. The do-while
  /// writes the position at least once, even when the panel already starts at or above showY.
  /// </summary>
  IEnumerator MoveShow( )
  {
    Transform thisTran = this.transform;
    Vector3 pos = thisTran.position;
    float showY = -ScreenAdjust.height * 0.5f;
    do
    {
      thisTran.position = pos;
      if ( currentWindow != null )
      {
        Vector3 crPos = pos;
        // The sub-window takes the HUD's x and y but keeps its own z, so its depth relative to the
        // HUD does not change.
        crPos.z = transCurrentWindow.position.z;
        transCurrentWindow.position = crPos;
      }
      pos.y += Time.deltaTime * ProcLobby.hudAniSpeed;
      yield return 1;
    }
    while ( pos.y < showY );

    // The last frame can overshoot showY, so the final position is clamped to it exactly.
    pos.y = showY;
    thisTran.position = pos;
    if ( currentWindow != null )
    {
      Vector3 crPos = pos;
      crPos.z = transCurrentWindow.position.z;
      transCurrentWindow.position = crPos;
    }
  }

  /// <summary>
  /// Lowers the panel until y drops to hideY, which is half the screen height plus hudHeight below
  /// centre. With height 640 and hudHeight 200 that is -520. It then calls HideInstantly to snap
  /// into place and close the windows.
  /// </summary>
  IEnumerator MoveHide( )
  {
    Transform thisTran = this.transform;
    Vector3 pos = thisTran.position;
    float hideY = -ScreenAdjust.height * 0.5f - ProcLobby.hudHeight;
    do
    {
      thisTran.position = pos;
      if ( currentWindow != null )
      {
        Vector3 crPos = pos;
        crPos.z = transCurrentWindow.position.z;
        transCurrentWindow.position = crPos;
      }
      pos.y -= Time.deltaTime * ProcLobby.hudAniSpeed;
      yield return 1;
    }
    while ( pos.y > hideY );

    HideInstantly( );
  }

  /// <summary>
  /// Animated hide; isShow remains true until MoveHide finishes and calls HideInstantly.
  /// </summary>
  public void Hide( )
  {
    StopCoroutine( "MoveShow" );
    StopCoroutine( "MoveHide" );
    StartCoroutine( "MoveHide" );
  }

  public void HideInstantly( )
  {
    // Stops every coroutine, including the MoveHide that may be calling this method, so no
    // animation moves the panel again afterwards.
    StopAllCoroutines( );

    float hideY = -ScreenAdjust.height * 0.5f - ProcLobby.hudHeight;
    Vector3 pos = this.transform.position;
    pos.y = hideY;
    this.transform.position = pos;
    // Tests transCurrentWindow rather than currentWindow; Show always assigns the two together.
    if ( transCurrentWindow != null )
    {
      Vector3 crPos = pos;
      crPos.z = transCurrentWindow.position.z;
      transCurrentWindow.position = crPos;
    }

    HideWindow( );
    if ( currentWindow != null )
    {
      currentWindow.HideWindow( );
    }
    isShow = false;
  }

  /// <summary>
  /// Closing the HUD also clears the sector selection on the world map.
  /// </summary>
  private void OnHideClick( AuiButton button )
  {
    Hide( );
    procLobby.worldMapArea.DeselectSector( );
  }
}
