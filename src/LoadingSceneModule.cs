/*
 * Shows a full-screen loading overlay on the UI camera and drives its slider and status label from
 * one of two jobs: an asynchronous scene load or an APK download. Each entry point stops this
 * overlay's running coroutines first, so only one job updates the display. For the download,
 * DownloadRecentAPK prepares the folder and the shared ApkDownloadState, a worker thread starts a
 * WebClient whose callbacks fill that state, and a main-thread coroutine polls it every frame.
 * Once the state reports done, the coroutine hands the saved file to the Android side or shows an
 * error box, then destroys the overlay.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Threading;
using UnityEngine;

/// <summary>
/// 
/// Loading Scene
/// 
/// Asynchronous Memory Load 
/// 
/// </summary>

public class LoadingSceneModule : MonoBehaviour {

    public UILabel statusLabel;
    public UISlider progressSlider;

    /// <summary>
    /// Written by the download callbacks (progress, error text, done flag) and read by the polling
    /// coroutine; replaced on each DownloadRecentAPK call.
    /// </summary>
    private ApkDownloadState returnDownloadRecentAPKInfo;
    private string tempSaveAPKFolder = "tempSaveAPKFolder";

    void Awake()
    {


        this.transform.parent = UICamera.mainCamera.transform;
        this.transform.localScale = Vector3.one;
        // Pushes the overlay 1200 units back along z under the UI camera.
        this.transform.localPosition = Vector3.zero + Vector3.back * 1200;

        UISprite uISprite = this.transform.Find("BlindBG").GetComponent<UISprite>();
        float uipixelsizeadjustment = UIRoot.GetPixelSizeAdjustment(this.gameObject);
        // Sizes the blind background in UI units, e.g. an adjustment of 1.5 on a 1280x720 screen
        // gives 1920x1080.
        uISprite.width  = (int)(uipixelsizeadjustment * Screen.width);
        uISprite.height = (int)(uipixelsizeadjustment * Screen.height);
    }

    public static LoadingSceneModule GetInstance() {
        // Every call builds a new overlay; only the APK download path destroys it afterwards.
        GameObject loadingModuleObj = Instantiate(Resources.Load("Prefabs/LoadingModuleObj")) as GameObject;

        loadingModuleObj.name = "LoadingSceneModuleObj";
        LoadingSceneModule loadingSceneModule = loadingModuleObj.transform.GetComponent<LoadingSceneModule>();

        return loadingSceneModule;

    }


    public void LoadingScene(string levelName) {
        StopAllCoroutines();
        StartCoroutine(StartLoadLevel(levelName));
    }

    IEnumerator StartLoadLevel(string levelName) {

        AsyncOperation loadOperation = Application.LoadLevelAsync(levelName);
        if (loadOperation != null) {
            statusLabel.text = "Loading Scene ...";
            while (!loadOperation.isDone) {

                progressSlider.sliderValue = loadOperation.progress;

                yield return new WaitForEndOfFrame();
            }
        }
    }


    /// <summary> 
    /// Start Recent APK Download 
    /// (Load APK or Restart App )
    /// </summary>
    public void DownloadRecentAPK(string apkUrl, string directoryPath = "") {

        // When no directory is given, the file goes to a tempSaveAPKFolder subfolder of
        // persistentDataPath.
        string localPathDir = (directoryPath != string.Empty)
                   ? directoryPath : Application.persistentDataPath + Path.DirectorySeparatorChar + tempSaveAPKFolder;

        if (!Directory.Exists(localPathDir)) {
            Directory.CreateDirectory(localPathDir);
        } else {

            // Deleting files left from an earlier download keeps them from passing the File.Exists
            // success check; subfolders are kept.
            string[] filePathList = Directory.GetFiles(localPathDir);
            foreach (string filePath in filePathList) {
                File.Delete(filePath);
            }

        }

        string localFileSavePath = localPathDir + Path.DirectorySeparatorChar + Path.GetFileName(apkUrl);

        returnDownloadRecentAPKInfo = new ApkDownloadState(apkUrl, localFileSavePath);

        // Completion is seen only through returnDownloadRecentAPKInfo.isDone, which the coroutine
        // below polls.
        Thread recentAPKDonwloadThread = new Thread(new ThreadStart(StartRecentAPKDownload));
        recentAPKDonwloadThread.Start();

        StopAllCoroutines();
        StartCoroutine(ChkCompleteRecentAPKDownload());
    }

    // Thread Download If Recent APK update 
    void StartRecentAPKDownload() {

        try {
            using (WebClient client = new WebClient()) {

                client.DownloadProgressChanged += DownloadProgressChanged;
                client.DownloadDataCompleted += new DownloadDataCompletedEventHandler(DownloadCompleted);
                client.DownloadDataAsync(new Uri(returnDownloadRecentAPKInfo.downloadUrl));
            }

        } catch (Exception ex) {
            // A failure while starting the download ends the poll at once, with the exception text
            // as the error.
            returnDownloadRecentAPKInfo.errorMessage = ex.Message;
            returnDownloadRecentAPKInfo.isDone = true;

        }

    }

    IEnumerator ChkCompleteRecentAPKDownload() {

        string dotsText = "...";
        statusLabel.text = string.Empty;
        float startTime = Time.time;

        while (!returnDownloadRecentAPKInfo.isDone) {
            
            progressSlider.sliderValue = returnDownloadRecentAPKInfo.progress;
            // The dots cycle through 0 to 3 four times a second: after 0.3 s, floor(1.2) % 4 = 1
            // and Substring(2) gives one dot; {0,-3} pads the text to three characters.
            statusLabel.text = string.Format("Loading APK Or WinVer {0,-3}",
                               dotsText.Substring(3 - ((int)Mathf.FloorToInt((Time.time - startTime) * 4f) % 4)));


            yield return new WaitForEndOfFrame();
        }

        try {

            // Success needs an empty error text and the saved file; its path is then passed on
            // through the ExecSelfUpdate message.
            if (returnDownloadRecentAPKInfo.errorMessage == string.Empty &&
                 File.Exists(returnDownloadRecentAPKInfo.savePath)) {


                DebugLogUI.GetInstnace().AddLogMsg ("LoadingScene>ChkCompleteRecentAPKDownload  success ! ", true, false);
                AndroidManagerScript.GetInstance().CallAndroidMessage("ExecSelfUpdate", returnDownloadRecentAPKInfo.savePath);

            } else {

                MessageBox.GetInstance().ShowMessage(
                    "Exception loading APK :" + returnDownloadRecentAPKInfo.errorMessage, new string[] { "Retry apk download !", "No, Go to Intro" }, null, null,
                    0f, true, null, false, null, false);

            }

            // The overlay destroys itself after either branch, and also when one throws.
            Destroy(this.gameObject);


        } catch (Exception caughtException) {

            UnityEngine.Debug.Log("ChkCompleteRecentAPKDownload  Exception :" + caughtException.Message);
            Destroy(this.gameObject);

        }



    }

    // Recent APK Download Progress Handler
    void DownloadProgressChanged(object obj, DownloadProgressChangedEventArgs e) {

        returnDownloadRecentAPKInfo.bytesReceived = e.BytesReceived;
        returnDownloadRecentAPKInfo.totalBytes = e.TotalBytesToReceive;
        // Both values are floats, so 2,500,000 of 10,000,000 bytes gives 0.25.
        returnDownloadRecentAPKInfo.progress = (returnDownloadRecentAPKInfo.bytesReceived / returnDownloadRecentAPKInfo.totalBytes);


    }

    // Recent APK Download Complete Handler 
    void DownloadCompleted(object obj, DownloadDataCompletedEventArgs e) {


        // Data is written only when there is no error, no cancellation and more than 100 bytes;
        // every other outcome gets the same error text, and isDone is set in all cases so the poll
        // ends.
        if (e.Error == null && !e.Cancelled && e.Result != null && e.Result.Length > 100) {
            File.WriteAllBytes(returnDownloadRecentAPKInfo.savePath, e.Result);
        } else {
            returnDownloadRecentAPKInfo.errorMessage = "Download packet length is zero ! ";
        }
        returnDownloadRecentAPKInfo.isDone = true;
    }

    private class ApkDownloadState {
        public bool isDone;
        public float progress;
        public float bytesReceived;

        public float totalBytes;
        public string downloadUrl;
        public string savePath;

        public string errorMessage;

        public ApkDownloadState(string downloadUrl, string savePath) {
            this.downloadUrl = downloadUrl;
            this.savePath = savePath;

            progress = 0;
            bytesReceived = 0;

            errorMessage = string.Empty;
        }

    }
}
