/*
 * Persists settings and level progress in PlayerPrefs and plays sound effects chosen by index.
 * LoadData reads the audio flag into a toggle and into isAudio, writes defaults on first run,
 * picks a language code and reads one level's stored value. SaveData writes these back. PlaySound
 * maps an index to a clip and plays it at once, except indices 1 and 7, which Update plays after a
 * 0.6-second delay. isAudio is the inverse of the toggle: a toggle that is on means sound is off.
 */
using UnityEngine;
using UnityEngine.UI;

public class IO : MonoBehaviour 
{
    public int LvlRun;

    public bool isAudio = false;

    AudioClip Sound;
	
    string Language;
    public string Lang;
    
    public int AdsLimit = 5;
    public int AdsTimer = 0;

    /// <summary>
    /// -1 means no delayed clip is pending; 1 or 7 means Update is counting AudioDelay down.
    /// </summary>
    int AudioNumber = -1;
    float AudioDelay = 0.6f;

    public AudioClip SoundButton;
    public AudioClip SoundCorrect;
    public AudioClip SoundExit;
    public AudioClip SoundMagic;
    public AudioClip SoundMenu;
    public AudioClip SoundRotate;
    public AudioClip SoundWizard;
    public AudioClip SoundWrong;
    public AudioClip SoundCardPress;

    void Start()
    {
    }

    void Update()
    {
	    // If sound is off when the delay runs out, the clip is dropped, but the timer and
	    // AudioNumber are still reset.
	    if (AudioNumber == 1 || AudioNumber == 7)
	    {
		    if (AudioDelay <= 0)
		    {
			    if (GetAudio() == true)
				    AudioSource.PlayClipAtPoint(Sound, transform.position);
			    AudioDelay = 0.6f;
			    AudioNumber = -1;
		    }
		    else
			    AudioDelay -= Time.deltaTime;
	    }
    }

    string GetLanguage()
    {
	    string _Lang = string.Empty;
	    Language = Application.systemLanguage.ToString();

	    Debug.Log(Language);

	    // Any language other than Russian, French or Spanish gives "En" and Russian gives "Ru";
	    // French and Spanish leave _Lang at its initial value.
	    if (Language != "Russian" && Language != "French" && Language != "Spanish")
		    _Lang = "En";
	    else
		    if (Language == "Russian")
			    _Lang = "Ru";

	    return _Lang;
    }

    public void SaveData(Toggle Audio, int Level)
    {
	    int 	AudioInt;

	    if (Audio != null)
	    {
		    if (Audio.isOn)
		    {
			    AudioInt = 1;
			    isAudio = false;
		    }
		    else
		    {
			    AudioInt = 0;
			    isAudio = true;
		    }

	    }
	    else
	    {
		    // Without a toggle, the stored audio value is 0, which LoadData reads back as sound
		    // on.
		    AudioInt = 0;
		    isAudio = true;
	    }

	    PlayerPrefs.SetInt("AdsTimer", AdsTimer);
	    PlayerPrefs.SetString("Lang", Lang);
	    PlayerPrefs.SetInt("Audio", AudioInt);
	    // Level 0 marks nothing; Level 3, for example, sets key "Lvl3" to 1.
	    if (Level != 0)
		    PlayerPrefs.SetInt("Lvl" + Level, 1);
    }
    public void LoadData(Toggle Audio, int Level)
    {
	    int R;
	    if (Audio != null)
	    {
		    R = PlayerPrefs.GetInt("Audio");
		    if (R == 0)
		    {
			    Audio.isOn = false;
			    isAudio = true;
		    }
		    else
		    {
			    Audio.isOn = true;
			    isAudio = false;
		    }
	    }

	    // The key defaults to 1 when absent, so defaults are written once, until ClearData deletes
	    // it.
	    if (PlayerPrefs.GetInt("FirstRun", 1) == 1)
	    {
		    Lang = GetLanguage(); // первый запуск - определение языка
		    FirstRun();
	    }


	    string LangString = PlayerPrefs.GetString("Lang", string.Empty);

	    // Both branches leave Lang equal to the current system language code, so a stored value
	    // never overrides it.
	    if (LangString == GetLanguage()) // тот же язык, что и был
		    Lang = LangString;
	    else
		    Lang = GetLanguage();

		AdsTimer = PlayerPrefs.GetInt("AdsTimer", 1);

	    LvlRun = PlayerPrefs.GetInt("Lvl" + Level.ToString(), 0);
    }
    public bool GetAudio()
    {
	    return isAudio;
    }
    public void PlaySound(int Number)
    {
	    Sound = null;
	    // A Number outside 0–8 leaves Sound null.
	    AudioNumber = Number;
	    switch (Number)
	    {
	    case 0: Sound = SoundButton;
		    break;
	    case 1: Sound = SoundCorrect;
		    break;
	    case 2: Sound = SoundExit;
		    break;
	    case 3: Sound = SoundMagic;
		    break;
	    case 4: Sound = SoundMenu;
		    break;
	    case 5: Sound = SoundRotate;
		    break;
	    case 6: Sound = SoundWizard;
		    break;
	    case 7: Sound = SoundWrong;
		    break;
	    case 8: Sound = SoundCardPress;
		    break;

		    }
	    // A later call before the delay expires replaces Sound and AudioNumber, which cancels a
	    // pending 1 or 7 clip; AudioDelay keeps counting from where it was.
	    if (AudioNumber != 1 && AudioNumber != 7)
		    if (GetAudio() == true)
		    {
			    AudioSource.PlayClipAtPoint(Sound, transform.position);
			    AudioNumber = -1;
		    }
    }
    void FirstRun()
    {
	    PlayerPrefs.SetInt("FirstRun", 0);
	    PlayerPrefs.SetString("Lang", Lang);
	    // Audio 0 means sound on; the twelve level keys start at 0.
	    PlayerPrefs.SetInt("Audio", 0);
	    PlayerPrefs.SetInt("Lvl1", 0);
	    PlayerPrefs.SetInt("Lvl2", 0);
	    PlayerPrefs.SetInt("Lvl3", 0);
	    PlayerPrefs.SetInt("Lvl4", 0);
	    PlayerPrefs.SetInt("Lvl5", 0);
	    PlayerPrefs.SetInt("Lvl6", 0);
	    PlayerPrefs.SetInt("Lvl7", 0);
	    PlayerPrefs.SetInt("Lvl8", 0);
	    PlayerPrefs.SetInt("Lvl9", 0);
	    PlayerPrefs.SetInt("Lvl10", 0);
	    PlayerPrefs.SetInt("Lvl11", 0);
	    PlayerPrefs.SetInt("Lvl12", 0);
    }
    public void ClearData()
    {
	    PlayerPrefs.DeleteKey("FirstRun");
	    // Lang is blanked rather than deleted, and AdsTimer is left untouched.
	    PlayerPrefs.SetString("Lang", string.Empty);
	    PlayerPrefs.DeleteKey("Audio");
	    PlayerPrefs.DeleteKey("Lvl1");
	    PlayerPrefs.DeleteKey("Lvl2");
	    PlayerPrefs.DeleteKey("Lvl3");
	    PlayerPrefs.DeleteKey("Lvl4");
	    PlayerPrefs.DeleteKey("Lvl5");
	    PlayerPrefs.DeleteKey("Lvl6");
	    PlayerPrefs.DeleteKey("Lvl7");
	    PlayerPrefs.DeleteKey("Lvl8");
	    PlayerPrefs.DeleteKey("Lvl9");
	    PlayerPrefs.DeleteKey("Lvl10");
	    PlayerPrefs.DeleteKey("Lvl11");
	    PlayerPrefs.DeleteKey("Lvl12");
    }
}
