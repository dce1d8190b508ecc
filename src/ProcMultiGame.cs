/*
 * Sets up a multiplayer match scene: Start configures rendering and the UI camera, resets game
 * data, finds the shared AlphaGame object and builds either an attack or a defense stage manager,
 * chosen by GameData.stageInfo.isMultiAttack. The chosen stage component is added to this
 * GameObject and given the HUD, damage display, sound manager and a back-reference to this object.
 * Only then is it initialised, after which the camera and HUD are tied to its hero.
 * ShowServerError is the exit path: its button clears the login flag and returns to the title
 * scene.
 */
using UnityEngine;

public class ProcMultiGame : MonoBehaviour
{
	public AlphaGame		alphaGame;
	public StageMultiGame	stageManager;
	public StageMultiGameDefense stageManagerDefense;
	
	public UIMultiGameHud	uiMultiGameHud;
	public UIMultiShop		uiMultiShop;
	public UIMultiGameResult uiMultiGameResult;
	public UIEnemyDamage	uiEnemyDamage;
	public UIMultiGameTag	uiMultiGameTag;
	public UIMultiShootHud	uiMultiShootHud;
	public UIAlphaGameLoading	uiLoading;
	
	/// <summary>
	/// Created in Start and handed to the stage manager, the HUD and its post effect, so all of
	/// them play through one instance.
	/// </summary>
	private ExtSoundManager	soundManager = null;
	
	void Start()
	{
		Application.runInBackground = true;
		
		RenderSettings.ambientLight = new Color(0.3f, 0.3f, 0.3f, 1.0f);
		
		ProcBase.LoadMessageBox();
		
		ScreenAdjust.AutoConfig();
		Camera cameraUI = ProcBase.GetUICamera();
		// An orthographic size is half the visible height, so the UI camera spans exactly
		// ScreenAdjust.height units vertically; a height of 720 gives a size of 360.
		cameraUI.orthographicSize = ScreenAdjust.height * 0.5f;
		
		GameData.Init();
		GameData.playerData.tutorialMode = false;
		
		// Falls back to finding the AlphaGame object by name; the field stays null if no such
		// object exists.
		if(alphaGame == null)
		{
			GameObject alphaGameObj = GameObject.Find("AlphaGame");
			if(alphaGameObj != null)
			{
				alphaGame = alphaGameObj.GetComponent<AlphaGame>();	
			}
		}
		
		soundManager = new ExtSoundManager();
		soundManager.Init();
		
		if(GameData.stageInfo.isMultiAttack)
		{
			stageManager	= gameObject.AddComponent<StageMultiGame>();
			uiMultiGameHud.stageManager	= stageManager;
			
			uiEnemyDamage.Show();
			stageManager.uiEnemyDamage	= uiEnemyDamage;
			stageManager.uiMultiGameHud	= uiMultiGameHud;
			stageManager.soundManager		= soundManager;
			stageManager.procGame			= this;
			
			// Init runs only after every reference above has been assigned, and the hero
			// controller is read only after Init returns.
			stageManager.Init();
			
			GameObject obj	= GameObject.Find("CameraController");
			uiMultiGameHud.SetCameraTransform(obj.transform);
			// Places the camera controller at the hero's position and rotation, so the camera
			// starts where the hero stands, facing the same way.
			obj.transform.position	= stageManager.heroController.thisTran.position;
			obj.transform.rotation	= stageManager.heroController.thisTran.rotation;
			
			uiMultiShop.HideWindow();
			uiMultiShop.stageAttack	= stageManager;
			
			uiMultiGameHud.SetHeroTransform(stageManager.heroController);
			uiMultiGameHud.soundManager	= soundManager;
			uiMultiGameHud.uiPostEffect.soundManager	= soundManager;
			
			uiMultiGameResult.HideWindow();		
		}
		else
		{
			stageManagerDefense	= gameObject.AddComponent<StageMultiGameDefense>();
			uiMultiGameHud.stageManagerDefense	= stageManagerDefense;
			
			uiEnemyDamage.Show();
			stageManagerDefense.uiEnemyDamage	= uiEnemyDamage;
			stageManagerDefense.uiMultiGameHud	= uiMultiGameHud;
			stageManagerDefense.soundManager		= soundManager;
			stageManagerDefense.procGame			= this;
			
			stageManagerDefense.Init();
			
			GameObject obj	= GameObject.Find("CameraController");
			uiMultiGameHud.SetCameraTransform(obj.transform);
			obj.transform.position	= stageManagerDefense.heroController.thisTran.position;
			obj.transform.rotation	= stageManagerDefense.heroController.thisTran.rotation;
			
			uiMultiShop.HideWindow();
			uiMultiShop.stageDefense	= stageManagerDefense;
			
			uiMultiGameHud.SetHeroTransform(stageManagerDefense.heroController);
			uiMultiGameHud.soundManager	= soundManager;
			uiMultiGameHud.uiPostEffect.soundManager	= soundManager;
			
			uiMultiGameResult.HideWindow();		
		}
		
		uiLoading.HideWindow();
	}
	
	public void ShowServerError()
	{
		ProcBase.ShowMsg(MultiStrContent.msgGameErrorServerInGame, false,
						  new MessageView.MsgButton[1], OnMessageErrorUnknownClick);
	}
	
	void OnMessageErrorUnknownClick(MessageView.MsgButton button)
	{
		alphaGame.isLogin = false;
		ProcBase.LoadScene("Scene Title");
	}
}
