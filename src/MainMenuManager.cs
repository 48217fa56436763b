/*
 * Runs the main and in-game pause menus: a save/load sub-menu built from the files SaveManager
 * lists, a preview of the selected save (screenshot, money, research), save with overwrite
 * confirmation, delayed loading, deletion, pausing through Time.timeScale, the guide panel and
 * new-game choices. The isSaveMenu flag set by the Save or Load menu button decides what
 * btnSaveLoadGame does. The selected path is set by SaveRecordButtonClicked and emptied by
 * ClearSaveLoadData. Resume only restores the scale Pause stored, so the two must be called in
 * that order.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.IO;
using UnityEngine.SceneManagement;
public class MainMenuManager : MonoBehaviour {
	/// <summary>
	/// Only the first instance to run Awake is stored here; later copies never replace it.
	/// </summary>
	public static MainMenuManager instance;
	public InputField inputSaveFileName;
	public GameObject LoadSaveSubMenus;
	public GameObject QuickGuidePanel;
	public RectTransform SaveFileRecordPrefab;
	public RectTransform SaveFileRecordParent;
	public Image imgScreenShot;
	public ConfirmationManager ConfirmationBoxManager;
	public Text txtSaveLoadButton;
	public Text txtSaveLoadMoney;
	public Text txtSaveLoadResearch;
	public Text txtSaveLoadMenuTitle;
	public GameObject LoadingOverlay;

	/// <summary>
	/// When false, Start hides this object so it acts as an in-game pause menu opened by
	/// btnMainMenuPressed; it also picks which text the guide panel shows.
	/// </summary>
	public bool MainMenuSceneMode;

	//for updating tutorial panel
	public Text txtTutorial;
    public Text txtGuidePanelTitle;
	public TextAsset TutorialText;
    public TextAsset ImportantNotesText;
	public RectTransform ContentScrollRect;
	public GameObject NewGameModePanel;
	public GameObject MainMenuPanel;

	/// <summary>
	/// Time scale captured by Pause; before any Pause it is 0, so Resume would freeze time.
	/// </summary>
	private float currentTimeScale;
	private bool isSaveMenu;
	private string currentSelectedSaveRecordPath;
	private string currentSelectedSaveRecordFileNameOnly;
	private Texture2D screenShotTexture;//of the shown record, let go when another record is shown

	void Awake()
	{
		if (instance == null) {
			instance = this;
		}		
	}

	void Start()
	{
		isSaveMenu = true;
		// Empties the selected path so the load branch of btnSaveLoadGame does nothing until a
		// record is clicked.
		ClearSaveLoadData();
		LoadSaveSubMenus.SetActive(false);
		QuickGuidePanel.SetActive(false);
		UpdateFilesRecords();

		if (MainMenuSceneMode == false) {
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Rebuilds the record list; the parent height is file count times one grid step, e.g. 3 files
	/// with cell height 60 and spacing 10 give 210.
	/// </summary>
	void UpdateFilesRecords()
	{
		//retrieve files path
		string[] AllSavedFiles = SaveManager.instance.GetSavedFilesNames();

		//display it
		float GridStepY = SaveFileRecordParent.GetComponent<GridLayoutGroup>().cellSize.y + SaveFileRecordParent.GetComponent<GridLayoutGroup>().spacing.y;
		//update the parent size
		SaveFileRecordParent.sizeDelta = new Vector2(SaveFileRecordParent.GetComponent<RectTransform>().rect.width, AllSavedFiles.Length * GridStepY);

		//delete all old records
		for (int i = 0; i < SaveFileRecordParent.childCount; i++) {
			// Destroy is deferred to the end of the frame, so childCount stays fixed during this
			// loop and every old child is reached by index.
			Destroy(SaveFileRecordParent.GetChild(i).gameObject);
		}

		foreach (string filePath in AllSavedFiles)
		{
			RectTransform newPathRecordTrans = Instantiate(SaveFileRecordPrefab);
			newPathRecordTrans.SetParent (SaveFileRecordParent, false);
			// The display name is the text between the last directory separator and the last dot, so
			// "C:\Saves\Game1.sav" shows as "Game1".
			int startIndex = filePath.LastIndexOf (Path.DirectorySeparatorChar) + 1;
			int stopIndex = filePath.LastIndexOf ('.');

			//set button action
			newPathRecordTrans.GetComponentInChildren<Button>().onClick.AddListener(() => SaveRecordButtonClicked(filePath));
			//set name
			newPathRecordTrans.GetComponentInChildren<Text>().text = filePath.Substring(startIndex, stopIndex - startIndex);
		}
	}

	/// <summary>
	/// Selects a save and shows its preview; the screenshot is read from a .png with the same base
	/// name, e.g. "Saves/Game1.sav" reads "Saves/Game1.png".
	/// </summary>
	public void SaveRecordButtonClicked(string path)
	{
		currentSelectedSaveRecordPath = path;
		
		int startIndex = path.LastIndexOf (Path.DirectorySeparatorChar) + 1;
		int stopIndex = path.LastIndexOf ('.');
		
		currentSelectedSaveRecordFileNameOnly = path.Substring(startIndex, stopIndex - startIndex);
		inputSaveFileName.text = currentSelectedSaveRecordFileNameOnly;

		//load screenshot
		string screenShotPath = path.Substring(0, path.LastIndexOf ('.'));
		screenShotPath += ".png";
		byte[] bytes = File.ReadAllBytes(screenShotPath);
		// The 2x2 size is only a start; LoadImage resizes the texture to the decoded image.
		Texture2D tex = new Texture2D(2, 2);
		tex.LoadImage(bytes);
		
		Sprite newSpt = Sprite.Create(tex,new Rect(0,0,tex.width,tex.height),new Vector2(0.5f,0.5f));
		// Frees the previous sprite and texture before the field is overwritten; on the first
		// selection there is nothing to free.
		if(screenShotTexture != null)
		{
			Destroy(imgScreenShot.sprite);
			Destroy(screenShotTexture);
		}
		screenShotTexture = tex;
		
		imgScreenShot.sprite = newSpt;
		imgScreenShot.gameObject.SetActive(true);
		//enable money and research text
		txtSaveLoadMoney.gameObject.SetActive(true);
		txtSaveLoadResearch.gameObject.SetActive(true);
		//load game info (money & research)
		GameDataState gameInfo = SaveManager.instance.getGameSaveInfo(path);
		txtSaveLoadMoney.text = "Money: " + gameInfo.Money.ToString();
		txtSaveLoadResearch.text = "Research: " + gameInfo.ResearchPoints.ToString();
        // Logs play time only, e.g. 3725 seconds prints "01:02:05".
        print(System.TimeSpan.FromSeconds(gameInfo.PlayTime).ToString());
	}

	public void btnSaveLoadGame()
	{
		if (isSaveMenu) {
			// An empty name, or any name containing "Auto_Save", is ignored without feedback.
			if(inputSaveFileName.text == string.Empty || inputSaveFileName.text.Contains("Auto_Save"))
			{
				return;
			}


			// Existing yes-button listeners are removed first so only this save runs on
			// confirmation.
			if(SaveManager.instance.isOverwriteSaveFile (inputSaveFileName.text))
			{
				ConfirmationBoxManager.txtTitle.text = "Overwrite Warning";
				ConfirmationBoxManager.txtMSG.text = "Are you sure to overwrite this game ?";
				ConfirmationBoxManager.gameObject.SetActive(true);
                
				ConfirmationBoxManager.btnYES.onClick.RemoveAllListeners();
				ConfirmationBoxManager.btnYES.onClick.AddListener(() => {
					SaveManager.instance.Save(inputSaveFileName.text);
					//clear input
					ClearSaveLoadData();					
					LoadSaveSubMenus.SetActive(false);
                    //clear all click listeners
                    ConfirmationBoxManager.btnYES.onClick.RemoveAllListeners();
					ConfirmationBoxManager.gameObject.SetActive(false);
				});
			}
			else
			{
				SaveManager.instance.Save(inputSaveFileName.text);
				//clear input
				ClearSaveLoadData();				
				LoadSaveSubMenus.SetActive(false);
			}
			// Runs right after the save or after showing the confirmation box.
			UpdateFilesRecords();
		}
		else
		{
			if(isSaveMenu == false && currentSelectedSaveRecordPath != string.Empty)
			{

				// Existing saves load with 0 extra research points.
				StartCoroutine(StartLoadingGame(currentSelectedSaveRecordPath,0));
			}
		}
		
		
	}

	/// <summary>
	/// Time scale is forced to 1 because the pause menu sets it to 0 and WaitForSeconds uses scaled
	/// time, so the wait would otherwise never end; the 0.2 second wait gives the overlay time to
	/// appear before Load runs.
	/// </summary>
	IEnumerator StartLoadingGame(string gameName, int startResearchPoint)
	{
		Time.timeScale = 1;
		if (LoadingOverlay != null) {
			LoadingOverlay.SetActive(true);
		}

		yield return new WaitForSeconds(0.2f);
		SaveManager.instance.Load(gameName, startResearchPoint);
	}

	/// <summary>
	/// Deletes currentSelectedSaveRecordPath once confirmed, then rebuilds the list and clears the
	/// preview.
	/// </summary>
	public void btnDelete()
	{
		ConfirmationBoxManager.txtTitle.text = "Delete Warning";
		ConfirmationBoxManager.txtMSG.text = "Are you sure you want to delete this save ?";
		ConfirmationBoxManager.gameObject.SetActive(true);
        
		ConfirmationBoxManager.btnYES.onClick.RemoveAllListeners();
		ConfirmationBoxManager.btnYES.onClick.AddListener(() => {
			SaveManager.instance.DeleteSaveFile(currentSelectedSaveRecordPath);
			UpdateFilesRecords();
			ClearSaveLoadData();
            //clear all click listeners
            ConfirmationBoxManager.btnYES.onClick.RemoveAllListeners();
			ConfirmationBoxManager.gameObject.SetActive(false);
		});
	}

	/// <summary>
	/// Stores the current time scale and stops time while the menu is open.
	/// </summary>
	public void btnMainMenuPressed()
	{
		Pause ();
		LoadSaveSubMenus.SetActive (false);
		QuickGuidePanel.SetActive (false);
		gameObject.SetActive (true);
	}

	public void btnMainResumePressed()
	{
		Resume ();
		gameObject.SetActive (false);
	}

	void Pause()
	{
		currentTimeScale = Time.timeScale;
		Time.timeScale = 0;
	}
	
	void Resume()
	{
		Time.timeScale = currentTimeScale;
	}

	
	/// <summary>
	/// Switches the shared sub-menu into save mode and refreshes its list.
	/// </summary>
	public void btnSaveMainMenuPressed()
	{
		isSaveMenu = true;
		txtSaveLoadButton.text = "Save";
		txtSaveLoadMenuTitle.text = "Save Game";
		UpdateFilesRecords();
		LoadSaveSubMenus.SetActive (true);
	}

	/// <summary>
	/// Switches the shared sub-menu into load mode; loading then needs a record to be clicked.
	/// </summary>
	public void btnLoadMainMenuPressed()
	{
		isSaveMenu = false;
		txtSaveLoadButton.text = "Load";
		txtSaveLoadMenuTitle.text = "Load Game";
		UpdateFilesRecords ();
		LoadSaveSubMenus.SetActive (true);
	}

	public void btnQuickGuidePanelPress()
	{
		QuickGuidePanel.SetActive (true);
		//adjust content size and set the notes to load screen
		if (MainMenuSceneMode) {
			//load important notes			
            ContentScrollRect.sizeDelta = new Vector2(ContentScrollRect.rect.width, 1000);
			txtTutorial.text = ImportantNotesText.text;
			txtGuidePanelTitle.text = "Important Notes";
		} else {

			//set to original content size
			ContentScrollRect.sizeDelta = new Vector2(ContentScrollRect.rect.width,1800);
			txtTutorial.text = TutorialText.text;
			txtGuidePanelTitle.text = "Quick Start Guide";
		}
	}

	public void btnNewGame()
	{
		//display new game mode panel
		NewGameModePanel.SetActive (true);
		MainMenuPanel.SetActive (false);
	}

	public void btnBack()
	{
		NewGameModePanel.SetActive (false);
		MainMenuPanel.SetActive (true);
	}

	public void btnNewGameNormal()
	{

		// An empty name tells Load there is no save file, starting a new game.
		StartCoroutine(StartLoadingGame(string.Empty,0)); //load the game,but data file not exists
	}

	/// <summary>
	/// Same as the normal new game but starts with 50000 research points.
	/// </summary>
	public void btnNewGameResearchPlus()
	{
		//will start with 50000RP
		StartCoroutine(StartLoadingGame(string.Empty,50000)); //load the game,but data file not exists
	}

	public void btnCloseSaveLoadMenu()
	{
		ClearSaveLoadData ();
		LoadSaveSubMenus.SetActive (false);
	}

	public void btnCloseQuickGuidePanel()
	{
		QuickGuidePanel.SetActive (false);
	}

	/// <summary>
	/// Hides the preview and empties the selection; the input text and stored screenshot texture
	/// are left as they are.
	/// </summary>
	void ClearSaveLoadData()
	{
		currentSelectedSaveRecordPath = string.Empty;
		imgScreenShot.gameObject.SetActive (false);
		txtSaveLoadMoney.gameObject.SetActive(false);
		txtSaveLoadResearch.gameObject.SetActive(false);
	}
	
	public void btnQuitGame()
	{
		Application.Quit ();
	}

	public void btnQuitToMainMenu()
	{
		// Fills the confirmation box found through its static instance rather than the assigned
		// field.
		ConfirmationManager.instance.txtTitle.text = "Quit Warning";
		ConfirmationManager.instance.txtMSG.text = "Are you sure you want to quit current game,unsaved progress will be lost?";
		ConfirmationManager.instance.gameObject.SetActive(true);
		
		ConfirmationManager.instance.btnYES.onClick.RemoveAllListeners();
		ConfirmationManager.instance.btnYES.onClick.AddListener(() => {
			// Loads the scene by name, so a scene called "MainMenu" has to be in the build.
			SceneManager.LoadScene("MainMenu");
            //clear all click listeners
            ConfirmationBoxManager.btnYES.onClick.RemoveAllListeners();
			ConfirmationBoxManager.gameObject.SetActive(false);
		});
	}
}
