/*
 * Saves and loads the whole game state as one binary-serialized list per file. Load stores a path
 * and research points in static fields and then loads the "Game" scene. There, DelayedStart either
 * applies the file or sets the starting research points, and AutoSaveRoutine saves every ten
 * minutes. Save gathers states in a fixed order: game data, grid points, placeables, items,
 * machinery, loans, then objectives. LoadGame replays them in that order through SaveFileBinder.
 * Each section's errors are appended to a log file, so one failing entity does not stop the rest.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System;
using System.Xml.Serialization;
using Gamelogic.Grids;
using UnityEngine.SceneManagement;
public class SaveManager : MonoBehaviour {
	public static SaveManager instance;

	static int StartingResearchPoint;//Hold the value of previous scene's Game Data RP

	GameObject GridRoot;
	public Camera MainCamera,ScreenShotCamera;
	public GameObject LoadingOverlay;
	void Awake()
	{

		// Keeps the first instance and destroys any later duplicate.
		if(instance == null)
		{
			instance = this;
		}
		else
		{
			Destroy(gameObject);
		}
	}
	static string LoadFile = string.Empty;//Path of the file to load if not empty at start
	void Start () {

		if(GameMapManager_2d.instance != null)
		GridRoot = GameMapManager_2d.instance.gameObject;

		if(LoadingOverlay != null)
		LoadingOverlay.SetActive(true);

		// Loading and autosave run only in the "Game" scene.
		if(SceneManager.GetActiveScene().name == "Game")
		{
			StartCoroutine(DelayedStart());
			StartCoroutine(AutoSaveRoutine());
		}
	}

	IEnumerator DelayedStart()
	{
		// WaitForSeconds uses scaled time, so this delay depends on Time.timeScale.
		yield return new WaitForSeconds(0.1f);
		

		if (LoadFile!=string.Empty) 
		{
			LoadGame(LoadFile);
			// Cleared so that a later scene load without Load starts a new game rather than
			// reloading this file.
			LoadFile = string.Empty;
		}

		else if(GameDataManager.instance != null)
		{
			GameDataManager.instance.ResearchPoints = StartingResearchPoint;
		}
		if(LoadingOverlay != null)
		LoadingOverlay.SetActive(false);
    }
	// Update is called once per frame
	void Update () 
	{

	}

	IEnumerator AutoSaveRoutine()
	{
		// Cycles through three autosave files, 1, 2, 3, then back to 1, so the fourth autosave
		// overwrites Auto_Save_1.
		int autoSaveIndex = 1;
		while(true)
		{
			yield return new WaitForSeconds(10f*60f);

			float tempTimeScale = Time.timeScale;
			// Save runs synchronously, so the pause covers only that call. The earlier time scale
			// is restored afterwards.
			Time.timeScale = 0;

			Save("Auto_Save_"+autoSaveIndex);

			Time.timeScale = tempTimeScale;

			autoSaveIndex++;
			if(autoSaveIndex>3)
			{
				autoSaveIndex = 1;
			}
		}
		
	}

	public void Save(string fileName)
	{
		BinaryFormatter Bf = new BinaryFormatter();
		string saveFilePath = Path.Combine(getSaveFolderPath(),fileName+".fes");

		if(System.IO.File.Exists(saveFilePath))
		{
			// Removes both the old .fes file and its .png screenshot.
			DeleteSaveFile (saveFilePath);
		}

		FileStream File = System.IO.File.Open(saveFilePath,FileMode.Create);

		ArrayList States = new ArrayList();

		//Data manager saving
		try
		{
			GameDataState dataState = GameDataManager.instance.SaveGameDataState();
			States.Add(dataState);
		}
		catch(Exception e)
		{
			WriteExceptionData(e,"Save: 0001");
		}

		//Grid Saving
		List<GridState> gridStates = new List<GridState>();
		// The grid points are taken from GridRoot's children, which are set in Start from
		// GameMapManager_2d.
		GridPointData[] GridPoints = GridRoot.GetComponentsInChildren<GridPointData>();
		foreach(GridPointData point in GridPoints)
		{
			GridState state = null;
			try
			{
				state = point.SaveState();
				// Only grid points that return a state are saved. A point that returns null is
				// skipped.
				if(state!=null)
				gridStates.Add(state);
			}
			catch(Exception e)
			{
				WriteExceptionData(e,"Save: 0002");
			}
		}
		GridState[] FinalGridStates = gridStates.ToArray();

		States.AddRange(FinalGridStates);

		Placeable[] placeables = GameObject.FindObjectsOfType<Placeable>();
		List<PlaceableEntityState> PlaceableStates = new List<PlaceableEntityState>();
		foreach(Placeable p in placeables)
		{
			PlaceableEntityState state = null;
			try
			{
				state = p.SaveState();
				PlaceableStates.Add(state);
			}
			catch(Exception e)
			{
				WriteExceptionData(e,"Save: 0003");
			}
		}

		// Placeables must come before machinery in the list, because LoadGame finds each machine
		// by the position of a placeable that has already been recreated.
		States.AddRange(PlaceableStates);


		ItemData[] itemDatas = GameObject.FindObjectsOfType<ItemData>();
		List<ItemDataState> itemsDataStates = new List<ItemDataState>();
		foreach(ItemData Item in itemDatas)
		{
			ItemDataState state = null;
			try
			{
				state = Item.SaveState();
				itemsDataStates.Add(state);
			}
			catch(Exception e)
			{
				WriteExceptionData(e,"Save: 0004");
			}

		}

		States.AddRange(itemsDataStates);

		Machinery[] machineries = GameObject.FindObjectsOfType<Machinery>();
		List<MachineryState> MachineryStates = new List<MachineryState>();
		foreach(Machinery m in machineries)
		{
			MachineryState state = null;
			try
			{
				state = m.SaveState();
				MachineryStates.Add(state);
			}
			catch(Exception e)
			{
				WriteExceptionData(e,"Save: 0005");
			}
		}

		States.AddRange(MachineryStates);

		//Loan Save
		try
		{
			LoansState loanState = LoanManager.instance.SaveState();
			States.Add(loanState);
		}
		catch(Exception e)
		{
			WriteExceptionData(e,"Save: 0006");
		}

		//Objective save
		try
		{
			ObjectiveState objectiveState = ObjectivesManager.instance.SaveState();
			States.Add(objectiveState);
		}
		catch(Exception e)
		{
			WriteExceptionData(e,"Save: 0007");
		}

		Bf.Serialize(File,States);
		File.Close();
		// The screenshot is written after Save returns, because CaptureScreen waits for the end of
		// a later frame.
		StartCoroutine(CaptureScreen(Path.Combine(getSaveFolderPath(),fileName+".png")));
	}
	//On loading game we have already called Loadgame() with a FilePath
	public void LoadGame(string saveFile)
	{
		// Audio is muted while the map is rebuilt. Both exit paths that follow a successful open
		// set the volume back to 1.
		AudioListener.volume = 0;

		string saveFilePath = saveFile;
		if(File.Exists(saveFilePath))
		{

			BinaryFormatter Bf = new BinaryFormatter();
			// The binder makes Deserialize throw on any type outside the allowed save types. That
			// exception is handled below.
			Bf.Binder = new SaveFileBinder();
			using FileStream File = System.IO.File.Open(saveFilePath,FileMode.Open);

			ArrayList t;
			try
			{
				t = (ArrayList)Bf.Deserialize(File);
			}
			catch(Exception e)
			{
				//A file that can't be read leaves the new map as it is
				WriteExceptionData(e,"Load: 0000");
				AudioListener.volume = 1f;
				return;
			}
			File.Close();


			GridPointData[] GridPoints = GridRoot.GetComponentsInChildren<GridPointData>();

			List<GridPointData> Grids = GridPoints.ToList();
			// Every point starts locked, unowned and not a wall, so points absent from the file
			// stay locked.
			foreach(GridPointData gridP in Grids)
			{
				gridP.IsOwnedByPlayer = false;
				gridP.IsWall = false;
				gridP.IsLocked = true;
			}
			//Sorting out gridpointdata state before loading any machineries!
			//Loading Procedure of items from save file!
			foreach(object tempO in t)
			{
				if(tempO is GameDataState)
				{
					try
					{
						GameDataState dataState = (GameDataState)tempO;
						GameDataManager.instance.LoadGameDataState(dataState);
					}
					catch(Exception e)
					{
						WriteExceptionData(e,"Load: 0001");
					}
				}

				if(tempO is GridState)
				{
					try
					{
						GridState gridState = (GridState)tempO;

						// An index outside the map throws. That is caught and logged as Load:
						// 0002.
						GridPointData GP = GameMapManager_2d.instance.AllGridPointDataIndexed[gridState.XIndex][gridState.YIndex];

						GP.LoadState(gridState);

					}
					catch(Exception e)
					{
						WriteExceptionData(e,"Load: 0002");
					}
				}
				else if (tempO is PlaceableEntityState) 
				{
					try
					{
						PlaceableEntityState entityState = (PlaceableEntityState)tempO;
						Placeable.LoadPlaceable(entityState);

					}
					catch(Exception e)
					{
						WriteExceptionData(e,"Load: 0003");
					}
				}
				else if (tempO is ItemDataState) 
				{
					try
					{
						ItemDataState	itemDatastate = (ItemDataState)tempO;
						ItemData.LoadState(itemDatastate);

					}
					catch(Exception e)
					{
						WriteExceptionData(e,"Load: 0004");
					}
				}
				else if (tempO is MachineryState) 
				{
					try
					{
						MachineryState machineryState = (MachineryState)tempO;
						// Returns null when no machine sits at the saved position. The call that
						// follows then throws, and the error is logged as Load: 0005.
						Machinery mac = getMachineryOfState(machineryState);
						mac.LoadState(machineryState);
					}
					catch(Exception e)
					{
						WriteExceptionData(e,"Load: 0005");
					}
				}
				else if (tempO is LoansState) 
				{
					try
					{
						LoansState loanState = (LoansState)tempO;
						LoanManager.instance.LoadState(loanState);
					}
					catch(Exception e)
					{
						WriteExceptionData(e,"Load: 0006");
					}
				}
				else if (tempO is ObjectiveState) 
				{
					try
					{
						ObjectiveState objectiveState = (ObjectiveState)tempO;
						ObjectivesManager.instance.LoadState(objectiveState);
					}
					catch(Exception e)
					{
						WriteExceptionData(e,"Load: 0007");
					}
				}
			}
			// Refreshes the map and the world UI once, after every state has been applied.
			GameMapManager_2d.instance.UpdateMapWallsAndSprites();
			WorldUIManager.instance.UpdateButtonActiveState(GameDataManager.instance.CurrentUnlockedBlocks.ToArray());

			AudioListener.volume = 1f;
			GameDataManager.instance.NormalSpeedGame();
		}
	}
	//Loading from saved path or new game
	public void Load(string loadFilePath,int ResearchPoints)
	{
		// These fields are static, so they keep their values across the scene load. The "Game"
		// scene's instance reads them in DelayedStart.
		LoadFile = loadFilePath;
		StartingResearchPoint = ResearchPoints;
		SceneManager.LoadScene("Game");
	}
	public IEnumerator CaptureScreen(string pathScreenShot)
	{
		// Waits one frame before swapping to the screenshot camera, then captures at the end of
		// the next frame before switching back.
		yield return null;
		MainCamera.enabled = false;
		ScreenShotCamera.enabled = true;
		yield return new WaitForEndOfFrame();
		Application.CaptureScreenshot(pathScreenShot);

		MainCamera.enabled = true;
		ScreenShotCamera.enabled = false;

	}
	//Used when game is still running and user confirms Overwrite on Save Menu
	public GameDataState getGameSaveInfo(string saveFile)
	{
		GameDataState gameInfo = null;
		string saveFilePath = Path.Combine(getSaveFolderPath(),saveFile);

		if(File.Exists(saveFilePath))
		{
			BinaryFormatter Bf = new BinaryFormatter();
			Bf.Binder = new SaveFileBinder();
			using FileStream File = System.IO.File.Open(saveFilePath,FileMode.Open);
			ArrayList ArrayL = (ArrayList)Bf.Deserialize(File);
			File.Close();
			// Relies on Save adding the game data state first.
			gameInfo = (GameDataState)ArrayL[0];
		}

		return gameInfo;
		//if null then new game load confirmation from loadmenu
	}
	string getSaveFolderPath()
	{
		// Resolves to Documents/My Games/<game folder>. The folder is created if it is missing on
		// any call.
		string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),"My Games");
		folder = Path.Combine(folder,"Factory Engineer");
		if(!Directory.Exists(folder))
		{
			Directory.CreateDirectory(folder);
		}
		return folder ;

	}
	//Returns a list of all saved files with the extension .fes
	public string[] GetSavedFilesNames()
	{
		// Returns full paths, newest first by last write time.
		string[] FileOrdered = System.IO.Directory.GetFiles(getSaveFolderPath(),"*.fes").OrderByDescending( f => new FileInfo(f).LastWriteTime).ToArray();
		return FileOrdered;
	}

	public Machinery getMachineryOfState(MachineryState s)
	{
		Machinery[] Machines = FindObjectsOfType<Machinery>();

		for(int i = 0;i < Machines.Length;i++)
		{
			// Takes the first Machinery whose Placeable matches both X and Y. Each Machinery is
			// expected to have a Placeable.
			if(Machines[i].GetComponent<Placeable>().PositionInGrid.X==s.PositionInGrid.X)
			{
				
				if(Machines[i].GetComponent<Placeable>().PositionInGrid.Y==s.PositionInGrid.Y)
				{
					return Machines[i];
				}
			}
		}
		return null;
	}
	//If a file with fileName exist return true
	public bool isOverwriteSaveFile(string fileName)
	{
		// For example "Slot1" becomes <save folder>/Slot1.fes. It is compared as an exact string
		// with each listed full path.
		string saveFilePath = Path.Combine(getSaveFolderPath(),fileName+".fes");
		string[] savedFiles = GetSavedFilesNames();
		foreach(string s in savedFiles)
		{
			if(s==saveFilePath)
				return true;
		}
		return false;

	}

	public void DeleteSaveFile(string filePath)
	{
		// filePath is already a full path, so Path.Combine returns it as given. For example
		// ".../Auto_Save_1.fes" becomes ".../Auto_Save_1.png". File.Delete does not throw when a
		// file is missing.
		string fileScreenShotPath = Path.Combine(getSaveFolderPath(),filePath.Substring(0,filePath.LastIndexOf('.'))+".png");
		System.IO.File.Delete(filePath);
		System.IO.File.Delete(fileScreenShotPath);
	}

	void WriteExceptionData(Exception ex,string code)
	{
		
		string path = Path.Combine(getSaveFolderPath(),"SaveError.txt");
		string SaveErrorCode = "Error Code: "+code;
		string message = "Message: "+ex.Message;
		string source = "Source: "+ex.Source;
		string Stack = "Stack: "+ex.StackTrace;
		
		// Appends one block to SaveError.txt for each error: a timestamp, the code, the message,
		// the source, the stack and a blank line.
		FileStream DeviceLogStream = new FileStream(path, FileMode.Append);
		StreamWriter DeviceLogWriter = new StreamWriter(DeviceLogStream);
		DeviceLogWriter.WriteLine(DateTime.Now.ToString());
		DeviceLogWriter.WriteLine(SaveErrorCode);
		DeviceLogWriter.WriteLine(message);
		DeviceLogWriter.WriteLine(source);
		DeviceLogWriter.WriteLine(Stack);
		DeviceLogWriter.WriteLine(string.Empty);
		DeviceLogWriter.Close();
		
		DeviceLogStream.Close();
	}
}
//Lets a save file name only the types a save holds: the game's own state classes, and the core
//collections and values they are made of
class SaveFileBinder : System.Runtime.Serialization.SerializationBinder
{
	/// <summary>
	/// ArrayList, List, Dictionary and KeyValuePair are allowed, plus the generic equality comparer
	/// that a serialized Dictionary carries with it.
	/// </summary>
	static readonly Type[] CoreTypes = { typeof(ArrayList), typeof(List<>), typeof(Dictionary<,>), typeof(KeyValuePair<,>), typeof(EqualityComparer<int>).Assembly.GetType("System.Collections.Generic.GenericEqualityComparer`1") };

	public override Type BindToType(string assemblyName, string typeName)
	{
		// Passing true makes an unresolvable type name throw instead of returning null.
		Type type = Type.GetType(typeName + ", " + assemblyName, true);
		if(!IsSaveType(type))
		{
			throw new System.Runtime.Serialization.SerializationException("Not a save type: " + typeName);
		}
		return type;
	}

	static bool IsSaveType(Type type)
	{
		// An array is allowed when its element type is allowed.
		if(type.IsArray)
			return IsSaveType(type.GetElementType());
		if(type.IsGenericType)
			return CoreTypes.Contains(type.GetGenericTypeDefinition()) && type.GetGenericArguments().All(IsSaveType);
		// Any type from the assembly that declares SaveManager is accepted. Types such as decimal
		// or DateTime are not primitive and so are rejected.
		return type.IsPrimitive || type == typeof(string) || CoreTypes.Contains(type) || type.Assembly == typeof(SaveManager).Assembly;
	}
}
