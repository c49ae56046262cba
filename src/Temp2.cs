/*
 * A test MonoBehaviour that ties NGUI buttons, LeanTween motion and coroutines to mouse and
 * keyboard input. Start wires all four buttons to OnClickBtnHandler, which swaps label fonts when
 * PathButton is clicked, and runs a 2-second value tween that shows TargetObject. Each frame,
 * Update collects left-click points into pathPos and moves PathButton along a spline once four are
 * stored; right click clears them. A and B swap the looping coroutine held in
 * _InfiniteMoveUpCoroutine, and S stops every coroutine. LoadAssetBundle loads a font from a
 * versioned asset bundle, and TestGetGachaSimul logs a simulated 24-cell draw.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Security;
using System.Text;
using UniLinq;
using UnityEngine;

public class Temp2 : MonoBehaviour
{
    public UIButton PathButton;

    public UIButton SecondButton;

    public UIButton ThirdButton;

    public UIButton FourthButton;

    public UILabel TitleLabel;

    public UILabel SecondLabel;

    public UIInput VersionInput;

    public UIInput InputB;

    public UIInput InputC;

    public UIInput InputD;

    public Font DefaultFont;

    public UIFont BitmapFont;

    public GameObject TargetObject;

    /// <summary>
    /// Holds the running Test1 or Test2 enumerator so the A and B keys can stop it before starting
    /// the other; it stays null until the first A or B press.
    /// </summary>
    private IEnumerator _InfiniteMoveUpCoroutine;

    /// <summary>
    /// The last tween started by TestLeanTween; a new click pauses it rather than cancelling it.
    /// </summary>
    private LTDescr _LeanTweenSequence;

    /// <summary>
    /// World-space points from left clicks, in click order, holding at most four before Update
    /// clears it.
    /// </summary>
    private List<Vector3> pathPos;

    public Temp2()
    {
    }

    private void Awake()
    {
        // Runs in Awake, so the variable is set before this or any other component's Start.
        Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
    }

    protected void Start()
    {
        pathPos = new List<Vector3>();
        // LoadAssetBundle parses this text as the bundle's cache version.
        VersionInput.value = "1";
        AddEvent();
        // Logs each value from 0 to 1 over 2 seconds; the onStart callback activates TargetObject
        // when the tween begins.
        LeanTween.value(TargetObject, delegate (float a)
        {
            Debug.Log("a:" + a);
        }, 0f, 1f, 2.0f).setOnStart(delegate
        {
            Debug.Log("start !");
            TargetObject.SetActive(value: true);
        });
    }

    private void StopTestF()
    {
        Debug.Log("StopTest F ! StopAllCoroutine !!!");
        StopAllCoroutines();
    }

    private void ChangeUILabel()
    {
        Debug.Log("ChangeUILabel !!!");
        TitleLabel.ambigiousFont = DefaultFont;
        SecondLabel.bitmapFont = BitmapFont;
    }

    private IEnumerator TestF(string param, int i)
    {
        // The int argument is the delay in seconds, so TestF("x", 3) waits 3 seconds and then logs
        // once.
        float delayTime = i;
        yield return new WaitForSeconds(delayTime);
        Debug.Log("TestF   param :" + param + "   i :" + i + "  delayTime :" + delayTime);
    }

    private void StartLeantweenPath()
    {
        LTSpline path = new LTSpline(pathPos.ToArray());
        LeanTween.move(PathButton.gameObject, path, 3f);
        Debug.Log("StartLeantweenPath _____________!");
    }

    private static void ShowError(string objName, string propName)
    {
        Debug.LogError("Missing reference found in: " + objName + ", Property : " + propName);
    }

    private static string FullObjectPath(GameObject go)
    {
        // Recurses up the parent chain and joins names with '/', so a child Button under Panel
        // under Root yields "Root/Panel/Button".
        return (!((UnityEngine.Object)go.transform.parent == (UnityEngine.Object)null)) ? (FullObjectPath(go.transform.parent.gameObject) + "/" + go.name) : go.name;
    }

    private IEnumerator LoadAssetBundle()
    {
        string address = "http://bundles.example/Game/Temp/CN_normal2.unity3d";
        // Convert.ToInt32 throws on non-numeric input, and this happens before any request is
        // made.
        int ver = Convert.ToInt32(VersionInput.value);
        Debug.Log("i_bundleVer :" + ver);
        // Passing the same version reuses the cached bundle, while a different number in
        // VersionInput makes it download again.
        WWW www = WWW.LoadFromCacheOrDownload(address, ver);
        yield return www;
        if (www.error != null || !www.isDone)
        {
            MessageBox.GetInstance().ShowMessage("Load assetbundle error :" + www.error);

        }
        else
        {
            AssetBundle bundle = www.assetBundle;
            Debug.Log("main asset :" + bundle.mainAsset);
            // The 'as' cast gives null when the main asset is not a Font, and that null is then
            // assigned to the label.
            Font f = bundle.mainAsset as Font;
            TitleLabel.ambigiousFont = f;
            // Passing false frees the bundle data but keeps the already loaded Font alive for
            // TitleLabel.
            bundle.Unload(unloadAllLoadedObjects: false);
            www.Dispose();
        }
    }

    private void AddEvent()
    {
        // All four buttons call the same handler method by name, and the handler tells them apart
        // by the widget it receives.
        GameObjectHelper.MakeEventDelegate(this, PathButton, "OnClickBtnHandler", PathButton.onClick);
        GameObjectHelper.MakeEventDelegate(this, SecondButton, "OnClickBtnHandler", SecondButton.onClick);
        GameObjectHelper.MakeEventDelegate(this, ThirdButton, "OnClickBtnHandler", ThirdButton.onClick);
        GameObjectHelper.MakeEventDelegate(this, FourthButton, "OnClickBtnHandler", FourthButton.onClick);
    }

    private void TestLeanTween()
    {
        Vector3 v3_toPos = UICamera.currentCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, Input.mousePosition.z));
        Debug.Log("Temp2>TestLeanTween !!!  v3_toPos :" + v3_toPos);
        if (_LeanTweenSequence != null)
        {
            // Pausing the previous tween keeps two moves from driving PathButton's position at
            // once.
            _LeanTweenSequence.pause();
        }
        _LeanTweenSequence = LeanTween.move(PathButton.gameObject, v3_toPos, 0.5f).setOnComplete(delegate (object obj)
        {
            Debug.Log("onComplete leanTween ! ");
        });
    }

    private IEnumerator Test1()
    {

        while (true)
        {
            Debug.Log("test1 ! ");
            yield return new WaitForSeconds(0.3f);
        }
    }

    private IEnumerator Test2()
    {
        // The suffix is chosen once per coroutine start, so each B press logs its own tag, for
        // example "ran_417".
        string random_what = "ran_" + UnityEngine.Random.Range(0, 1000);
        while (true)
        {
            Debug.Log("test2 ! " + random_what);
            yield return new WaitForSeconds(0.3f);
        }
    }

    private void Update()
    {
        // The early returns handle only one input per frame, in this order: right click, left
        // click, A, B.
        if (Input.GetMouseButtonDown(1))
        {
            pathPos = new List<Vector3>();
            Debug.Log("Reset path !");
            return;
        }
        if (Input.GetMouseButtonDown(0))
        {

            // Clearing before the add means the fifth click starts a new path of one point. Clicks
            // one to four start a move on the fourth, and click five leaves the count at 1.
            if (pathPos.Count >= 4)
            {
                pathPos.Clear();
            }

            pathPos.Add(UICamera.currentCamera.ScreenToWorldPoint(Input.mousePosition));
            Debug.Log("add path  count:" + pathPos.Count);
            if (pathPos.Count >= 4)
            {
                StartLeantweenPath();
            }
            return;
        }

        if (Input.GetKeyDown(UnityEngine.KeyCode.A))
        {
            Debug.Log("A");
            // Stopping the previous enumerator first keeps only one of Test1 and Test2 looping.
            if (_InfiniteMoveUpCoroutine != null)
                StopCoroutine(_InfiniteMoveUpCoroutine);
            _InfiniteMoveUpCoroutine = Test1();
            StartCoroutine(_InfiniteMoveUpCoroutine);
            return;
        }
        if (Input.GetKeyDown(UnityEngine.KeyCode.B))
        {
            Debug.Log("B");
            if (_InfiniteMoveUpCoroutine != null)
                StopCoroutine(_InfiniteMoveUpCoroutine);
            _InfiniteMoveUpCoroutine = Test2();
            StartCoroutine(_InfiniteMoveUpCoroutine);
            return;
        }

        if (Input.GetKeyDown(UnityEngine.KeyCode.S))
        {
            Debug.Log("Stop Coroutine ! ");
            // Also stops TestF and LoadAssetBundle if they are running, not only the Test1 or
            // Test2 loop.
            StopAllCoroutines();
        }

    }
    private void TestGetGachaSimul()
    {
        // A grid of 6 rows by 4 cells, where -1 marks a cell not yet obtained and 1 marks one
        // already drawn. The loop ends once all 24 cells are obtained.
        List<int[]> gachaBtnState = new List<int[]>();
        for (int i = 0; i < 6; i++)
        {
            gachaBtnState.Add(new int[] { -1, -1, -1, -1 });
        }

        int x = 0;
        int y = 0;
        StringBuilder sb = new StringBuilder();
        int cntGet = 0;
        int cntTry = 0;
        int cntFailStreak = 0;

        while (cntGet < 24)
        {
            int tryValue = -1;
            // A draw is forced onto an unobtained cell while fewer than four cells are obtained,
            // or after 10 failures in a row, which also resets the streak.
            if (cntGet <= 3)
            {
                tryValue = 0;
            }
            else if (cntFailStreak >= 10)
            {
                tryValue = 0;
                cntFailStreak = 0;
            }
            else
            {
                // Range returns 0 to 95. The 72 values from 24 upward (75%) choose an already
                // obtained cell, which always fails, and the other 24 (25%) choose a uniformly
                // random cell.
                int rand = UnityEngine.Random.Range(0, 96);
                if (rand >= 24)
                {
                    tryValue = 1;
                }
                else
                {
                    tryValue = 2;
                }               
            }

            switch (tryValue)
            {
                case 0:
                    List<int[]> l_getIdx = new List<int[]>();
                    for (int i = 0; i < gachaBtnState.Count; i++)
                    {
                        int[] stateList = gachaBtnState[i];
                        for (int j = 0; j < stateList.Length; j++)
                        {
                            if (gachaBtnState[i][j] == -1)
                            {
                                l_getIdx.Add(new int[] { i, j });
                            }
                        }
                    }
                    // While the loop runs, fewer than 24 cells are obtained, so this list is never
                    // empty there.
                    if (l_getIdx.Count == 0)
                    {
                        x = UnityEngine.Random.Range(0, gachaBtnState.Count);
                        y = UnityEngine.Random.Range(0, 4);
                    }
                    else
                    {
                        int[] arr = l_getIdx[UnityEngine.Random.Range(0, l_getIdx.Count)];
                        x = arr[0];
                        y = arr[1];
                    }

                    break;
                case 1:
                    List<int[]> l_noneIdx = new List<int[]>();
                    for (int i = 0; i < gachaBtnState.Count; i++)
                    {
                        int[] stateList = gachaBtnState[i];
                        for (int j = 0; j < stateList.Length; j++)
                        {
                            if (gachaBtnState[i][j] != -1)
                            {
                                l_noneIdx.Add(new int[] { i, j });
                            }
                        }
                    }
                    // This branch runs only after four cells are obtained, so at least four cells
                    // are already marked.
                    if (l_noneIdx.Count == 0)
                    {
                        x = UnityEngine.Random.Range(0, gachaBtnState.Count);
                        y = UnityEngine.Random.Range(0, 4);
                    }
                    else
                    {
                        int[] arr = l_noneIdx[UnityEngine.Random.Range(0, l_noneIdx.Count)];
                        x = arr[0];
                        y = arr[1];
                    }
                    break;
                case 2:
                    x = UnityEngine.Random.Range(0, gachaBtnState.Count);
                    y = UnityEngine.Random.Range(0, 4);
                    break;
            }

            // A draw fails when the chosen cell is already marked.
            bool isFail = gachaBtnState[x][y] != -1;
            if (!isFail)
            {
                cntGet++;

                cntFailStreak = 0;


            }
            else
            {
                cntFailStreak++;
            }

            cntTry++;
            // Placeholder {5} is the failure streak, {2}-{3} is the cell, and {4} is O for a
            // success or X for a failure.
            sb.AppendLine(string.Format("시도 횟수{0}  획득횟수:{1}  실패횟수:{5} 획득 가차:{2}-{3}  꽝 여부:{4}", cntTry, cntGet, x, y,
                !isFail ? "O" : "X", cntFailStreak));
            // The cell is marked after each draw, success or failure.
            gachaBtnState[x][y] = 1;
        }


        Debug.Log(sb.ToString());
    }

    private void OnClickBtnHandler(UIWidgetContainer onClickBtn)
    {
        Debug.Log("OnClickBtnHandler :" + onClickBtn.name);
        // The cast to UnityEngine.Object uses Unity's reference equality, and only PathButton
        // triggers the font change.
        if ((UnityEngine.Object)onClickBtn == (UnityEngine.Object)PathButton)
        {
            ChangeUILabel();
        }
    }
}
