using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Each test plays the game from its menu with the commands a player types, through the start's own scenes and the
// engine stand-in's frames, from an empty saved store. The stand-in is static, so the tests run one at a time.
public class GameTests : IDisposable
{
	/// <summary>
	/// The buttons a level hides while its task shows.
	/// </summary>
	static readonly string[] Buttons = { "btnMenu", "btnRefresh", "btnWizard", "btnOptions" };
	readonly StringWriter output = new StringWriter();

	public GameTests()
	{
		// A new file per test gives an empty saved store; Dispose deletes it.
		PlayerPrefs.path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");
		// A fixed seed makes the card shuffle repeat from run to run.
		UnityEngine.Random.InitState(1);
		// The game's texts are checked in English; one test switches to Russian.
		CultureInfo.CurrentUICulture = new CultureInfo("en-US");
		// The sounds and the ad are checked as printed lines, so the console is captured.
		Console.SetOut(output);
		Program.Begin();
	}

	public void Dispose() => File.Delete(PlayerPrefs.path);

	static void Run(params string[] commands)
	{
		foreach (string command in commands)
			Program.Command(command);
	}

	static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();
	static string Text(string name) => Find<Text>(name).text;
	static bool Shows(string name) => GameObject.Find(name) != null;
	static bool TaskShows => Find<Toggle>("btnTask").isOn;
	static Vector3 Place(int place) => Find<GameLogic>("Main Camera").Places[place].center;
	/// <summary>
	/// Invariant formatting writes the dot that the drag command parses.
	/// </summary>
	static string DragTo(int card, int place) => FormattableString.Invariant($"drag tile{card} {Place(place).x} {Place(place).y}");
	static bool BackShows(Tile tile) =>
		tile.transform.GetChild(1).GetComponent<Renderer>().enabled && !tile.transform.GetChild(0).GetComponent<Renderer>().enabled;

	string Heard()
	{
		string heard = output.ToString();
		// Clearing means each check sees only what was printed since the last one.
		output.GetStringBuilder().Clear();
		return heard;
	}

	[Fact]
	public void MenuShowsTheGamesNameInTheMachinesLanguage()
	{
		Assert.Equal("Hello, Computer!", Text("Header"));
		CultureInfo.CurrentUICulture = new CultureInfo("ru-RU");
		Program.Begin();
		Assert.Equal("Привет, компьютер!", Text("Header"));
	}

	[Fact]
	public void LevelButtonOpensTheLevelWithItsTaskOnTheFirstRunAndItsButtonsLater()
	{
		UnityEngine.Random.InitState(581); // the shuffle draws one key twice
		Run("level 1");
		Assert.Equal(1, Application.loadedLevel);
		Assert.Equal("On the small cards, find the cover for each of the six flash cards.", Text("Task"));
		Assert.Equal("Assignment", Text("TaskHeader"));
		Assert.Equal("Hello, Computer!", Text("Header"));
		Assert.True(TaskShows);
		Assert.All(Buttons, b => Assert.False(Shows(b)));
		Run("menu");
		// The menu button is hidden while the task shows, so the level stays open.
		Assert.Equal(1, Application.loadedLevel);
		Run("escape", "menu", "level 1");
		Assert.False(TaskShows);
		Assert.All(Buttons, b => Assert.True(Shows(b)));
	}

	[Fact]
	public void TaskHidesAfterTwelveSecondsOrOnEscapeAndItsToggleLocksTheCardsAndButtons()
	{
		// Each command adds half a second, so this is about twelve seconds in.
		Run("level 1", "wait 11");
		Assert.True(TaskShows);
		Run("wait 1");
		Assert.False(TaskShows);
		Run("menu", "level 2", "escape");
		Assert.False(TaskShows);
		// While the task shows, a tapped card does not turn.
		Run("task", "tap tile1");
		Assert.True(TaskShows);
		Assert.False(Find<Tile>("tile1").rotated);
		Assert.All(Buttons, b => Assert.False(Shows(b)));
		Run("task", "tap tile1");
		Assert.True(Find<Tile>("tile1").rotated);
		Assert.All(Buttons, b => Assert.True(Shows(b)));
	}

	[Fact]
	public void DraggedCardSnapsToAPlaceOrStaysWhereItIsDroppedOutsideTheField()
	{
		Run("level 1", "escape");
		Run(DragTo(1, 3));
		Tile tile = Find<Tile>("tile1");
		Assert.Equal(Place(3), tile.transform.position);
		Assert.True(tile.placed);
		Assert.Contains("sound: SoundCardPress", Heard());
		Run("drag tile1 5 -3");
		Assert.False(tile.placed);
		Assert.Equal(5, tile.transform.position.x, 2);
		Assert.Equal(-3, tile.transform.position.y, 2);
	}

	[Fact]
	public void TappedCardFlipsToItsBackAndAgainToItsFront()
	{
		Run("level 1", "escape", "tap tile1");
		Tile tile = Find<Tile>("tile1");
		Assert.True(tile.rotated);
		Assert.True(BackShows(tile));
		Assert.Contains("sound: SoundRotate", Heard());
		Run("tap tile1");
		Assert.False(tile.rotated);
		Assert.False(BackShows(tile));
	}

	[Fact]
	public void EachCardOnItsOwnPlaceSolvesTheLevelAndAnyOtherArrangementIsWrong()
	{
		Run("level 1", "escape");
		for (int i = 1; i <= 6; i++)
			Run(DragTo(i, i - 1), "tap tile" + i);
		Assert.DoesNotContain("sound: SoundCorrect", Heard());
		// The result is announced only after a further wait.
		Run("wait 1");
		Assert.Equal("Flash Drive", Text("Header"));
		Assert.Contains("sound: SoundCorrect", Heard());
		Run("drag tile1 5 -3");
		// Cards 1 and 2 swap places, so the arrangement is wrong.
		Run(DragTo(2, 0), DragTo(1, 1), "wait 1");
		Assert.Contains("sound: SoundWrong", Heard());
	}

	[Fact]
	public void WizardPlacesAndFlipsEveryCardAndSolvesTheLevel()
	{
		Run("level 1", "escape", "wizard", "wait 10");
		for (int i = 0; i < 6; i++)
		{
			Tile tile = Find<Tile>("tile" + (i + 1));
			Assert.Equal(Place(i), tile.transform.position);
			Assert.True(tile.placed && tile.rotated);
		}
		Assert.Equal("Flash Drive", Text("Header"));
		Assert.Contains("sound: SoundCorrect", Heard());
	}

	[Fact]
	public void RefreshReloadsTheLevelMenuGoesBackAndExitQuits()
	{
		Run("level 3", "escape", "tap tile1", "refresh");
		Assert.Equal(3, Application.loadedLevel);
		Assert.False(Find<Tile>("tile1").rotated);
		Run("menu");
		Assert.Equal(0, Application.loadedLevel);
		Run("exit");
		Assert.Contains("sound: SoundExit", Heard());
		// The next Begin clears this flag.
		Assert.True(Engine.quit);
	}

	[Fact]
	public void SoundToggleSilencesTheGameAndIsRestoredOnTheNextStart()
	{
		Run("sound");
		Assert.False(Find<AudioSource>("Main Camera").enabled);
		Run("level 1", "escape", "tap tile1");
		Assert.DoesNotContain("sound:", Heard());
		// A second Begin reads the same file, as a new start would.
		Program.Begin();
		Assert.True(Find<Toggle>("btnOptions").isOn);
		Assert.False(Find<AudioSource>("Main Camera").enabled);
	}

	[Fact]
	public void ALevelLeftOnceShowsItsTaskNoMoreAfterARestartUntilClear()
	{
		Run("level 1", "escape", "menu");
		Program.Begin();
		Run("level 1");
		Assert.False(TaskShows);
		Run("menu", "clear", "level 1");
		Assert.True(TaskShows);
	}

	[Fact]
	public void AnAdIsShownAfterEnoughLaterRunsAndTheCountStartsAgain()
	{
		Run("level 1", "escape");
		// The cap of 50 runs makes the test fail, not hang, if no ad appears; the full output is
		// searched, since Heard is not called here.
		for (int i = 0; i < 50 && !output.ToString().Contains("ad shown"); i++)
			Run("menu", "level 1");
		Assert.Contains("ad shown", Heard());
		Assert.Equal(0, Find<IO>("Main Camera").AdsTimer);
	}

	[Fact]
	public void WithHelpOnlyTheCardsOwnPlaceTakesItAndElsewhereItGoesBack()
	{
		Run("level 1", "escape");
		Tile tile = Find<Tile>("tile1");
		tile.help = true;
		Vector3 start = tile.transform.position;
		Run(DragTo(1, 1));
		Assert.Equal(start, tile.transform.position);
		Assert.False(tile.placed);
		Run(DragTo(1, 0));
		Assert.Equal(Place(0), tile.transform.position);
		Assert.True(tile.placed);
	}

	[Fact]
	public void UnknownOrMalformedCommandIsReportedAndSkipped()
	{
		// Clears the menu printout left by the constructor.
		Heard();
		Run("fly 3", "wait soon");
		Assert.Equal("unknown command: fly 3\nunknown command: wait soon\n", Heard());
	}
}
