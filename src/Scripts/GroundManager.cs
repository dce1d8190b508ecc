/*
 * Builds a level by instantiating ground prefabs along a moving cursor: a command center, then sky
 * pieces, then either landing and street/sniper pieces or a chain of rooms with gates. Each placed
 * prefab goes through AddGround, which records it in groundList, shares lightmap textures between
 * pieces that use the same file, and reads area bounds from a companion dummy prefab. A Generate*
 * method must run first, because it resets the lists that GenerateLightmap and
 * GenerateGroundCollider later read. genPos and genDir carry the cursor from GenerateSkyOnly into
 * the street and sniper builders.
 */
using UnityEngine;
using System.Collections.Generic;

public class GroundManager : MonoBehaviour {
	/// <summary>
	/// Kind of piece recorded in GroundInfo; max only marks the count.
	/// </summary>
	public enum GroundType {
		commandcenter = 0,
		landing,
		sky,
		sniper,
		street,
		room,

		max,
	}
	
	/// <summary>
	/// Member names must match child object names in the *_areabound prefab exactly, since
	/// AddGround compares them through ToString; max is used as the number of areas.
	/// </summary>
	public enum GroundAreaType {
		street = 0,
		rooftop,
		indoor,
		enemypos_roof,
		enemypos_street,
		eventpos,
		turret,
		bonus_item,

		max
	}
	
	/// <summary>
	/// Indexes into groundFile, so each value must match that array's order (sniper is 3, street is
	/// 4).
	/// </summary>
	private const int numHQ = 0;
	private const int numLanding = 1;
	private const int numSky = 2;
	private const int numStreet = 4;
	private const int numSniper = 3;
	private const int numRoom = 5;

	/// <summary>
	/// Base file names; callers append a two-digit set index and, for most types, a two-digit
	/// variant.
	/// </summary>
	private static string[] groundFile = {
		"map_hq", "map_landing", "map_sky", "map_sniper", "map_street", "map_room"
	};

	private const string lightmapPath = "Background/Lightmap";
	private const string groundPath = "Background/Prefab";
	private const string doorPath = "Object/Prefab";
	public const string pathMapDummy = "MapDummy";
	
	/// <summary>
	/// roomSize is the step between room centers; mapSize is both the step between outdoor pieces
	/// and the square footprint used for the ground collider.
	/// </summary>
	public const float roomSize = 30.0f;
	public const float mapSize = 100.0f;
	
	/// <summary>
	/// areaBounds holds one list per GroundAreaType, indexed by its int value.
	/// </summary>
	public class GroundInfo {
		public GameObject groundObject;
		public GroundType groundType;
		public GameObject gateObject;
		public List<Bounds>[] areaBounds;
	}
	
	public List<GroundInfo> groundList;

	/// <summary>
	/// indexObjectLightmap runs parallel to groundList, one lightmap index per ground. lightmapTex
	/// and nameUnique run parallel to each other, one entry per distinct file.
	/// </summary>
	List<int> indexObjectLightmap;
	List<Texture2D> lightmapTex;
	List<string> nameUnique;
	
	/// <summary>
	/// Placement cursor and step direction, shared across the Generate methods.
	/// </summary>
	Vector3 genPos;
	Vector3 genDir;


	/// <summary>
	/// Instantiates one ground prefab at pos, registers it, assigns its lightmap slot and collects
	/// its area bounds; returns the new instance so callers can rotate it.
	/// </summary>
	private GameObject AddGround(GroundType type, string filename, Vector3 pos)
	{
		// 그라운드 파일 리소스 로드
		GameObject attachedObj = ResourceManager.Load(groundPath, filename, typeof(GameObject)) as GameObject;

		// 그라운드 리소스로 게임 오브젝트 생성
		GameObject go = Instantiate(attachedObj) as GameObject;
		go.transform.position = pos;

		// 리소스 정보 저장
		GroundInfo info = new GroundInfo();
		info.groundObject = go;
		info.groundType = type;
		groundList.Add(info);

		// 라이트맵 중복 체크, 인덱스 저장
		int indexNameUnique = nameUnique.FindIndex(s => s.Equals(filename));
		if (indexNameUnique == -1) {
			// Drops the first three characters of the file name, e.g. "map_hq01" becomes
			// "ltm_hq01".
			string lightmapName = "ltm" + filename.Substring(3);

			Texture2D lightmap = ResourceManager.Load(lightmapPath, lightmapName, typeof(Texture2D)) as Texture2D;

            // The index is taken before the add so that it points at the texture appended on the
            // next line.
            indexObjectLightmap.Add(lightmapTex.Count);
            lightmapTex.Add(lightmap);
			nameUnique.Add(filename);
		} else {
			indexObjectLightmap.Add(indexNameUnique);
		}
		
		// 그라운드 위치정보 로드
		info.areaBounds = new List<Bounds>[(int) GroundAreaType.max];
		for (int t = 0; t < (int) GroundAreaType.max; ++t) {
			info.areaBounds[t] = new List<Bounds>();
		}
		// 그라운드 경계 정보
		GameObject groundAreaObject = ResourceManager.Load(pathMapDummy, filename + "_areabound", typeof(GameObject)) as GameObject;

		// 그라운드 경계 정보가 존재 하는 경우
		if (groundAreaObject != null) {
			GameObject areaObj = Instantiate(groundAreaObject) as GameObject;
			areaObj.transform.position = pos;

			// 그라운드 경계 정보 리스트 생성
			for (int t = 0; t < (int) GroundAreaType.max; ++t) {
				for (int i = 0; i < areaObj.transform.childCount; ++i) {
					Transform transform = areaObj.transform.GetChild(i);
					// A child named "turret" adds a Bounds at its world position, using its
					// localScale as the box size.
					if (transform.gameObject.name.Equals(((GroundAreaType) t).ToString()))
						info.areaBounds[t].Add(new Bounds(transform.position, transform.localScale));
				}
            }
            // The instance exists only to read world positions at pos; just the Bounds values are
            // kept.
            DestroyImmediate(areaObj);
		}
		
		return go;
	}

	/// <summary>
	/// Places the command center at the origin, then one sky piece per code in skyCodes, spaced
	/// mapSize apart along x.
	/// </summary>
	public void GenerateSkyOnlyFixed(int idxHQ, int idxSky, int[] skyCodes, bool leftSide) {
		groundList = new List<GroundInfo>();
		lightmapTex = new List<Texture2D>();
		nameUnique = new List<string>();
		indexObjectLightmap = new List<int>();
		
		genPos = Vector3.zero;
		genDir = Vector3.zero;

		string strFileName = groundFile[numHQ] + string.Format("{0:00}", idxHQ);
		AddGround(GroundType.commandcenter, strFileName, genPos);
		// Going left is forced when leftSide is set; otherwise a coin flip picks -100 or +100 on
		// x.
		if (leftSide)
			genDir.x = -mapSize;
		else
			genDir.x = Random.Range(0, 2) == 0 ? -mapSize : mapSize;

		genPos += genDir;

        int cntSky = skyCodes.Length;
        for (int i = 0; i < cntSky; ++i)
        {
            int code = skyCodes[i];
            // For idxSky 1 and code 2 this gives "map_sky01_02".
            strFileName = groundFile[numSky] + string.Format("{0:00}_{1:00}", idxSky, code);
			AddGround(GroundType.sky, strFileName, genPos);
			genPos += genDir;
        }
	}

	/// <summary>
	/// Same layout as GenerateSkyOnlyFixed, but picks countSky random variants. It leaves genPos
	/// one step past the last sky piece.
	/// </summary>
	public void GenerateSkyOnly(int idxHQ, int idxSky, int countSky, bool leftSide) {
		groundList = new List<GroundInfo>();
		lightmapTex = new List<Texture2D>();
		nameUnique = new List<string>();
		indexObjectLightmap = new List<int>();
		
		genPos = Vector3.zero;
		genDir = Vector3.zero;

		string strFileName = groundFile[numHQ] + string.Format("{0:00}", idxHQ);
		AddGround(GroundType.commandcenter, strFileName, genPos);
		if (leftSide)
			genDir.x = -mapSize;
		else
			genDir.x = Random.Range(0, 2) == 0 ? -mapSize : mapSize;

		genPos += genDir;
		
		for (int c = 0; c < countSky; ++c) {
			// The integer overload excludes the upper bound, so the variant is 0, 1 or 2.
			int idx = Random.Range(0, 3);

			strFileName = groundFile[numSky] + string.Format("{0:00}_{1:00}", idxSky, idx);
			AddGround(GroundType.sky, strFileName, genPos);
			genPos += genDir;
		}
	}
	
	/// <summary>
	/// Continues from the cursor that GenerateSkyOnly left. The landing takes the next sky slot,
	/// and the streets then run along +z.
	/// </summary>
	public void GenerateSkyStreet(int idxHQ, int idxSky, int countSky, int idxLanding, int idxStreet, int countStreet, bool leftSide) {
		GenerateSkyOnly(idxHQ, idxSky, countSky, leftSide);

		string strFileName = groundFile[numLanding] + string.Format("{0:00}", idxLanding);
		if (leftSide)
			genPos.z += 32.5f;

		AddGround(GroundType.landing, strFileName, genPos);

		// The first street is centered half a step (50) past the landing, and later ones follow a
		// full step apart.
		genDir = new Vector3(0, 0, mapSize);
		genPos += genDir * 0.5f;

		for (int c = 0; c < countStreet; ++c) {
			// Random.Range(0, 1) yields only 0, so every street file ends in "_00".
			int idx = Random.Range(0, 1);

			strFileName = groundFile[numStreet] + string.Format("{0:00}_{1:00}", idxStreet, idx);
			AddGround(GroundType.street, strFileName, genPos);
			genPos += genDir;
		}
	}

	/// <summary>
	/// Same flow as GenerateSkyStreet, without the leftSide z offset. Sniper pieces are recorded
	/// with GroundType.street.
	/// </summary>
	public void GenerateSkySniper(int idxHQ, int idxSky, int countSky, int idxLanding, int idxSniper, int countSniper, bool leftSide) {
		GenerateSkyOnly(idxHQ, idxSky, countSky, leftSide);

		string strFileName = groundFile[numLanding] + string.Format("{0:00}", idxLanding);
		AddGround(GroundType.landing, strFileName, genPos);

		genDir = new Vector3(0, 0, mapSize);
		genPos += genDir * 0.5f;
		
		for (int c = 0; c < countSniper; ++c) {
			int idx = Random.Range(0, 1);
			strFileName = groundFile[numSniper] + string.Format("{0:00}_{1:00}", idxSniper, idx);
			AddGround(GroundType.street, strFileName, genPos);
			genPos += genDir;
		}
	}

	/// <summary>
	/// Lays out countRoom rooms along a path read from roomSeed, with a gate at each room's entry
	/// and a closed gate after the last room.
	/// </summary>
	public void GenerateRoomOnly(int idxRoom, int countRoom) {
		// Direction codes: the switch below moves 0 to +z, 1 to +x, 2 to -z and 3 to -x.
		int[] roomSeed = new int[] { 0,0,3,3,0,0,1,0,
									0,1,2,2,1,1,0,1,
									0,0,3,3,0,1,0,1,
									1,2,1,2,2,1,2,1,
									2,2,3,3,2,3,2,2,
									3,0 };

		groundList = new List<GroundInfo>();
		lightmapTex = new List<Texture2D>();
		nameUnique = new List<string>();
		indexObjectLightmap = new List<int>();

		// The exclusive upper bound makes idxSeed at most 40 - countRoom, so the read at idxSeed +
		// 1 stays inside the 42 entries on every iteration.
		int idxSeed = Random.Range(0, roomSeed.Length - countRoom - 1);
		int direct = roomSeed[idxSeed];

		GameObject door = ResourceManager.Load(doorPath, string.Format("fab_room{0:00}_door", idxRoom), typeof(GameObject)) as GameObject;

		genPos = Vector3.zero;
		genDir = Vector3.zero;
		for (int c = 0; c < countRoom; ++c) {
			int currIdx = 0;
			int currDir = roomSeed[idxSeed + 1];
			// If the entry and exit directions match, the room is a straight piece (variant 0).
			// Otherwise it is a corner, randomly variant 1 or 2.
			if (direct == currDir) {
                currIdx = 0;
            } else {
				currIdx = Random.Range(1, 3);
			}

			string strFileName = groundFile[numRoom] + string.Format("{0:00}_{1:00}", idxRoom, currIdx);
			GameObject curr = AddGround(GroundType.room, strFileName, genPos);

			if (currIdx == 0) {                
                curr.transform.rotation = Quaternion.Euler(new Vector3(0, direct * 90, 0));
            }
            else if (direct == 3 && currDir == 0 || direct == 2 && currDir == 1)
            {
                curr.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
            }
            else if (direct == 0 && currDir == 1 || direct == 3 && currDir == 2)
            {
                curr.transform.rotation = Quaternion.Euler(new Vector3(0, 90, 0));
            }
            else if (direct == 1 && currDir == 2 || direct == 0 && currDir == 3)
            {
                curr.transform.rotation = Quaternion.Euler(new Vector3(0, 180, 0));
            }
            else
            {
				curr.transform.rotation = Quaternion.Euler(new Vector3(0, 270, 0));
            }

			// gate create
			GameObject gate = Instantiate(door) as GameObject;
			gate.transform.rotation = Quaternion.Euler(new Vector3(gate.transform.rotation.eulerAngles.x, direct * 90 + 90, 0));
			// Offsets the gate half a room back against the entry direction. For direct 1,
			// (0,0,-15) rotates to (-15,0,0), the room's -x edge.
			gate.transform.position = Quaternion.Euler(new Vector3(0, direct * 90, 0)) * new Vector3(0, 0, -15) + genPos;
			groundList[groundList.Count-1].gateObject = gate;
			gate.AddComponent<GateControl>();
			
			// Advances the cursor one roomSize toward the exit direction; direct then becomes the
			// next room's entry.
			switch (currDir) {
				case 0: 
					genPos += new Vector3(0, 0, roomSize);
					break;
				
				case 1: 
					genPos += new Vector3(roomSize, 0, 0);
					break;
				
				case 2: 
					genPos += new Vector3(0, 0, -roomSize);
					break;

				case 3: 
					genPos += new Vector3(-roomSize, 0, 0);
					break;
			}
			direct = currDir;
			
			// After the final move, this gate sits at the exit edge of the last room. It is built
			// closed and is not stored in any GroundInfo.
			if (c == countRoom-1) {
				gate = (GameObject) Instantiate(door);
				gate.transform.rotation = Quaternion.Euler(new Vector3(gate.transform.rotation.eulerAngles.x, direct * 90 + 90, 0));
				gate.transform.position = Quaternion.Euler(new Vector3(0, direct * 90, 0)) * new Vector3(0, 0, -15) + genPos;
				gate.AddComponent<GateControl>().Close(false);
			}

			idxSeed++;
		}

	}
	
	/// <summary>
	/// Recursively sets lightmapIndex on the transform's renderer and on every descendant that has
	/// one.
	/// </summary>
	public static void SetLightmapChildAll(Transform trans, int index) {
		if (trans.renderer != null)
			trans.renderer.lightmapIndex = index;

		for (int i = 0; i < trans.childCount; ++i) {
			Transform childTrans = trans.GetChild(i);

			if (childTrans.childCount > 0)
				SetLightmapChildAll(childTrans, index);
			else if (childTrans.renderer != null)
				childTrans.renderer.lightmapIndex = index;
		}
	}

	/// <summary>
	/// Installs each distinct texture as a far lightmap in load order. Each ground's hierarchy is
	/// then pointed at its entry through the parallel indexObjectLightmap list.
	/// </summary>
	public void GenerateLightmap() {
		LightmapData[] lightmapData;
		
		int count = lightmapTex.Count;
		lightmapData = new LightmapData[count];
		for (int i = 0; i < count; ++i) {
			lightmapData[i] = new LightmapData();
			lightmapData[i].lightmapFar = lightmapTex[i];
		}
		LightmapSettings.lightmaps = lightmapData;

		for (int i = 0; i < groundList.Count; ++i) {
			GameObject currObj = groundList[i].groundObject;
			SetLightmapChildAll(currObj.transform, indexObjectLightmap[i]);
		}
	}
	
	/// <summary>
	/// Builds one box collider spanning the footprints of all placed grounds on x and z.
	/// </summary>
	public void GenerateGroundCollider() {
		Bounds groundColliderBounds;
		// Starts at the origin with y from -20 to 0; only x and z are widened below, so the box
		// stays 20 deep with its top at 0.
		groundColliderBounds = new Bounds(new Vector3(0, -10, 0), new Vector3(0, 20, 0));
		
		for (int i = 0; i < groundList.Count; ++i) {
			GameObject currObj = groundList[i].groundObject;
			
			Bounds bounds;
			// Every piece, rooms included, counts as a 100 by 100 square. The origin at center
			// plus one piece at x -100 gives x from -150 to 50, a size of (200, 20, 100).
			bounds = new Bounds(currObj.transform.position, new Vector3(mapSize, 0, mapSize));
			
			Vector3 min = groundColliderBounds.min;
			if (min.x > bounds.min.x) min.x = bounds.min.x;
			if (min.z > bounds.min.z) min.z = bounds.min.z;
			
			Vector3 max = groundColliderBounds.max;
			if (max.x < bounds.max.x) max.x = bounds.max.x;
			if (max.z < bounds.max.z) max.z = bounds.max.z;
			
			groundColliderBounds.SetMinMax(min, max);
		}
		
		GameObject groundColliderObj = new GameObject("GroundCollier");
		BoxCollider box = groundColliderObj.AddComponent<BoxCollider>();
		box.center = groundColliderBounds.center;
		box.size = groundColliderBounds.size;
	}
	
}
