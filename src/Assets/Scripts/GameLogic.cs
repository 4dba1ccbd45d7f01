/*
 * Runs one puzzle level: Start loads player data through IO, fills the task and header texts from
 * the level index and language, shuffles six tiles among their starting positions and sets their
 * draw order, then may show an ad. Update resizes the task text, hides the task panel on Escape or
 * after a timeout, and switches the theme's AudioSource with the audio setting. When MainTheme is
 * null, Update instead runs the wizard animation that moves every tile to its place, or checks
 * once whether the puzzle is solved. LayersSort turns the Layers list into sprite sorting orders
 * and is called from Start, from the wizard and by outside callers.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Advertisements;

public class GameLogic : MonoBehaviour 
{
	public Sprite	lvl_gamefield;
	public Sprite	lvl_tile1;
	public Sprite	lvl_tile2;
	public Sprite	lvl_tile3;
	public Sprite	lvl_tile4;
	public Sprite	lvl_tile5;
	public Sprite	lvl_tile6;
	public GameObject 	GameField;
	public Text 		Task;
	public Text 		Header;
	public Text 		TaskHeader;
	public bool 		Help = true;
	public Toggle		btnTask;
	public Button		btnWizard;
	public Button		btnRefresh;
	public Toggle		btnOptions;
	public Button		btnMenu;
	public Image		Logo_En;
	public Image		Logo_Fr;
	public Image		Logo_Sp;
	public Image		Logo_Ru;
	public bool			Builded = false;
	
	string				strTask;
	string				strHeader;
	string				strTaskHeader;
	string				strAppName;
	
	/// <summary>
	/// Filled in Start with the six tiles' starting positions, then shuffled and written back, so
	/// the tiles trade starting spots among themselves.
	/// </summary>
	public List<Vector2> 	Items = new List<Vector2>();	// Все позиции для плиток
	/// <summary>
	/// Target slots in two rows of three, each 1.384532 square, so a centre is the corner plus
	/// 0.692266: slot 0 is centred at about (-1.416, 0.3) and slot 3 at about (-1.416, -1.114).
	/// Tile i is solved only when it sits exactly on the centre of slot i.
	/// </summary>
	public List<Rect> 		Places = new List<Rect>();		// Все места на игровом поле
	public List<GameObject> Tiles = new List<GameObject>();	// Все игровые тайлы
	List<Tile> 				ScriptTiles = new List<Tile>();
	/// <summary>
	/// Tile numbers from back to front; each number n names the GameObject "tile"+n, and the entry
	/// at index 5 is drawn on top.
	/// </summary>
	public List<int> 		Layers = new List<int>();	// Порядок слоёв для сортировки
	public bool 			ShowTask
	{
		get
		{
			return bTask;
		}
		set
		{
			bTask = value;
		}
	}
	/// <summary>
	/// While true the task panel is shown and Update counts TaskTimer down toward hiding it.
	/// </summary>
	bool 			bTask = true;
	bool 			Wizard;
	/// <summary>
	/// PauseTimer is the wait after the wizard brings all tiles home, and TileTimer is the gap
	/// between finishing each tile during the wizard.
	/// </summary>
	float 			PauseTimer = 2f;
	float 			TaskTimer = 12f;
	float 			TileTimer = 0.3f;

	IO 				Data;
	public Text 	IOsystem;
	public Text 	IsAudio;
	public Text 	TWizard;
	public Text 	Function;
	public Text 	Correct;
	public Text 	Wrong;
	public Text 	PlacedRotated;
	public IO 		PlayerData
	{
		get
		{
			return Data;
		}
	}

	AudioSource 	MainTheme;

	SpriteRenderer 	GameFieldSprite;
	GameObject 		Tile;
	/// <summary>
	/// Index of the next tile the wizard finishes. It is -1 between wizard runs, and 0 on the first
	/// run because int fields start at zero.
	/// </summary>
	int 			iTileCounter;

	void Start()
	{

		Data = GetComponent<IO>();

		try
		{
			MainTheme = GetComponent<AudioSource>();
		}
		catch(UnityException)
		{
			MainTheme = null;
		}
		
		// Must run before any read of Data.Lang or Data.LvlRun below, since both are used to
		// choose texts, the task panel state and ads.
		Data.LoadData(btnOptions, Application.loadedLevel);
		// A scene without a Task text gets only the app name in the header; tiles, shuffling and
		// ads are all skipped.
		if (Task != null)
		{
			if (Data.Lang == "Ru")
			{
				switch (Application.loadedLevel)
				{
				case 1:
					strTask = "Найди на маленьких карточках защитный колпачок для каждой из шести флэшек.";
					strHeader = "Флеш-карта";
					break;
				case 2:
					strTask = "Найди на маленьких карточках обратную сторону каждого монитора с прикрепленными смайликами.";
					strHeader = "Монитор";
					break;
				case 3:
					strTask = "Найди принтеры, на которых были распечатаны эти фигуры.";
					strHeader = "Принтер";
					break;
				case 4:
					strTask = "Какой из шести больших смайликов отсутствует на каждой маленькой карточке?";
					strHeader = "Джойстик";
					break;
				case 5:
					strTask = "Найди маленькую карточку с таким же набором символов.";
					strHeader = "Компьютер";
					break;
				case 6:
					strTask = "Подбери недостающие устройства для каждого персонального компьютера на маленькой карточке.";
					strHeader = "Системный блок";
					break;
				case 7:
					strTask = "Найди на маленьких карточках такие же пары компьютерных мышек.";
					strHeader = "Мышь";
					break;
				case 8:
					strTask = "Найди маленькие карточки, с которых были удалены эти ярлыки.";
					strHeader = "Ноутбук";
					break;
				case 9:
					strTask = "С помощью каких инструментов нарисованы картинки на каждой маленькой карточке?";
					strHeader = "Графический планшет";
					break;
				case 10:
					strTask = "Подбери маленькую карточку с тем же количеством предметов так, чтобы число дисков в сумме равнялось числу коробочек.";
					strHeader = "Колонки";
					break;
				case 11:
					strTask = "Какую палитру использовали для раскрашивания каждого рисунка на маленькой карточке?";
					strHeader = "Сканер";
					break;
				case 12:
					strTask = "Из каких частей клавиатуры на маленьких карточках выпали эти клавиши?";
					strHeader = "Компакт диск и клавиатура";
					break;
				}
				strTaskHeader = "Задание";
				strAppName = "Привет, компьютер!";
			}
			// English is used for every language code other than Ru, Fr and Sp.
			if (Data.Lang != "Ru" && Data.Lang != "Fr" && Data.Lang != "Sp")
			{
				switch (Application.loadedLevel)
				{
				case 1:
					strTask = "On the small cards, find the cover for each of the six flash cards.";
					strHeader = "Flash Drive";
					break;
				case 2:
					strTask = "Match front and back of each of the six monitors. Pay attention to the smiley faces' positions.";
					strHeader = "Monitor";
					break;
				case 3:
					strTask = "Match the printers and the pictures printed on each of the six printers.";
					strHeader = "Printer";
					break;
				case 4:
					strTask = "Find the smiley face missing on each of the six small cards.";
					strHeader = "Joystick";
					break;
				case 5:
					strTask = "Find the matching cards with the same set of symbols.";
					strHeader = "PC";
					break;
				case 6:
					strTask = "Find the missing device for each small card.";
					strHeader = "Desktop";
					break;
				case 7:
					strTask = "Find the matching pairs of computer mice.";
					strHeader = "Mouse";
					break;
				case 8:
					strTask = "Which symbol is missing on each of the six small cards?";
					strHeader = "Notebook";
					break;
				case 9:
					strTask = "Which tools were used for painting each of the six pictures?";
					strHeader = "Drawing board";
					break;
				case 10:
					strTask = "Match cards with the same number of objects in such a way that the number of CDs and the number of boxes will be the same for each set.";
					strHeader = "Speakers";
					break;
				case 11:
					strTask = "Which color set was used to paint each picture?";
					strHeader = "Scanner";
					break;
				case 12:
					strTask = "Where does each missing key belongs?";
					strHeader = "Keyboard";
					break;
				}
				strTaskHeader = "Assignment";
				strAppName = "Hello, Computer!";
				// In English, levels 8 and 9 also replace the game field sprite with
				// lvl_gamefield.
				if (Application.loadedLevel == 8 || Application.loadedLevel == 9)
				{
					GameFieldSprite = GameField.GetComponent<SpriteRenderer>();
					GameFieldSprite.sprite = lvl_gamefield;
				}
			}
			Task.text = strTask;
			Header.text = strAppName;
			TaskHeader.text = strTaskHeader;
			Places.Clear();
			Places.Add(new Rect(-2.108266f, -0.392266f, 1.384532f, 1.384532f));
			Places.Add(new Rect(-0.702266f, -0.392266f, 1.384532f, 1.384532f));
			Places.Add(new Rect(0.703734f, -0.392266f, 1.384532f, 1.384532f));
			Places.Add(new Rect(-2.108266f, -1.806266f, 1.384532f, 1.384532f));
			Places.Add(new Rect(-0.702266f, -1.806266f, 1.384532f, 1.384532f));
			Places.Add(new Rect(0.703734f, -1.806266f, 1.384532f, 1.384532f));
			Items.Clear();
			// Requires at least six entries in Tiles, each with a Tile component and two children.
			// Child 0's renderer is shown and child 1's is hidden. Each tile's place + 1 becomes
			// its entry in Layers.
			for (int i = 0; i <= 5; i++)
			{
				ScriptTiles.Add(Tiles[i].GetComponent<Tile>());
				Tiles[i].gameObject.transform.GetChild(0).gameObject.GetComponent<Renderer>().enabled = true;
				Tiles[i].gameObject.transform.GetChild(1).gameObject.GetComponent<Renderer>().enabled = false;
				Items.Add(Tiles[i].transform.position);
				Layers.Add(ScriptTiles[i].place + 1);
			}
			// The positions are shuffled and then reassigned in index order. Tile i keeps its own
			// identity but starts wherever another tile started.
			MakeMixList < Vector2 > (Items);
			for (int i = 0; i <= 5; i++)
			{
				Tiles[i].transform.position = Items[i];
			}
			// Passing -1 applies the current Layers order without raising any tile.
			LayersSort(-1);
			for (int i = 0; i <= Tiles.Count - 1; i++)
				Tiles[i].SetActive(true);
			// On the first run of a level (LvlRun 0) the task panel opens and the menu, refresh,
			// wizard and options buttons are hidden. On later runs it is the other way round.
			if (Data.LvlRun == 0)
			{
				bTask = true;
				btnTask.isOn = bTask;
				btnMenu.gameObject.SetActive(!bTask);
				btnRefresh.gameObject.SetActive(!bTask);
				btnWizard.gameObject.SetActive(!bTask);
				btnOptions.gameObject.SetActive(!bTask);
			}
			else
			{
				bTask = false;
				btnTask.isOn = bTask;
				btnMenu.gameObject.SetActive(!bTask);
				btnRefresh.gameObject.SetActive(!bTask);
				btnWizard.gameObject.SetActive(!bTask);
				btnOptions.gameObject.SetActive(!bTask);
			}
			
			Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID", false);

			if (Data.LvlRun != 0)
			{
				// Random.Range with int bounds excludes the maximum, so each repeat run adds 0, 1
				// or 2. An ad is shown only once the total reaches AdsLimit, and only outside
				// level 0.
				Data.AdsTimer = Data.AdsTimer + UnityEngine.Random.Range(0, 3);
				if(Data.AdsTimer >= Data.AdsLimit)
				{
					Data.AdsTimer = 0;
					if (Application.loadedLevel != 0)
						if (Advertisement.isReady())
							Advertisement.Show();
				}
			}
		}
		else
		{
			if (Data.Lang == "Ru")
			{
				strAppName = "Привет, компьютер!";
			} 
			if (Data.Lang != "Ru" && Data.Lang != "Fr" && Data.Lang != "Sp")
			{
				strAppName = "Hello, Computer!";
			}
			Header.text = strAppName;
		}
	}

	/// <summary>
	/// Shuffles the list in place. Each item gets a distinct random key in 0..19999, with clashes
	/// redrawn, and the SortedList then returns the items in key order. For example, keys 812, 45
	/// and 3007 give the order second, first, third. The list must hold fewer than 20000 items, or
	/// no free key can be drawn.
	/// </summary>
	public static void MakeMixList<T>(IList<T> sourceList)
	{
		SortedList<int, T> sl = new SortedList<int, T>();
		foreach(var item in sourceList)
		{
			int key = UnityEngine.Random.Range(0, 20000);
			while (sl.ContainsKey(key))
				key = UnityEngine.Random.Range(0, 20000);
			sl.Add(key, item);
		}
		sourceList.Clear();
		for (int i = 0; i <= sl.Count - 1; i++)
			sourceList.Add(sl.Values[i]);
	}

	void Update()
	{
		// Debug labels are filled only when all five are assigned, and they read ScriptTiles[0] to
		// ScriptTiles[5], which Start fills.
		if (IOsystem != null && IsAudio != null && TWizard != null && Correct != null && Wrong != null) {
			IOsystem.text = "IOsystem:  " + Data.enabled;
			IsAudio.text = "IsAudio:  " + Data.isAudio;
			TWizard.text = "Tiles:  " + ScriptTiles.Count + "; " + ScriptTiles[0].placed
			+ "; " + ScriptTiles[1].placed + "; " + ScriptTiles[2].placed + "; "
				+ ScriptTiles[3].placed + "; " + ScriptTiles[4].placed + "; " + ScriptTiles[5].placed;
			Correct.text = "Correct:  " + Data.SoundCorrect.name;
			Wrong.text = "Wrong:  " + Data.SoundWrong.name;
		}
			
		if (Task != null)
		{
			// The font size follows the screen width: 640 or less gives 16, 1300 or more gives 30,
			// and for example 1024 gives 24.
			if (Screen.width <= 640)
				Task.fontSize = 16;
			else
				if (Screen.width >= 1300)
					Task.fontSize = 30;
				else
					Task.fontSize = 24;
			}
			
			if (btnTask != null && Input.GetKey("escape"))
			{
				bTask = false;
				btnTask.isOn = false;
			}

			// While the task is shown, TaskTimer runs from 12 s to zero and then hides the panel.
			// The timer is never reset, so later openings close at once.
			if (bTask && btnTask != null)
			{
				if (TaskTimer <= 0)
				{
					bTask = !bTask;
					btnTask.isOn = bTask;
				}
				else
				{
					TaskTimer -= Time.deltaTime;
					btnTask.isOn = bTask;
				}
			}
			
			if (MainTheme != null)
			{
				if (Data.GetAudio() == true)
				{
					MainTheme.enabled = true;
				}
				else
				{
					MainTheme.enabled = false;
				}
			}
			else
			{
				// Reached only when Start found no AudioSource. The wizard is switched on through
				// SetWizard and moves each tile toward its slot centre at 2 units per second.
				if (Wizard)
				{
					for (int i = 0; i <= 5; i++)
						Tiles[i].transform.position = Vector2.MoveTowards(Tiles[i].transform.position,
					                                                          new Vector2(Places[i].center.x, Places[i].center.y),
					                                                          2 * Time.deltaTime);
				
					// MoveTowards ends exactly on the target, so this nested test passes once all
					// six tiles have arrived.
					if (Tiles[0].transform.position == new Vector3(Places[0].center.x, Places[0].center.y, 0))
						if (Tiles[1].transform.position == new Vector3(Places[1].center.x, Places[1].center.y, 0))
							if (Tiles[2].transform.position == new Vector3(Places[2].center.x, Places[2].center.y, 0))
								if (Tiles[3].transform.position == new Vector3(Places[3].center.x, Places[3].center.y, 0))
									if (Tiles[4].transform.position == new Vector3(Places[4].center.x, Places[4].center.y, 0))
										if (Tiles[5].transform.position == new Vector3(Places[5].center.x, Places[5].center.y, 0))
										{
					                      
											// After the 2 s pause, one tile is finished each time
											// the 0.3 s TileTimer runs out. That gives about 2.3 s
											// for the first tile and about 3.8 s for the sixth
											// after arrival, with frame time adding a little.
											if (PauseTimer <= 0)
											{
												if (iTileCounter == -1)
													iTileCounter = 0;
												if (TileTimer <= 0)
												{
												      ScriptTiles[iTileCounter].placed = true;
												      LayersSort(-1);
												    
												      // A tile that is already rotated is locked against
												      // rotation. Any other tile is made rotatable and
												      // then told Rotate(false).
												      if (ScriptTiles[iTileCounter].rotated == true)
													      ScriptTiles[iTileCounter].canrotate = false;
												      else
												      {
													      ScriptTiles[iTileCounter].canrotate = true;
													      ScriptTiles[iTileCounter].Rotate(false);
												      }
				      
												      iTileCounter++;
												
												      // After the sixth tile the wizard resets its counter
												      // and pause and stops. The next frame then goes to
												      // the solved check.
												      if (iTileCounter == 6)
												      {
													      PauseTimer = 2;
													      iTileCounter = -1;
													      Wizard = false;
												      }
				      
												      TileTimer = 0.3f;
												}
												else
												      TileTimer -= Time.deltaTime;
											}
											else
												PauseTimer -= Time.deltaTime;
										}
				}
				else
				{
					// Builded makes this check run at most once per level, and only after every
					// tile reports both rotated and placed.
					if (!Builded)
					{
						if (ScriptTiles[0].rotated && 
							ScriptTiles[0].placed && 
							ScriptTiles[1].rotated && 
							ScriptTiles[1].placed && 
							ScriptTiles[2].rotated && 
							ScriptTiles[2].placed && 
							ScriptTiles[3].rotated && 
							ScriptTiles[3].placed && 
							ScriptTiles[4].rotated && 
							ScriptTiles[4].placed && 
							ScriptTiles[5].rotated && 
							ScriptTiles[5].placed)
						{
							if (PlacedRotated != null)
								PlacedRotated.text = "Placed & Rotated:  Rotated - True";
							// Each tile must also sit exactly on its own slot centre. If all six
							// do, the header shows the level name and sound 1 plays; if any tile
							// is off, sound 7 plays instead. Both outcomes set Builded.
							if (Tiles[0].transform.position == new Vector3(Places[0].center.x, Places[0].center.y, 0))
								if (Tiles[1].transform.position == new Vector3(Places[1].center.x, Places[1].center.y, 0))
									if (Tiles[2].transform.position == new Vector3(Places[2].center.x, Places[2].center.y, 0))
										if (Tiles[3].transform.position == new Vector3(Places[3].center.x, Places[3].center.y, 0))
											if (Tiles[4].transform.position == new Vector3(Places[4].center.x, Places[4].center.y, 0))
												if (Tiles[5].transform.position == new Vector3(Places[5].center.x, Places[5].center.y, 0))
											{
												for (int i = 0; i <= 5; i++)
												      ScriptTiles[i].placed = true;
				
												Header.text = strHeader;
												Data.PlaySound(1);
												Builded = true;
												if (Function != null)
													Function.text = "Function:  PlaySound(1)";
											}
											else
											{
												Data.PlaySound(7);
												Builded = true;
												if (Function != null)
													Function.text = "Function:  PlaySound(7)";
											}
											else
											{
												Data.PlaySound(7);
												Builded = true;
												if (Function != null)
													Function.text = "Function:  PlaySound(7)";
											}
											else
											{
												Data.PlaySound(7);
												Builded = true;
												if (Function != null)
													Function.text = "Function:  PlaySound(7)";
											}
											else
											{
												Data.PlaySound(7);
												Builded = true;
												if (Function != null)
													Function.text = "Function:  PlaySound(7)";
											}
											else
											{
												Data.PlaySound(7);
												Builded = true;
												if (Function != null)
													Function.text = "Function:  PlaySound(7)";
											}
											else
											{
												Data.PlaySound(7);
												Builded = true;
												if (Function != null)
													Function.text = "Function:  PlaySound(7)";
											}
						}
						else
							if (PlacedRotated != null)
								PlacedRotated.text = "Placed & Rotated: Rotated - False";
					}
				}
			}
		}
	
		/// <summary>
		/// Pass -1 to reapply the order as it is. Any other value must be a number already in
		/// Layers. That entry is swapped with the last one, so the tile moves to the top and the
		/// previous top tile takes its old position: Layers 1,2,3,4,5,6 with Tile 2 becomes
		/// 1,6,3,4,5,2.
		/// </summary>
		public void LayersSort(int Tile)
		{
			string TileName;
			int LayerTemp;
			int LayerTile;
			int Last;
		
			if (Tile != -1)
			{
				Last = Layers[5];
				LayerTile = Layers[Layers.IndexOf(Tile)];
				if (Last != LayerTile)
				{
					LayerTemp = Layers.IndexOf(Tile);
					Layers[5] = LayerTile;
					Layers[LayerTemp] = Last;
				}
			}
		
			for (int i = 0; i <= Layers.Count - 1; i++)
			{
				// Finds the tile GameObject whose name matches this layer entry.
				TileName = "tile" + Layers[i];
				GameObject go = Tiles.Find(
				delegate(GameObject x)
				{
					return x.transform.name == TileName;
				});
				Tile script = go.gameObject.GetComponent<Tile>();
				if (script != null)
				{
					// Position i in Layers gives the tile's two face renderers order (i+1)*2+1 and
					// the grandchild under child 0 order (i+1)*2. So index 0 uses 3 and 2 and
					// index 5 uses 13 and 12, and no two tiles share a value.
					go.transform.GetChild(0).gameObject.GetComponent<Renderer>().sortingOrder = (i + 1) * 2 + 1;
					go.transform.GetChild(1).gameObject.GetComponent<Renderer>().sortingOrder = (i + 1) * 2 + 1;
					go.transform.GetChild(0).transform.GetChild(0).gameObject.GetComponent<Renderer>().sortingOrder = (i + 1) * 2;
				}
			}
		}

		/// <summary>
		/// Called from GameMenu's wizard button. Update then animates the tiles only while
		/// MainTheme is null.
		/// </summary>
		public void SetWizard(bool Wiz)
		{
			Wizard = Wiz;
		}
	}
