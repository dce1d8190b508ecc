/*
 * Shows a modal, swipeable tutorial of image pages, with one button per page. Show loads the page
 * images for the current language into backHelp, and Refresh marks the current page.
 */
using UnityEngine;

public class UITutorial : AuiWindow
{
	public AuiButton buttonClose;
	public AuiButton[] buttonPage;
	public AuiSprite backHelp;
	
	int curIndex;
	
	float befX;
	
	void Start()
	{
		//set action
		buttonClose.onButtonClick = OnCloseClick;
		for(int i=0; i<buttonPage.Length; i++)
		{
			buttonPage[i].onButtonClick = OnPageClick;
			buttonPage[i].buttonTag = i;
		}
	}
	
	public UITutorial()
	{
	}
	
	public void Show()
	{
		ShowModalWindow();
		
		// Only Korean and Japanese have their own images; any other language falls back to
		// English.
		string stringLanguage = string.Empty + UserSetting.language;
		if(UserSetting.language!=Language.korean && UserSetting.language!=Language.japanese)
			stringLanguage = string.Empty + Language.english;
		
		string path = "Interface/Images/Sprite_tutoral_" + stringLanguage + "_Meshes";
		
		backHelp.cells.Clear();
		// Cells are cleared and reloaded on each Show, so cell i holds page i+1.
		for(int i=0; i<4; i++)
		{
			int curPage = i + 1;
			string strResourceName = "spr_img_tutorial_0" + curPage + "_" + stringLanguage;
			
			GameObject clonObject = ResourceManager.Load(path, strResourceName, typeof(GameObject)) as GameObject;
			backHelp.cells.Add(clonObject.GetComponent<AuiCell>());
		}
		
		curIndex = 0;
		Refresh();
	}
	
	void Refresh()
	{
		for(int i=0; i<buttonPage.Length; i++)
		{
			buttonPage[i].SetFrame(curIndex==i?1:0);
			// The current page's button is shown selected and disabled.
			buttonPage[i].enabled = curIndex!=i;
		}
		
		backHelp.SetFrame(curIndex);
	}
	
	public void Hide()
	{
		HideWindow();
	}
	
	void Update()
	{
		//move page
		if(AuiBase.auiBase.focusedModal!=this)
			return;
		if(Input.GetMouseButtonDown(0))
		{
			befX = Input.mousePosition.x;
		}
		else if(Input.GetMouseButtonUp(0))
		{
			// A release more than 10 pixels right of the press goes back a page, wrapping from
			// first to last; more than 10 left goes forward, wrapping to the first page.
			if(Input.mousePosition.x - befX > 10)
			{
				//prev
				curIndex--;
				if(curIndex<0)
					curIndex = buttonPage.Length-1;
				Refresh();
			}
			else if(Input.mousePosition.x - befX < -10)
			{
				//next
				curIndex++;
				if(curIndex>buttonPage.Length-1)
					curIndex = 0;
				Refresh();
			}
		}
	}
	
	private void OnCloseClick(AuiButton button)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		Hide();
	}
	
	private void OnPageClick(AuiButton button)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		
		curIndex = button.buttonTag;
		Refresh();
	}
}
