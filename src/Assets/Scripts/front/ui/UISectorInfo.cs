/*
 * Builds one floating info panel per world-map sector by cloning a single template panel, then
 * updates each panel's visibility, gauge mesh and per-area building and working icons. Init must
 * run before the other methods, because it sizes the per-sector arrays and caches child objects by
 * name. Init also plays a map effect on the sector of the last stage, based on that stage's
 * mission type and result. SetBuilding reads GameData.sectorData and covers every construction
 * area except area 0.
 */
using UnityEngine;

public class UISectorInfo : MonoBehaviour
{
  /// <summary>
  /// Before Init this holds only the template at index 0; Init replaces it with one panel per
  /// sector.
  /// </summary>
  public GameObject[] panelSector;

  /// <summary>
  /// SetGauge reads indexes 0 to 10, so meshGauge needs at least 11 entries. meshBuilding is
  /// indexed by the integer value of SectorInfo.BuildingType.
  /// </summary>
  public Mesh[] meshGauge;
  public Mesh[] meshBuilding;
  public Mesh[] meshWorking;

  public WorldMapArea mapArea;
  public UIMapEffect mapEffect;

  TextMesh[] textSectorNumber;
  GameObject[][] iconSectorBuilding;
  GameObject[][] iconSectorWorking;
  GameObject[] barGauge;

  public void Init( )
  {
    // The template is kept before the array is replaced. Sector 0 reuses it, and every other
    // sector gets a clone under the same parent.
    GameObject firstPanel = panelSector[0];
    panelSector = new GameObject[mapArea.worldMapSector.Count];
    textSectorNumber = new TextMesh[mapArea.worldMapSector.Count];
    iconSectorBuilding = new GameObject[mapArea.worldMapSector.Count][];
    iconSectorWorking = new GameObject[mapArea.worldMapSector.Count][];
    barGauge = new GameObject[mapArea.worldMapSector.Count];
    for ( int i = 0; i < mapArea.worldMapSector.Count; i++ )
    {
      GameObject panel = firstPanel;
      if ( i > 0 )
      {
        panel = Object.Instantiate( firstPanel ) as GameObject;
        panel.transform.parent = firstPanel.transform.parent;
      }
      Vector3 pos = mapArea.worldMapSector[i].transform.position;
      pos.y = 0.5f;
      panel.transform.position = pos;
      panel.name = "sector_" + ( i + 1 );

      textSectorNumber[i] = panel.transform.FindChild( "Text SectorNumber" ).GetComponent<TextMesh>( );
      textSectorNumber[i].text = "Sector " + ( i + 1 );

      barGauge[i] = panel.transform.FindChild( "Bar Gauge" ).gameObject;

      SectorInfo sector = GameData.sectorData.sectors[i];

      // Area 0 has no icon: icon j shows constructionInfo[j + 1]. Child names run "Icon
      // Building1", "Icon Building2" and so on; a missing child leaves FindChild returning null
      // and .gameObject throws.
      iconSectorBuilding[i] = new GameObject[SectorInfo.maxConstructionArea - 1];
      iconSectorWorking[i] = new GameObject[SectorInfo.maxConstructionArea - 1];
      for ( int j = 0; j < SectorInfo.maxConstructionArea - 1; j++ )
      {
        iconSectorBuilding[i][j] = panel.transform.FindChild( "Icon Building" + ( j + 1 ) ).gameObject;
        iconSectorWorking[i][j] = panel.transform.FindChild( "Icon Working" + ( j + 1 ) ).gameObject;
      }

      SetBuilding( i );

      // The warning effect plays only for ally sectors whose zombieGauge has reached
      // maxZombieGauge.
      if ( sector.side == SectorInfo.SectorSide.ally )
      {
        if ( sector.zombieGauge >= SectorInfo.maxZombieGauge )
        {
          SetSectorWarning( i );
        }
      }

      Vector3 effectPos = pos;
      effectPos.y = -0.6f;
      // Only the last stage's sector gets an effect: an occupy mission that succeeded shows the
      // occupy effect, and a defense mission that failed shows the lost effect.
      if ( GameData.stageInfo != null )
      {
        if ( GameData.stageInfo.sectorIndex == i )
        {
          MissionInfo missionInfo = GameData.stageInfo.missionInfo;
          if ( missionInfo != null )
          {
            if ( missionInfo.type == MissionInfo.MissionType.occupy )
            {
              if ( GameData.stageInfo.resultSuccess )
              {
                mapEffect.ShowSectorOccupy( effectPos );
              }
            }
            else if ( missionInfo.type == MissionInfo.MissionType.defense )
            {
              if ( !GameData.stageInfo.resultSuccess )
              {
                mapEffect.ShowSectorLost( effectPos );
              }
            }
          }
        }
      }

      panelSector[i] = panel;
    }
  }

  public void SetVisible( int index, bool visible )
  {
    panelSector[index].gameObject.SetActiveRecursively( visible );
  }

  public void SetGauge( int index, float gauge )
  {
    // The cast applies before the division: gauge 57.8 gives 57 / 10 = 5, 150 gives 15 and is
    // clamped to 10, and -15 gives -1 and is clamped to 0.
    int meshIndex = (int)gauge / 10;
    if ( meshIndex < 0 ) meshIndex = 0;
    if ( meshIndex > 10 ) meshIndex = 10;

    barGauge[index].GetComponent<MeshFilter>( ).mesh = meshGauge[meshIndex];
  }

  public void SetBuilding( int index )
  {
    int sectorIndex = index;
    SectorInfo sector = GameData.sectorData.sectors[sectorIndex];
    for ( int i = 0; i < SectorInfo.maxConstructionArea - 1; i++ )
    {
      SectorInfo.ConstructionInfo info = sector.constructionInfo[i + 1];

      // A building mesh appears only for activated buildings in ally sectors; otherwise the mesh
      // is set to null so the icon draws nothing.
      if ( ( info.status == SectorInfo.ConstructionStatus.activate ) &&
        ( sector.side == SectorInfo.SectorSide.ally ) )
      {
        iconSectorBuilding[sectorIndex][i].GetComponent<MeshFilter>( ).mesh
          = meshBuilding[(int)info.buildingInfo.type];
      }
      else
      {
        iconSectorBuilding[sectorIndex][i].GetComponent<MeshFilter>( ).mesh = null;
      }

      bool visible = false;
      // The working marker shows only for busy areas without a natural resource in ally sectors.
      if ( info.isWorking &&
        info.naturalResType == SectorInfo.NaturalResource.none &&
        sector.side == SectorInfo.SectorSide.ally )
      {
        visible = true;
      }
      iconSectorWorking[sectorIndex][i].SetActiveRecursively( visible );
    }
  }

  /// <summary>
  /// Uses the same -0.6 effect height as the stage effects in Init.
  /// </summary>
  public void SetSectorWarning( int index )
  {
    Vector3 pos = mapArea.worldMapSector[index].transform.position;
    Vector3 effectPos = pos;
    effectPos.y = -0.6f;
    mapEffect.ShowSectorWarning( effectPos );
  }
}
