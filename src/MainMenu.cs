using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class MainMenu : Menu {
    [SerializeField] private GameObject serversMenu = null;
    [SerializeField] private GameObject controlsMenu = null;
    [SerializeField] private GameObject settingsMenu = null;
    [SerializeField] private GameObject creditsMenu = null;
    [SerializeField] private Text newsText = null;
    [SerializeField] private Text versionText = null;
    [SerializeField] private string newsURL = null;
    [SerializeField] private string versionURL = null;

    public void Multiplayer() {
        gameMan.UI.ShowMenu(serversMenu);
    }

    public void Singleplayer()  {
        // Starts a local server process, then connects to it after a delay.
        Process.Start(gameMan.applicationName, gameMan.batchmodeArgument + " " + gameMan.singleplayerArgument);
        gameMan.StartCoroutine(gameMan.clNetMan.ConnectLocalHostDelay());
        CloseMenu();
    }

    public void Controls() {
        gameMan.UI.ShowMenu(controlsMenu);
    }

    public void Settings() {
        gameMan.UI.ShowMenu(settingsMenu);
    }

    public void Credits() {
        gameMan.UI.ShowMenu(creditsMenu);
    }

    public void Quit() {
        Application.Quit();
    }

    public override void Initialize(GameMan gameMan, params object[] args) {
        base.Initialize(gameMan, args);
        StartCoroutine(GetVersion());
        StartCoroutine(GetNews());
    }
    
    public string RandomURL(string url) {
        //This is here because of some weird caching issue where it doesn't update the text file
        return url + "?p=" + Random.Range(1000000, 8000000);
    }

    IEnumerator GetNews() {
        using (WWW www = new WWW(RandomURL(newsURL)) ) {
            yield return www;
            // Text is blanked first, so a failed download leaves it empty.
            newsText.text = string.Empty;
            using (MemoryStream ms = new MemoryStream(www.bytes)) {
                newsText.text = Encoding.UTF8.GetString(ms.ToArray());
            }
        }
    }
    
    //Grabs the version number from our server
    IEnumerator GetVersion() {
        using (WWW www = new WWW(RandomURL(versionURL))) {
            yield return www;
            using (MemoryStream ms = new MemoryStream(www.bytes)) {
                //Trim of that last newline character
                string latest = Encoding.UTF8.GetString(ms.ToArray()).Trim();
                
                //Compare the latest version w/ our local version; an empty answer (a failed download) names none
                if (latest.Length > 0 && latest != gameMan.version) {
                    //We could possibly not be the latest version
                    versionText.text = "UPGRADE: " + latest;
                    versionText.color = Color.red;
                } else {
                    //We must be the latest
                    versionText.text = "v" + gameMan.version;
                }
            }
        }
    }
}
