using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Calrorio.DataConnection.LocalDb;
using Calrorio.DataConnection.Presenter;
using Calrorio.DataConnection.Model;

// Placed on a root scene object to determine when the app is ready and to load the main app scene
public class SplashScreen : MonoBehaviour
{
    /// <summary>
    /// Seconds the splash stays up at minimum, even when data and login are ready sooner.
    /// </summary>
    public float mDelay = 3.0f;
    // This is the name of the main app scene that will be loaded
    public string mSceneToLoad = "app";
    private bool mDelayReady = false;
    private bool mLoadStarted = false;
    private bool mUserReady = false;

    // The loader's job is to load data from the remote server, inspect the returned data (if any) and issue load or error status
    public LoaderManeger mLoaderManeger;
    // When an internet connection is required, show a window describing the issue
    public GameObject mNoInternetWindow;
    // When a software version check fails, show a window describing the issue
    public GameObject mUpdateWindow;
    public Button mUpdateButton;

    /// <summary>
    /// Fixes number and date formatting to en-GB for this thread and for new threads, whatever the
    /// device locale.
    /// </summary>
    private void Awake()
    {
        string culture = "en-GB";
        global::System.Globalization.CultureInfo.DefaultThreadCurrentCulture = global::System.Globalization.CultureInfo.CreateSpecificCulture(culture);
        global::System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = global::System.Globalization.CultureInfo.CreateSpecificCulture(culture);
        global::System.Globalization.CultureInfo.CurrentUICulture = global::System.Globalization.CultureInfo.CreateSpecificCulture(culture);
        global::System.Globalization.CultureInfo.CurrentCulture = global::System.Globalization.CultureInfo.CreateSpecificCulture(culture);
        // The tables are started once, before their first use here and in the loader, and
        // saved when the app quits.
        DatabaseTables.Initialize();
        // The store is set up once the packages table is there: its packages are the store's products.
        DatabaseTables.subscriptionPackagesTable.RefreshTable(state => IAPManager.Initialize());
        PresenterNavigator.EventApplicationQuit += DatabaseTables.SaveToDisk;
    }
    // Called by Unity when this is loaded as a part of the main app
    void Start()
    {
        // Wait for some time (configured in mDelay)
        Invoke("DelayReady", mDelay);
        // Ensure the UI is in the startup state
        if (mNoInternetWindow != null) mNoInternetWindow.SetActive(false);
        if (mUpdateWindow != null) mUpdateWindow.SetActive(false);
        if (mUpdateButton != null) mUpdateButton.onClick.AddListener(OnUpdateButtonClick);

        // Reset before the login query, so a callback that arrives during IsLoggedIn still leaves
        // it true.
        mUserReady = false;

        DatabaseTables.userProvider.IsLoggedIn(OnLoginStateChanged);
    }

    private void OnLoginStateChanged(LoginState loginState)
    {
        Debug.Log("OnLoginStateChanged");

        // The first screen is chosen here, before the scene loads, so it is ready when LoadScene
        // runs.
        FirstScreenDispatcher.SetFirstScreen(loginState);//Redirects to the appropriat screen or store on online.
        mUserReady = true;
    }

    private void DelayReady()
    {
        mDelayReady = true;
    }
    // Called every frame
    private void Update()
    {
        // Three conditions must all hold: the delay has elapsed, the loader has finished and the
        // login callback has run. mLoadStarted ensures the scene loads only once.
        if (!mLoadStarted && mDelayReady && mLoaderManeger != null)
        {
            if (mLoaderManeger.StartLoadDone == true && mUserReady)
            {
                // If project version is at least the minimum version
                if (String.Compare (VersionConvert (Application.version), VersionConvert (MinVersion()), StringComparison.Ordinal) >= 0) { 
                    // Load scene after all remote data operations have completed and if no critical networking errors have occured
                    mLoadStarted = true;
                    LoadScene();
                }
                // Give warning and further instructions if project version and minimum version are incompatible
                else
                {
                    // mLoadStarted stays false here, so the window is shown again on every frame
                    // while the version stays too low.
                    if (mUpdateWindow != null)
                    {
                        mUpdateWindow.SetActive(true);

                        // Add website url if exist
                        string updateUrl = UpdateUrl();
                        // The button is hidden when no update URL is configured.
                        if (mUpdateButton != null) mUpdateButton.gameObject.SetActive(updateUrl != null && updateUrl != "");
                    }
                }
            }
        }
        // Give warning if remote server is unreachable
        if (mLoaderManeger != null && mLoaderManeger.StartLoadFailed)
        {
            mNoInternetWindow.SetActive(true);
        }
    }
    // Loads the main app scene
    private void LoadScene()
    {
        SceneManager.LoadScene(mSceneToLoad);
    }

    /// <summary>
    /// Pads the major and minor parts to ten characters each so that an ordinal string comparison
    /// orders them numerically. For example, "2.15" becomes "0000000002.0000000015----------" and
    /// "2.9" becomes "0000000002.0000000009----------", so 2.15 compares higher. Parts after the
    /// second dot are dropped.
    /// </summary>
    string VersionConvert(string version)
    {
        string newVerString = version.ToUpper();

        string convertedVersionString = newVerString;

        if (newVerString.IndexOf ('.') >= 0) 
        {
            string[] versionSplit = newVerString.Split (new char[]{ '.' });

            int firstCharIndex = -1;

            for (int i = 0; i < versionSplit [1].Length; i++) 
            {
                if (!Char.IsNumber (versionSplit [1] [i]))
                    firstCharIndex = i;
            }

            string versionEnd = versionSplit [1];

            // The letter suffix is left-padded with '-'. Since '-' sorts before digits and
            // letters, "2.5" sorts below "2.5B".
            if (firstCharIndex > 0) {
                versionEnd = versionSplit [1].Substring (0, firstCharIndex).PadLeft (10, '0') + versionSplit [1].Substring (firstCharIndex).PadLeft (10, '-');
            } 
            else if (firstCharIndex == 0) {
                versionEnd = "".PadLeft (10, '0') + versionSplit [1].Substring (firstCharIndex).PadLeft (10, '-');
            }
            else {
                versionEnd = versionSplit [1].PadLeft (10, '0') + "".PadLeft (10, '-');
            }

            convertedVersionString = versionSplit [0].PadLeft (10, '0') + "." + versionEnd;
        }
        else {
            // A version with no dot is treated as minor 0 with no suffix. For example, "3" becomes
            // "0000000003.0000000000----------".
            convertedVersionString = convertedVersionString.PadLeft (10, '0') + "." + "".PadLeft (10, '0') + "".PadLeft (10, '-');
        }

        return convertedVersionString;
    }

    // Fetches minimun version stored localy
    string MinVersion()
    {
        // When no config row exists, "0" is used, which every version meets or exceeds.
        string minVer = "0";

        string minVerKey = "android";

        // FOR TESTING
        minVerKey = "osx";

        // The key has the form "min_<platform>_version" in the local config table.
        ConfigData minVersion = DatabaseTables.configDataTable.SelectItem (c => c.key == "min_" + minVerKey + "_version");
        
        if (minVersion != null && minVersion.value != null && minVersion.value != "") 
            minVer = minVersion.value;

        return minVer;
    }

    // Fetches update url stored localy
    string UpdateUrl()
    {
        // Returns "" rather than null when the entry is missing or empty.
        string ret = "";

        string updateUrlKey = "android";

        // FOR TESTING
        updateUrlKey = "osx";

        ConfigData updateUrl = DatabaseTables.configDataTable.SelectItem(c => c.key == "update_" + updateUrlKey + "_url");

        if (updateUrl != null && updateUrl.value != null && updateUrl.value != "")
            ret = updateUrl.value;

        return ret;
    }

    public void OnUpdateButtonClick()
    {
        string url = UpdateUrl();
        // Does nothing when no update URL is configured.
        if (url != "")
            Application.OpenURL(url);
    }
}
